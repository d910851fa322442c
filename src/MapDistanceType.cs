namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the distance unit for the map.
    /// </summary>
    public enum MapDistanceType
    {
        /// <summary>
        /// No explicit values are given, so Meter is 0 and is what default(MapDistanceType) yields.
        /// </summary>
        Meter, 
        Kilometer,
        Mile
    }
}
