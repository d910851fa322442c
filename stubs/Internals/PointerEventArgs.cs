// Stand-in for the outside touch types the maps library reads: what a platform's touch
// listener hands on for each pointer event.
namespace Syncfusion.Maui.Core.Internals
{
    /// <summary>
    /// The kind of device that made a pointer event.
    /// </summary>
    public enum PointerDeviceType
    {
        /// <summary>A finger on a touch screen.</summary>
        Touch,

        /// <summary>A mouse.</summary>
        Mouse,
    }

    /// <summary>
    /// The stage of a pointer event.
    /// </summary>
    public enum PointerActions
    {
        /// <summary>The pointer went down.</summary>
        Pressed,

        /// <summary>The pointer moved.</summary>
        Moved,

        /// <summary>The pointer went up.</summary>
        Released,

        /// <summary>The platform cancelled the touch.</summary>
        Cancelled,

        /// <summary>The pointer left the view.</summary>
        Exited,
    }

    /// <summary>
    /// One pointer event at a point of the listening view.
    /// </summary>
    public class PointerEventArgs
    {
        /// <summary>
        /// Creates the event args.
        /// </summary>
        public PointerEventArgs(PointerActions action, Point touchPoint, PointerDeviceType pointerDeviceType = PointerDeviceType.Touch)
        {
            this.Action = action;
            this.TouchPoint = touchPoint;
            this.PointerDeviceType = pointerDeviceType;
        }

        /// <summary>Gets the stage of the event.</summary>
        public PointerActions Action { get; }

        /// <summary>Gets the point, relative to the listening view.</summary>
        public Point TouchPoint { get; }

        /// <summary>Gets the device that made the event.</summary>
        public PointerDeviceType PointerDeviceType { get; }
    }

    /// <summary>
    /// A view that takes the pointer events the platform detects over it.
    /// </summary>
    public interface ITouchListener
    {
        /// <summary>
        /// Handles one pointer event.
        /// </summary>
        void OnTouch(PointerEventArgs e);
    }
}
