/*
 * Adapts the shared pan-and-zoom gesture handling for map layers. On imagery layers, running pinch
 * updates are zoomed here, while other pinch states and non-imagery layers fall back to the base
 * listener. A double tap raises the zoom factor by one and sets IsDoubleTap.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Maps
{
    internal class MapZoomPanListener : PanZoomListener, IDoubleTapGestureListener
    {
        private readonly bool isImageryLayer;

        internal bool IsDoubleTap { get; set; }

        internal MapZoomPanListener(bool isImageryLayer)
        {
            this.isImageryLayer = isImageryLayer;
        }

        public override void OnPinch(PinchEventArgs e)
        {
            if (isImageryLayer)
            {
                if (!AllowPinchZoom)
                {
                    return;
                }

                if (e.Status == GestureStatus.Running)
                {
                    if (IsZoomingEnabled())
                    {
                        // The pinch scale is turned into an offset from the current factor, e.g.
                        // factor 3 with scale 1.2 zooms to 3.2.
                        OnZoom(CurrentZoomFactor + (e.Scale - 1), e.TouchPoint, e.Angle);
                    }
                }
                else
                {
                    base.OnPinch(e);
                }
            }
            else
            {
                base.OnPinch(e);
            }
        }

        void IDoubleTapGestureListener.OnDoubleTap(TapEventArgs e)
        {
            if (!AllowDoubleTapZoom)
            {
                return;
            }

            IsDoubleTap = true;
            // At MaxZoomFactor the factor is passed unchanged; otherwise 4 becomes 5.
            double toFactor = CurrentZoomFactor == MaxZoomFactor ? CurrentZoomFactor : CurrentZoomFactor + 1;
            ZoomTo(toFactor, e.TapPoint);
        }
    }
}
