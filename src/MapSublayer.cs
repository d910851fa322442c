namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// A layer drawn over a map layer, on the same projection.
    /// </summary>
    public abstract class MapSublayer : Element
    {
        /// <summary>
        /// Gets or sets the map the sublayer is shown on; the layer sets it.
        /// </summary>
        internal IMaps Maps { get; set; }

        /// <summary>
        /// Draws the sublayer.
        /// </summary>
        internal abstract void DrawSublayers(ICanvas canvas);

        /// <summary>
        /// Builds the sublayer's paths for the map's current projection.
        /// </summary>
        internal abstract void UpdateSublayer();
    }
}
