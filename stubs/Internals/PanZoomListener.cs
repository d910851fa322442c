// Stand-in for the outside pan and zoom gesture listener: it keeps the zoom factor within its
// limits and reports every zoom and pan to whoever handles its events. Detecting the gestures is
// the platform's part, which calls OnPinch, OnPan and OnDoubleTap.
namespace Syncfusion.Maui.Core.Internals
{
    /// <summary>
    /// Takes a double tap the platform detects.
    /// </summary>
    public interface IDoubleTapGestureListener
    {
        /// <summary>
        /// Handles a double tap.
        /// </summary>
        void OnDoubleTap(TapEventArgs e);
    }

    /// <summary>
    /// A tap at a point.
    /// </summary>
    public class TapEventArgs
    {
        /// <summary>Creates the event args.</summary>
        public TapEventArgs(Point tapPoint)
        {
            this.TapPoint = tapPoint;
        }

        /// <summary>Gets the tapped point.</summary>
        public Point TapPoint { get; }
    }

    /// <summary>
    /// One stage of a pinch.
    /// </summary>
    public class PinchEventArgs
    {
        /// <summary>Creates the event args.</summary>
        public PinchEventArgs(GestureStatus status, Point touchPoint, double angle, double scale)
        {
            this.Status = status;
            this.TouchPoint = touchPoint;
            this.Angle = angle;
            this.Scale = scale;
        }

        /// <summary>Gets the stage of the pinch.</summary>
        public GestureStatus Status { get; }

        /// <summary>Gets the centre of the pinch.</summary>
        public Point TouchPoint { get; }

        /// <summary>Gets the angle of the pinch.</summary>
        public double Angle { get; }

        /// <summary>Gets the scale since the pinch started.</summary>
        public double Scale { get; }
    }

    /// <summary>
    /// One stage of a pan.
    /// </summary>
    public class PanEventArgs
    {
        /// <summary>Creates the event args.</summary>
        public PanEventArgs(GestureStatus status, Point touchPoint, Point translatePoint)
        {
            this.Status = status;
            this.TouchPoint = touchPoint;
            this.TranslatePoint = translatePoint;
        }

        /// <summary>Gets the stage of the pan.</summary>
        public GestureStatus Status { get; }

        /// <summary>Gets the current touch point.</summary>
        public Point TouchPoint { get; }

        /// <summary>Gets the move since the last report.</summary>
        public Point TranslatePoint { get; }
    }

    /// <summary>
    /// A zoom the listener reports.
    /// </summary>
    public class ZoomEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>Creates the event args.</summary>
        public ZoomEventArgs(double previousZoomFactor, double zoomFactor, Point? origin, bool isPinch)
        {
            this.PreviousZoomFactor = previousZoomFactor;
            this.ZoomFactor = zoomFactor;
            this.Origin = origin;
            this.IsPinch = isPinch;
        }

        /// <summary>Gets the zoom factor before this zoom.</summary>
        public double PreviousZoomFactor { get; }

        /// <summary>Gets the new zoom factor.</summary>
        public double ZoomFactor { get; }

        /// <summary>Gets the point to zoom about, or null for none.</summary>
        public Point? Origin { get; }

        /// <summary>Gets a value indicating whether a pinch made the zoom.</summary>
        public bool IsPinch { get; }
    }

    /// <summary>
    /// Keeps the zoom factor of a view and reports its zooms and pans.
    /// </summary>
    public class PanZoomListener
    {
        private double pinchStartFactor = 1;

        /// <summary>Raised for every zoom; a handler that cancels it keeps the old factor.</summary>
        public event EventHandler<ZoomEventArgs> ZoomChanged;

        /// <summary>Raised for every stage of a pan.</summary>
        public event EventHandler<PanEventArgs> PanChanged;

        /// <summary>Gets or sets a value indicating whether a pinch zooms.</summary>
        public bool AllowPinchZoom { get; set; } = true;

        /// <summary>Gets or sets a value indicating whether a double tap zooms.</summary>
        public bool AllowDoubleTapZoom { get; set; }

        /// <summary>Gets the current zoom factor.</summary>
        public double CurrentZoomFactor { get; private set; } = 1;

        /// <summary>Gets or sets the smallest zoom factor.</summary>
        public double MinZoomFactor { get; set; } = 1;

        /// <summary>Gets or sets the largest zoom factor.</summary>
        public double MaxZoomFactor { get; set; } = 15;

        /// <summary>
        /// Handles a stage of a pinch: the start keeps the factor, each move zooms to it times the
        /// pinch's scale.
        /// </summary>
        public virtual void OnPinch(PinchEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                this.pinchStartFactor = this.CurrentZoomFactor;
            }
            else if (e.Status == GestureStatus.Running && this.AllowPinchZoom && this.IsZoomingEnabled())
            {
                this.OnZoom(this.pinchStartFactor * e.Scale, e.TouchPoint, e.Angle);
            }
        }

        /// <summary>
        /// Handles a stage of a pan by reporting it.
        /// </summary>
        public virtual void OnPan(PanEventArgs e)
        {
            this.PanChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Zooms to a factor with no point to zoom about.
        /// </summary>
        [Obsolete("Use ZoomTo(double, Point) to zoom about a point.")]
        public void ZoomTo(double zoomFactor)
        {
            this.Zoom(zoomFactor, null, false);
        }

        /// <summary>
        /// Zooms to a factor about a point.
        /// </summary>
        public void ZoomTo(double zoomFactor, Point origin)
        {
            this.Zoom(zoomFactor, origin, false);
        }

        /// <summary>
        /// Gets a value indicating whether the limits leave room to zoom.
        /// </summary>
        protected bool IsZoomingEnabled()
        {
            return this.MinZoomFactor < this.MaxZoomFactor;
        }

        /// <summary>
        /// Zooms to a factor, kept within the limits, about the pinch's point.
        /// </summary>
        protected void OnZoom(double zoomFactor, Point origin, double angle)
        {
            this.Zoom(zoomFactor, origin, true);
        }

        private void Zoom(double zoomFactor, Point? origin, bool isPinch)
        {
            zoomFactor = Math.Clamp(zoomFactor, this.MinZoomFactor, Math.Max(this.MinZoomFactor, this.MaxZoomFactor));
            var args = new ZoomEventArgs(this.CurrentZoomFactor, zoomFactor, origin, isPinch);
            this.ZoomChanged?.Invoke(this, args);
            if (!args.Cancel)
            {
                this.CurrentZoomFactor = zoomFactor;
            }
        }
    }
}
