/*
 * Exercises a shape layer end to end. Each test builds a layer through TestMaps and shows it in a
 * host. It then checks two things: the geometry or colours the layer put on ShapeHelper, and the
 * SVG the host draws. The colour, label and bubble tests bind Country items as the DataSource and
 * read back ShapeHelper.Segments or MapBubbleCollection. Two of them change the data after the map
 * is shown, to check that the layer follows.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps.Tests
{
    public class MapControlTests
    {
        /// <summary>
        /// Reads the fill a segment ended up with as a Color, so it can be compared with the
        /// mapping colours directly.
        /// </summary>
        private static Color Fill(MapShapeLayer layer, int index) => layer.ShapeHelper.Segments[index].ShapeFill.ToColor();

        private static MapShapeLayer ColouredLayer(System.Collections.IEnumerable data)
        {
            var layer = TestMaps.Layer(TestMaps.FourSquares);
            layer.ShapeColorValuePath = "Value";
            // One layer gets both kinds of mapping. The string "x" must match the equal mapping
            // exactly, while numbers are tested against the 10 to 20 range.
            layer.ColorMappings.Add(new EqualColorMapping { Value = "x", Color = Colors.Red });
            layer.ColorMappings.Add(new RangeColorMapping { From = 10, To = 20, Color = Colors.Green });
            layer.DataSource = data;
            return layer;
        }

        [Fact]
        public void ShapesFillThePlotAreaKeepingTheirAspect()
        {
            var layer = TestMaps.Layer();
            var (_, host) = TestMaps.Show(layer, 400, 300);
            var a = layer.ShapeHelper.Segments[0].Path.Bounds;
            var b = layer.ShapeHelper.Segments[1].Path.Bounds;

            // In the 400 by 300 host the pair of shapes is limited by width: the first touches x 0
            // and the second x 400. The height follows the shapes' aspect, and the spare vertical
            // space is split evenly, so the top gap equals 300 minus the bottom.
            Assert.Equal(0, a.Left, 1);
            Assert.Equal(400, b.Right, 1);
            Assert.Equal(a.Width * 10.05 / 10, a.Height, 0);
            Assert.Equal(300 - a.Bottom, a.Top, 1);
            Assert.Equal(2, host.DrawSvg().Split("<path").Length - 1 - 2);

            // A line is stroked and not filled.
            var line = TestMaps.Layer("""
                {"type":"FeatureCollection","features":[{"type":"Feature","properties":{"name":"L"},"geometry":{"type":"LineString","coordinates":[[0,0],[10,10],[20,0]]}}]}
                """);
            string svg = TestMaps.Show(line).Host.DrawSvg();
            Assert.Equal(1, svg.Split("<path").Length - 1);
            Assert.Contains("fill=\"none\"", svg);
        }

        [Fact]
        public void DataSourceColoursShapesByMappingsAndColours()
        {
            var layer = ColouredLayer(TestMaps.Countries(
                new Country { Name = "A", Value = "x" },
                new Country { Name = "B", Value = 20d },
                new Country { Name = "C", Value = Colors.Blue },
                new Country { Name = "D", Value = "unmapped" }));
            var (_, host) = TestMaps.Show(layer);

            // A matches "x" exactly and turns red. B's 20 is at the range's upper bound and still
            // turns green. C's value is itself a Color and becomes the fill. D matches nothing and
            // keeps the layer's ShapeFill.
            Assert.Equal(Colors.Red, Fill(layer, 0));
            Assert.Equal(Colors.Green, Fill(layer, 1));
            Assert.Equal(Colors.Blue, Fill(layer, 2));
            Assert.Equal(layer.ShapeFill.ToColor(), Fill(layer, 3));
            Assert.Contains("fill=\"#FF0000\"", host.DrawSvg());
        }

        [Fact]
        public void AddingADataItemColoursItsShape()
        {
            var countries = TestMaps.Countries(new Country { Name = "A", Value = "x" });
            var layer = ColouredLayer(countries);
            TestMaps.Show(layer);

            // Adding to the bound collection after the map is shown colours shape B at once: 15
            // lies within 10 to 20, so it is green.
            countries.Add(new Country { Name = "B", Value = 15d });
            Assert.Equal(Colors.Green, Fill(layer, 1));
            // Changing the item's Value to "x" recolours the same segment red through the equal
            // mapping.
            countries[1].Value = "x";
            countries[1].Population = 1;
            Assert.Equal(Colors.Red, Fill(layer, 1));
        }

        [Theory]
        [InlineData(MapLabelOverflowMode.None, "A long label", "A long label")]
        [InlineData(MapLabelOverflowMode.Trim, "A label far too long for its shape", "A la...")]
        [InlineData(MapLabelOverflowMode.Hide, "A label far too long for its shape", "")]
        public void DataLabelsShowTheLabelPathTrimmedOrHiddenWhenTooWide(MapLabelOverflowMode mode, string label, string shown)
        {
            var layer = TestMaps.Layer(TestMaps.FourSquares);
            layer.ShowDataLabels = true;
            layer.DataLabelSettings.DataLabelPath = "Label";
            layer.DataLabelSettings.OverflowMode = mode;
            layer.DataSource = TestMaps.Countries(new Country { Name = "B", Label = label });
            var (_, host) = TestMaps.Show(layer);

            // Only shape B (index 1) has a data item, so its segment carries the label. Trim
            // shortens the too-wide text to "A la...", and Hide leaves it empty; an empty label
            // produces no text element.
            Assert.Equal(shown, layer.ShapeHelper.Segments[1].DataLabelText);
            Assert.Equal(shown != string.Empty, host.DrawSvg().Contains($">{shown}</text>"));
        }

        [Fact]
        public void BubblesAreSizedBetweenMinAndMaxAndColouredByMappings()
        {
            var layer = TestMaps.Layer(TestMaps.FourSquares);
            layer.ShowBubbles = true;
            layer.BubbleSettings.SizeValuePath = "Population";
            layer.BubbleSettings.ColorValuePath = "Value";
            layer.BubbleSettings.MinSize = 10;
            layer.BubbleSettings.MaxSize = 30;
            layer.BubbleSettings.ColorMappings.Add(new EqualColorMapping { Value = "big", Color = Colors.Orange });
            layer.DataSource = TestMaps.Countries(
                new Country { Name = "A", Population = 100 },
                new Country { Name = "B", Population = 200, Value = "big" },
                new Country { Name = "C", Population = 300 });
            var (_, host) = TestMaps.Show(layer);
            var bubbles = layer.ShapeHelper.MapBubbleCollection;

            // Widths scale linearly from the smallest to the largest population between MinSize
            // and MaxSize: 100, 200 and 300 give 10, 20 and 30.
            Assert.Equal(new[] { 10f, 20f, 30f }, bubbles.Values.Select(bubble => bubble.BubbleWidth));
            Assert.Equal(Colors.Orange, bubbles[1].BubbleFill.ToColor());
            // Only B's "big" matches the bubble mapping. A falls back to BubbleSettings.Fill, and
            // each bubble sits at its shape's midpoint.
            Assert.Equal(layer.BubbleSettings.Fill.ToColor(), bubbles[0].BubbleFill.ToColor());
            Assert.Equal(layer.ShapeHelper.Segments[2].MidPoint, bubbles[2].MidPoint);
            Assert.Contains("fill=\"#FFA500\" opacity=\"0.4\"", host.DrawSvg());

            // A new data source sizes its bubbles; a single bubble has no range of values and
            // takes the largest size.
            layer.DataSource = TestMaps.Countries(new Country { Name = "A", Population = 100 });
            // The bubbles collection was read before the DataSource changed, yet it holds the new
            // single bubble, so the layer refills the same collection. Its width of 30 is drawn as
            // an ellipse with rx 15.
            Assert.Equal(new[] { 30f }, bubbles.Values.Select(bubble => bubble.BubbleWidth));
            Assert.Contains("rx=\"15\"", host.DrawSvg());
        }
    }
}
