namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Specifies an available geometry type for a marker and legend.
    /// </summary>
    public enum MapGeometryType
    {
        /// <summary>
        /// Specifies the points as shape.
        /// </summary>
        Points,

        /// <summary>
        /// Specifies the geographical points as shape.
        /// </summary>
        GeographicPoints
    }
}
