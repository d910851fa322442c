/*
 * Changes layer properties after the map has been hosted and laid out, and checks that shapes,
 * colours, bubbles and labels are rebuilt. ColouredLayer joins the four squares to two data items
 * by Name and colours them through one range mapping from 10 to 20. A's value of 10 falls inside
 * that range; D's value of 21 does not.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps.Tests
{
    /// <summary>
    /// Property changes made after the map has its size.
    /// </summary>
    public class LayerRulesTests
    {
        private static MapShapeLayer ColouredLayer()
        {
            var layer = TestMaps.Layer(TestMaps.FourSquares);
            layer.ShapeColorValuePath = "Value";
            layer.ColorMappings.Add(new RangeColorMapping { From = 10, To = 20, Color = Colors.Green });
            layer.DataSource = TestMaps.Countries(new Country { Name = "A", Value = 10d, Population = 1 }, new Country { Name = "D", Value = 21d, Population = 2 });
            return layer;
        }

        [Fact]
        public void ANewShapesSourceIsReadAndLaidOut()
        {
            var layer = ColouredLayer();
            TestMaps.Show(layer);
            // Replacing the source after layout reads the two squares again. B's right edge at 400
            // shows they were laid out to the 400-wide host, and A's data still gives it the range
            // colour.
            layer.ShapesSource = TestMaps.Source(TestMaps.TwoSquares);

            Assert.Equal(2, layer.ShapeHelper.Segments.Count);
            Assert.Equal(400, layer.ShapeHelper.Segments[1].Path.Bounds.Right, 0.1);
            Assert.Equal(Colors.Green, layer.ShapeHelper.Segments[0].ShapeFill.ToColor());
        }

        [Fact]
        public void RangeEndsAreIncludedAndAClearedDataSourceResetsTheColours()
        {
            var layer = ColouredLayer();
            TestMaps.Show(layer);
            Assert.Equal(Colors.Green, layer.ShapeHelper.Segments[0].ShapeFill.ToColor());
            // D's 21 is past the range end of 20, so D keeps the layer's plain ShapeFill.
            Assert.Equal(layer.ShapeFill, layer.ShapeHelper.Segments[3].ShapeFill);

            // With no data source, no shape has a value to map, so A falls back to ShapeFill as
            // well.
            layer.DataSource = null;
            Assert.Equal(layer.ShapeFill, layer.ShapeHelper.Segments[0].ShapeFill);
        }

        [Fact]
        public void BubblesAndLabelsTurnedOnLaterAreBuilt()
        {
            var layer = ColouredLayer();
            layer.BubbleSettings.SizeValuePath = "Population";
            layer.DataLabelSettings.DataLabelPath = "Name";
            var (_, host) = TestMaps.Show(layer);
            // Bubbles and labels are both off at first, so nothing is drawn as an ellipse.
            Assert.DoesNotContain("<ellipse", host.DrawSvg());

            layer.ShowBubbles = true;
            layer.ShowDataLabels = true;
            // Populations 1 and 2 are the smallest and largest values, and they give bubble widths
            // of 20 and 50.
            Assert.Equal(new[] { 20f, 50f }, layer.ShapeHelper.MapBubbleCollection.Values.Select(bubble => bubble.BubbleWidth));
            Assert.Equal("D", layer.ShapeHelper.Segments[3].DataLabelText);
            Assert.Contains(">D</text>", host.DrawSvg());
            // Splitting on the tag gives one more piece than there are matches, so subtracting one
            // counts the ellipses.
            Assert.Equal(4, host.DrawSvg().Split("<ellipse").Length - 1);
        }

        [Fact]
        public void ANewPrimaryValuePathMatchesTheDataAgain()
        {
            var layer = ColouredLayer();
            TestMaps.Show(layer);
            // No Country sets Label, so under the new path no shape finds a data item and A loses
            // its green.
            layer.PrimaryValuePath = nameof(Country.Label);

            Assert.All(layer.ShapeHelper.Segments, segment => Assert.Null(segment.Data));
            Assert.Equal(layer.ShapeFill, layer.ShapeHelper.Segments[0].ShapeFill);
        }
    }
}
