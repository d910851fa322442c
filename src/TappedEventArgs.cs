using System;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the event arguments for the Tapped event, containing the position of the tap in the map control.
    /// </summary>
    /// <example>
    /// The following example describes how to use the Tapped event in the map control:
    /// <code>
    /// void MapTapped(object sender, TappedEventArgs e)
    /// {
    ///     // Gets the position of the tap which is usually represented as a Point object
    ///	    var tappedPosition= e.Position;
    /// }
    /// </code>
    /// </example>
    public class TappedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the position of the picked point.
        /// </summary>
        public Point Position => Touchposition;

        /// <summary>
        /// Tap location in control pixel coordinates, exposed read-only through Position.
        /// </summary>
        internal Point Touchposition { get; set; }
    }
}
