/*
 * Hosts the layer's drawing surfaces and turns gestures into layer zoom and pan. The constructor
 * stacks a tile layout and seven drawing views. Each view redraws by calling back into the current
 * layer from IMaps.Layer, so the views stay the same when the layer changes. SetLayer must run
 * before LayoutLayer: it builds the MapZoomPanListener that LayoutLayer reads and whose zoom and
 * pan events drive OnZoomChanged and OnPanChanged. Those handlers forward to the shape or tile
 * layer's Zoom and Pan, then raise the layer's centre and panning events.
 */
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// The area of the map that shows the layer: its drawing views, the tile layout, the layer's
    /// element and tooltip layouts, and the pan and zoom listener. It takes the touches and
    /// gestures that the platform detects.
    /// </summary>
    internal class MapPlotArea : AbsoluteLayout, ITouchListener
    {
        #region Fields

        private readonly IMaps maps;

        /// <summary>
        /// The last origin a zoom event carried. Later events without an origin reuse it, and it is
        /// Point.Zero until one arrives.
        /// </summary>
        private Point zoomPivot;

        #endregion

        #region Constructor

        internal MapPlotArea(IMaps maps)
        {
            this.maps = maps;
            this.MapTileLayerLayout = new AbsoluteLayout();
            Fill(this.MapTileLayerLayout);
            // Both main-layer views draw through DrawShapeLayer. The flag sends segments and
            // labels to the first view and bubbles to the second.
            this.MapRendererView = new MapRenderer(canvas => this.DrawShapeLayer(canvas, false));
            this.BubbleRendererView = new MapRenderer(canvas => this.DrawShapeLayer(canvas, true));
            // Shape sublayers are split across three views for shapes, bubbles and labels. Every
            // other sublayer kind is drawn by the single vector view below.
            this.SubShapeLayerRendererView = new MapRenderer(canvas => this.ForEachShapeSublayer(sublayer => sublayer.DrawSublayers(canvas)));
            this.SublayerBubbleRendererView = new MapRenderer(canvas => this.ForEachShapeSublayer(sublayer => sublayer.DrawBubbles(canvas)));
            this.SublayerElementRendererView = new MapRenderer(canvas => this.ForEachShapeSublayer(sublayer => sublayer.DrawLabels(canvas)));
            this.SubVectorLayerRendererView = new MapRenderer(canvas =>
            {
                foreach (var sublayer in this.maps.Layer?.Sublayers?.Where(sublayer => sublayer is not MapShapeSublayer) ?? Enumerable.Empty<MapSublayer>())
                {
                    sublayer.DrawSublayers(canvas);
                }
            });
            this.ElementRendererView = new MapRenderer(canvas => this.maps.Layer?.DrawMarkers(canvas));
            // Children added later are drawn on top. The stack runs from tiles, through main
            // shapes and bubbles, then sublayer shapes, bubbles, labels and vector sublayers, up
            // to markers.
            this.Add(this.MapTileLayerLayout);
            this.Add(this.MapRendererView);
            this.Add(this.BubbleRendererView);
            this.Add(this.SubShapeLayerRendererView);
            this.Add(this.SublayerBubbleRendererView);
            this.Add(this.SublayerElementRendererView);
            this.Add(this.SubVectorLayerRendererView);
            this.Add(this.ElementRendererView);
        }

        #endregion

        #region Properties

        internal MapRenderer MapRendererView { get; set; }

        internal MapRenderer BubbleRendererView { get; set; }

        internal MapRenderer ElementRendererView { get; set; }

        internal MapRenderer SubShapeLayerRendererView { get; set; }

        internal MapRenderer SubVectorLayerRendererView { get; set; }

        internal MapRenderer SublayerElementRendererView { get; set; }

        internal MapRenderer SublayerBubbleRendererView { get; set; }

        internal MapZoomPanListener MapPanZoomListener { get; set; }

        internal AbsoluteLayout MapTileLayerLayout { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Hands a pointer event to the layer.
        /// </summary>
        public void OnTouch(PointerEventArgs e)
        {
            bool isTouchHandled = false;
            this.maps.Layer?.OnTouchListener(e, ref isTouchHandled);
        }

        /// <summary>
        /// Takes the views of the old layer out, and makes the pan and zoom listener for the new
        /// one, set up from its zoom and pan behavior.
        /// </summary>
        internal void SetLayer(MapLayer oldLayer, MapLayer newLayer)
        {
            if (oldLayer != null)
            {
                this.Remove(oldLayer.ElementLayout);
                this.Remove(oldLayer.MapTooltipLayout);
            }

            // Clearing drops the old layer's tiles so they do not show under the new layer.
            this.MapTileLayerLayout.Clear();
            // OfType skips the null entries left when there is no new layer or it lacks one of
            // these layouts.
            foreach (var layout in new[] { newLayer?.ElementLayout, newLayer?.MapTooltipLayout }.OfType<AbsoluteLayout>())
            {
                // Marker views and the tooltip are placed in plot-area coordinates.
                Fill(layout);
            }

            // A fresh listener is built for every layer, told whether the layer uses tiles.
            this.MapPanZoomListener = new MapZoomPanListener(newLayer is MapTileLayer);
            var behavior = newLayer?.ZoomPanBehavior;
            // Without a zoom-pan behavior, the listener keeps its own defaults. The handlers below
            // then cancel zooms and ignore pans.
            if (behavior != null)
            {
                this.MapPanZoomListener.AllowDoubleTapZoom = behavior.EnableDoubleTapZooming;
                this.MapPanZoomListener.MinZoomFactor = behavior.MinZoomLevel;
                this.MapPanZoomListener.MaxZoomFactor = behavior.MaxZoomLevel;
                // Set before the listener reports, so the first layout starts at this level.
                this.MapPanZoomListener.ZoomTo(behavior.ZoomLevel, Point.Zero);
            }

            this.MapPanZoomListener.ZoomChanged += this.OnZoomChanged;
            this.MapPanZoomListener.PanChanged += this.OnPanChanged;
        }

        /// <summary>
        /// Makes a view of the plot area take its whole size.
        /// </summary>
        internal static void Fill(BindableObject view)
        {
            // With AbsoluteLayoutFlags.All, the rectangle is read as fractions of the parent, so
            // (0, 0, 1, 1) means full width and height at the origin.
            AbsoluteLayout.SetLayoutBounds(view, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(view, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
        }

        /// <summary>
        /// Lays the layer out in the plot area's bounds.
        /// </summary>
        internal void LayoutLayer()
        {
            // Only shape and tile layers are laid out. The listener's current factor lets a
            // relayout keep the present zoom.
            if (this.maps.Layer is MapShapeLayer shapeLayer)
            {
                shapeLayer.UpdateLayout(this.MapPanZoomListener.CurrentZoomFactor);
            }
            else if (this.maps.Layer is MapTileLayer tileLayer)
            {
                tileLayer.UpdateLayout(this.MapPanZoomListener.CurrentZoomFactor);
            }
        }

        private void OnZoomChanged(object sender, ZoomEventArgs e)
        {
            var layer = this.maps.Layer;
            if (layer?.ZoomPanBehavior == null)
            {
                // Cancelling tells the listener not to keep this zoom, so its factor stays where
                // it was.
                e.Cancel = true;
                return;
            }

            if (e.Origin is Point origin)
            {
                this.zoomPivot = origin;
            }

            if (this.MapPanZoomListener.IsDoubleTap)
            {
                // A double tap sets the zoom level, which the layer then animates about the tap.
                this.MapPanZoomListener.IsDoubleTap = false;
                e.Cancel = true;
                layer.IsDoubleTapped = true;
                layer.ZoomPanBehavior.ZoomLevel = e.ZoomFactor;
                return;
            }

            if (e.IsPinch)
            {
                // A true result from the layer's zoom-changing event vetoes the pinch.
                if (layer.RaiseOnZoomLevelChanging(e.PreviousZoomFactor, e.ZoomFactor))
                {
                    e.Cancel = true;
                    return;
                }

                // The flag brackets the ZoomLevel write, marking the change as coming from the
                // gesture rather than from user code.
                layer.IsZoomLevelChangedInternally = true;
                layer.ZoomPanBehavior.ZoomLevel = e.ZoomFactor;
                layer.IsZoomLevelChangedInternally = false;
            }

            // ZoomLevel is already updated at this point. Only the visual zoom waits for the plot
            // area to have a size.
            if (this.maps.PlotAreaBounds.IsEmpty)
            {
                return;
            }

            // With no origin and a lat-lng pivot, a 400 by 300 plot area zooms about (200, 150).
            // Otherwise the stored pivot is used.
            Point pivot = e.Origin == null && layer.PivotIsLatLng ? this.maps.PlotAreaBounds.Center : this.zoomPivot;
            if (layer is MapShapeLayer shapeLayer)
            {
                shapeLayer.Zoom(e.ZoomFactor, pivot);
            }
            else if (layer is MapTileLayer tileLayer)
            {
                tileLayer.Zoom(e.ZoomFactor, pivot);
            }

            layer.RaiseOnCenterChanged();
        }

        private void OnPanChanged(object sender, PanEventArgs e)
        {
            var layer = this.maps.Layer;
            if (layer?.ZoomPanBehavior == null || this.maps.PlotAreaBounds.IsEmpty)
            {
                return;
            }

            // Only a running gesture moves the map. Started and Completed only reach
            // RaiseOnPanning below.
            if (e.Status == GestureStatus.Running)
            {
                if (layer is MapShapeLayer shapeLayer)
                {
                    shapeLayer.Pan(e.TranslatePoint);
                }
                else if (layer is MapTileLayer tileLayer)
                {
                    tileLayer.Pan(e.TranslatePoint);
                }

                layer.RaiseOnCenterChanged();
            }

            // Panning is raised for every status, with flags for the first and last event of the
            // gesture.
            layer.RaiseOnPanning(e.Status == GestureStatus.Started, e.Status == GestureStatus.Completed, e.TouchPoint);
        }

        private void DrawShapeLayer(ICanvas canvas, bool isBubble)
        {
            if (this.maps.Layer is MapShapeLayer shapeLayer)
            {
                if (isBubble)
                {
                    MapRenderer.DrawBubbles(canvas, shapeLayer.ShapeHelper, shapeLayer);
                }
                else
                {
                    // Labels are drawn after the shapes so they sit on top of them.
                    MapRenderer.DrawShapes(canvas, shapeLayer.ShapeHelper);
                    shapeLayer.ShapeHelper.DrawLabels(canvas, shapeLayer);
                }
            }
        }

        private void ForEachShapeSublayer(Action<MapShapeSublayer> action)
        {
            // Only shape sublayers are visited. A missing layer or sublayer list yields nothing to
            // draw.
            foreach (var sublayer in this.maps.Layer?.Sublayers?.OfType<MapShapeSublayer>() ?? Enumerable.Empty<MapShapeSublayer>())
            {
                action(sublayer);
            }
        }

        #endregion
    }
}
