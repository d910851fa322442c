using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents a bounding box with two corner points in a map.
    /// </summary>
    public class MapLatLngBounds : BindableObject
    {
        /// <summary>
        /// Identifies the <see cref="Northeast"/> bindable property.
        /// </summary>
        public static readonly BindableProperty NortheastProperty =
            BindableProperty.Create(
                nameof(Northeast),
                typeof(MapLatLng),
                typeof(MapLatLngBounds),
                new MapLatLng(0, 0),
                BindingMode.Default);

        /// <summary>
        /// Identifies the <see cref="Southwest"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SouthwestProperty =
            BindableProperty.Create(
                nameof(Southwest),
                typeof(MapLatLng),
                typeof(MapLatLngBounds),
                new MapLatLng(0, 0),
                BindingMode.Default);

        /// <summary>
        /// Gets or sets the northeast corner of the bounding box.
        /// </summary>
        public MapLatLng? Northeast
        {
            // Both corners default to one shared (0, 0) instance, so changing its fields affects
            // every bounds object still using the default.
            get => (MapLatLng)GetValue(NortheastProperty);
            set => SetValue(NortheastProperty, value);
        }

        /// <summary>
        /// Gets or sets the southwest corner of the bounding box.
        /// </summary>
        public MapLatLng? Southwest
        {
            // A value set to null reads back as null despite the cast, so callers must check
            // before using it.
            get => (MapLatLng)GetValue(SouthwestProperty);
            set => SetValue(SouthwestProperty, value);
        }

        /// <summary>
        /// Determines if the specified coordinate is NaN.
        /// </summary>
        /// <param name="coordinate">The geographical coordinate.</param>
        /// <returns>True if the coordinate is NaN, otherwise false.</returns>
        internal static bool IsNaN(MapLatLng coordinate)
        {
            // True if either component is NaN, e.g. (NaN, 10) counts as NaN; a null coordinate
            // throws.
            return double.IsNaN(coordinate.Latitude) || double.IsNaN(coordinate.Longitude);
        }
    }
}
