using System;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the event arguments for marker selection events, containing details about the selected marker.
    /// </summary>
    /// <example>
    /// The following example demonstrates how to use the MarkerSelected event in View.
    /// <code>
    /// void OnMarkerSelected(object sender, MarkerSelectedEventArgs e)
    /// {
    ///     // Gets the selected marker in mapview.
    ///     var marker = e.SelectedMarker;
    /// }
    /// </code>
    /// </example>
    public class MarkerSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the selected marker.
        /// </summary>
        /// <value>
        /// A <see cref="MapMarker"/> instance representing the selected marker.
        /// </value>
        public MapMarker SelectedMarker => SelectedItem!;

        /// <summary>
        /// Nullable only while the arguments are built; SelectedMarker assumes it was set before
        /// the event was raised.
        /// </summary>
        internal MapMarker? SelectedItem { get; set; }
    }
}
