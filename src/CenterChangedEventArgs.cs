using System;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the coordinates of the center and corners of a bounding box in the map control.
    /// </summary>
    public class CenterChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the coordinates of the center of the map control.
        /// </summary>
        /// <value>
        /// A <see cref="MapLatLng"/> object representing the coordinates of the center of the map control.
        /// </value>
        public MapLatLng Center => CenterPosition;

        /// <summary>
        /// Gets the coordinates of the top-left corner of the map control.
        /// </summary>
        /// <value>
        /// A <see cref="MapLatLng"/> object representing the coordinates of the top-left corner of the map control.
        /// </value>
        public MapLatLng TopLeft => TopLeftPosition;

        /// <summary>
        /// Gets the coordinates of the top-right corner of the map control.
        /// </summary>
        /// <value>
        /// A <see cref="MapLatLng"/> object representing the coordinates of the top-right corner of the map control.
        /// </value>
        public MapLatLng TopRight => TopRightPosition;

        /// <summary>
        /// Gets the coordinates of the bottom-left corner of the map control.
        /// </summary>
        /// <value>
        /// A <see cref="MapLatLng"/> object representing the coordinates of the bottom-left corner of the map control.
        /// </value>
        public MapLatLng BottomLeft => BottomLeftPosition;

        /// <summary>
        /// Gets the coordinates of the bottom-right corner of the map control.
        /// </summary>
        /// <value>
        /// A <see cref="MapLatLng"/> object representing the coordinates of the bottom-right corner of the map control.
        /// </value>
        public MapLatLng BottomRight => BottomRightPosition;

        /// <summary>
        /// Filled in by the map before raising the event; the public getters return these objects
        /// without copying.
        /// </summary>
        internal MapLatLng CenterPosition { get; set; }

        /// <summary>
        /// Corner values are geographic points of the visible area, set together with the centre.
        /// </summary>
        internal MapLatLng TopLeftPosition { get; set; }

        internal MapLatLng TopRightPosition { get; set; }

        internal MapLatLng BottomLeftPosition { get; set; }

        internal MapLatLng BottomRightPosition { get; set; }
    }
}
