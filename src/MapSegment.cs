/*
 * Holds the state of one map shape: its outline path, fill and stroke brushes with a second stored
 * pair of each, the bound data item and color value, label texts and style, size, midpoint, and
 * selection, hover and in-view flags. All members are plain auto-properties with no logic.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps
{
    internal class MapSegment
    {
        internal MapSegment()
        {
            // Only the label style and the two current brushes get values here; Path, the Old
            // brushes and both label texts start unset.
            DataLabelStyle = new MapLabelStyle();
            ShapeFill = new SolidColorBrush(Color.FromRgb(227, 227, 227));
            ShapeStroke = new SolidColorBrush(Color.FromRgb(209, 209, 209));
        }

        internal PathF Path { get; set; }

        internal Brush ShapeFill { get; set; }

        internal Brush OldShapeFill { get; set; }

        internal Brush ShapeStroke { get; set; }

        internal Brush OldShapeStroke { get; set; }

        internal double ShapeStrokeThickness { get; set; }

        internal object? Data { get; set; }

        internal object? ShapeColorValue { get; set; }

        internal string? DataLabelText { get; set; }

        internal string? SourceDataLabelText { get; set; }

        internal Size SegmentSize { get; set; }

        internal PointF MidPoint { get; set; }

        internal MapLabelStyle DataLabelStyle { get; set; }

        internal bool IsSelected { get; set; }

        internal bool IsHovered { get; set; }

        internal bool IsInsideView { get; set; }
    }
}
