namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// What the layers need from the map control that shows them.
    /// </summary>
    internal interface IMaps
    {
        /// <summary>
        /// Gets the plot area that holds the layer's views.
        /// </summary>
        MapPlotArea PlotArea { get; }

        /// <summary>
        /// Gets the bounds of the plot area, in its own coordinates.
        /// </summary>
        Rect PlotAreaBounds { get; }

        /// <summary>
        /// Gets the layer shown.
        /// </summary>
        MapLayer Layer { get; }
    }
}
