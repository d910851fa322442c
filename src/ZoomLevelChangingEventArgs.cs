using System.ComponentModel;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Provides data for the event that is raised when the zoom level is about to change in the map.
    /// </summary>
    /// <remarks>
    ///	This event is raised whenever the zoom level is about to change, allowing cancellation of the zoom operation if necessary.
    /// </remarks>
    /// <example>
    /// The following example demonstrates how to use the ZoomLevelChanging event in the map control.
    /// <code>
    /// void ViewZoomLevelChanging(object sender, ZoomLevelChangingEventArgs e)
    /// {
    ///	    // Gets the current zoom level of view..
    ///     double preZoomLevelOfView = e.OldZoomLevel;
    ///
    ///     // Gets the new zoom level of view.
    ///	    double nextZoomLevelOfView = e.NewZoomLevel;
    ///
    ///     // To cancel the zoom level change event.
    ///	    e.Cancel= true;
    /// }
    /// </code>
    /// </example>
    public class ZoomLevelChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Gets the original zoom level before the change.
        /// </summary>
        public double OldZoomLevel => PreviousZoomLevel;

        /// <summary>
        /// Gets the new zoom level after the change.
        /// </summary>
        public double NewZoomLevel => NextZoomLevel;

        /// <summary>
        /// Zoom level in effect before this change, filled in by the map before the event is
        /// raised.
        /// </summary>
        internal double PreviousZoomLevel { get; set; }

        /// <summary>
        /// Level the map will move to unless a handler sets Cancel to true.
        /// </summary>
        internal double NextZoomLevel { get; set; }
    }
}
