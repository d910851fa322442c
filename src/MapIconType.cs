namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Specifies an available shape type for a marker and legend.
    /// </summary>
    public enum MapIconType
    {
        /// <summary>
        /// Shape type is circle.
        /// </summary>
        Circle,

        /// <summary>
        /// Shape type is diamond.
        /// </summary>
        Diamond,

        /// <summary>
        /// Shape type is square.
        /// </summary>
        Square,

        /// <summary>
        /// Shape type is Triangle.
        /// </summary>
        Triangle
    }
}
