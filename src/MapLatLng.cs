namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents a specific latitude and longitude coordinate.
    /// </summary>
    /// <example>
    /// The following example demonstrates how to set latitude and longitude values in the map control:
    /// <code>
    /// MapLatLng latLng = new MapLatLng(64.79, -14.96);
    /// </code>
    /// </example>
    public class MapLatLng
    {
        /// <summary>
        /// Initializes a new instances of the <see cref="MapLatLng"/> class.
        /// </summary>
        public MapLatLng()
        {
        }

        /// <summary>
        /// Initializes a new instances of the <see cref="MapLatLng"/> class.
        /// </summary>
        /// <param name="latitude"> A double representing the latitude coordinate.</param>
        /// <param name="longitude"> A double representing the longitude coordinate.</param>
        public MapLatLng(double latitude, double longitude)
        {
            // Values are stored without range checks or wrapping, so a latitude outside -90 to 90
            // is kept as given.
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Gets or sets the latitude of the map point.
        /// </summary>
        /// <value> 
        /// Defines the <see cref="double"/>
        /// </value>
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude of the map point.
        /// </summary>
        /// <value> 
        /// Defines the <see cref="double"/>
        /// </value>
        public double Longitude { get; set; }
    }
}
