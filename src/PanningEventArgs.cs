using System;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents a panning event argument class, containing the details of the panning event, including the position, started,
    /// and completed properties.
    /// </summary>
    /// <example>
    /// The following example demonstrates how to use the Panning event in the map control.
    /// <code>
    /// void MapPanning(object sender, PanningEventArgs e)
    /// {
    ///     // Gets whether the panning has started.
    ///     var startPanningView = e.Started;
    ///
    ///     // Gets whether the panning has completed.
    ///	    var completedPanningView= e.Completed;
    ///
    ///     // Gets the position during the panning.
    ///	    var position= e.Position;
    /// }
    /// </code>
    /// </example>
    public class PanningEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a value indicating whether the panning has started.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> value indicating whether the panning has started.
        /// </value>
        public bool Started => IsStarted;

        /// <summary>
        /// Gets a value indicating whether the panning has completed.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> value indicating whether the panning has completed.
        /// </value>
        public bool Completed => IsCompleted;

        /// <summary>
        /// Gets the touch position during panning.
        /// </summary>
        /// <value>
        /// A <see cref="Point"/> object representing the current position of the touch event during panning.
        /// </value>
        public Point Position => Touchposition;

        /// <summary>
        /// True only for the event raised when the pan gesture begins.
        /// </summary>
        internal bool IsStarted { get; set; }

        /// <summary>
        /// True only for the event raised when the pan gesture ends; moves in between have both
        /// flags false.
        /// </summary>
        internal bool IsCompleted { get; set; }

        /// <summary>
        /// Screen position of the touch in the control's coordinates, not a latitude and longitude.
        /// </summary>
        internal Point Touchposition { get; set; }
    }
}
