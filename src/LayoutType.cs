namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the layout type of the sublayer
    /// </summary>
    internal enum LayoutType
    {
        /// <summary>
        /// Specifies that default layout type
        /// </summary>
        Default,

        /// <summary>
        /// Specifies that tile layout type
        /// </summary>
        Tile
    }
}
