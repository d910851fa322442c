namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// The binding context of a tooltip: the data item it shows and the look of its text.
    /// </summary>
    public class MapTooltipInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapTooltipInfo"/> class.
        /// </summary>
        public MapTooltipInfo()
        {
            this.TextStyle = new MapLabelStyle();
        }

        /// <summary>
        /// Gets or sets the data item of the shape or bubble, or the marker.
        /// </summary>
        public object DataItem { get; set; }

        /// <summary>
        /// Gets or sets the tooltip's background.
        /// </summary>
        public Brush Background { get; set; }

        /// <summary>
        /// Gets or sets the space around the tooltip's text.
        /// </summary>
        public Thickness Padding { get; set; }

        /// <summary>
        /// Gets or sets the style of the tooltip's text.
        /// </summary>
        public MapLabelStyle TextStyle { get; set; }
    }
}
