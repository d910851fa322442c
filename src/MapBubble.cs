namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// A bubble drawn over the shape of the same index.
    /// </summary>
    internal class MapBubble
    {
        internal int Index { get; set; }

        internal double BubbleSize { get; set; }

        internal float BubbleWidth { get; set; }

        internal object BubbleColorValue { get; set; }

        internal Brush BubbleFill { get; set; }

        internal Brush OldBubbleFill { get; set; }

        internal PointF MidPoint { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the bubble is drawn; like its segment, it is
        /// inside the view from the start.
        /// </summary>
        internal bool IsInsideView { get; set; } = true;

        internal bool IsBubbleHovered { get; set; }
    }
}
