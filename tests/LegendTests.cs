/*
 * Checks the map legend: its items, icons and templates, and where it sits beside a plot area that
 * shrinks to make room. LayerWithMappings gives the layer three shape colour mappings and one
 * bubble mapping. Items reads the views inside the hosted SfLegend's content layout, one per
 * legend item. Several tests change the legend, its placement or its mappings after the map is
 * shown, then check that the hosted legend and plot area follow.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Maps.Tests
{
    public class LegendTests
    {
        private static MapShapeLayer LayerWithMappings(MapLegend legend)
        {
            var layer = TestMaps.Layer();
            layer.ColorMappings.Add(new EqualColorMapping { Value = "a", Color = Colors.Red, Text = "Low" });
            layer.ColorMappings.Add(new EqualColorMapping { Value = "b", Color = Colors.Green, Text = "Mid" });
            layer.ColorMappings.Add(new RangeColorMapping { From = 0, To = 1, Color = Colors.Blue, Text = "High" });
            layer.BubbleSettings.ColorMappings.Add(new EqualColorMapping { Value = "x", Color = Colors.Orange, Text = "Bubble" });
            layer.Legend = legend;
            return layer;
        }

        /// <summary>
        /// Finds the single SfLegend in the hosted tree and returns the children of its content
        /// layout.
        /// </summary>
        private static List<View> Items(Syncfusion.Maui.Core.Hosting.MauiHost host) => ((Layout)host.Find<SfLegend>().Single().Content).Children.Cast<View>().ToList();

        [Fact]
        public void ALegendShowsOneItemPerMappingBelowAShrunkPlotArea()
        {
            var legend = new MapLegend { IconType = ShapeType.Rectangle, IconSize = new Size(20, 10) };
            var layer = LayerWithMappings(legend);
            var (maps, host) = TestMaps.Show(layer);

            var items = Items(host).Cast<StackLayout>().ToList();
            // With the default source, only the three shape mappings become items, each a
            // StackLayout holding an icon and then a label. The bubble mapping's Bubble text does
            // not appear.
            Assert.Equal(new[] { "Low", "Mid", "High" }, items.Select(item => ((Label)item.Children[1]).Text));
            var icon = (Rectangle)items[1].Children[0];
            Assert.Equal(Colors.Green, ((SolidColorBrush)icon.Fill).Color);
            // IconType and IconSize set the Rectangle icon and its requested width and height.
            Assert.Equal((20d, 10d), (icon.WidthRequest, icon.HeightRequest));
            var legendBounds = AbsoluteLayout.GetLayoutBounds(host.Find<SfLegend>().Single());
            Assert.InRange(legendBounds.Height, 1, 100);
            // With the default placement the legend sits below the plot area. Its top edge equals
            // the shrunk plot area's height, and the two heights add up to the 400-pixel host.
            Assert.Equal(400 - legendBounds.Height, maps.PlotAreaBounds.Height);
            Assert.Equal(maps.PlotAreaBounds.Height, legendBounds.Top);

            // Mappings added and a placement changed after the map is shown reach the legend.
            layer.ColorMappings.Add(new EqualColorMapping { Value = "c", Color = Colors.Black, Text = "Top" });
            legend.Placement = LegendPlacement.Top;
            // The mapping added fourth shows up as item 3.
            Assert.Equal("Top", ((Label)((StackLayout)Items(host)[3]).Children[1]).Text);
            // Moving the legend to the top puts it at y 0 and pushes the plot area down by the
            // legend's height.
            Assert.Equal(0, AbsoluteLayout.GetLayoutBounds(host.Find<SfLegend>().Single()).Top);
            Assert.Equal(legendBounds.Height, AbsoluteLayout.GetLayoutBounds(maps.PlotArea).Top);

            // A new mappings collection set after the map is shown replaces the legend's items, and is followed.
            layer.ColorMappings = new System.Collections.ObjectModel.ObservableCollection<ColorMapping> { new EqualColorMapping { Value = "a", Color = Colors.Gray, Text = "Only" } };
            // This Add can reach the legend only through the new collection, not the one it
            // replaced.
            layer.ColorMappings.Add(new EqualColorMapping { Value = "b", Color = Colors.Black, Text = "Added" });
            items = Items(host).Cast<StackLayout>().ToList();
            Assert.Equal(new[] { "Only", "Added" }, items.Select(item => ((Label)item.Children[1]).Text));
            // Item icons take their colours from the new mappings.
            Assert.Equal(Colors.Gray, ((SolidColorBrush)((Rectangle)items[0].Children[0]).Fill).Color);
        }

        [Theory]
        [InlineData(LegendPlacement.Top)]
        [InlineData(LegendPlacement.Left)]
        [InlineData(LegendPlacement.Right)]
        public void PlacementPutsTheLegendOnItsSide(LegendPlacement placement)
        {
            // Each placement is checked with a marker as well as the two shapes, so both kinds of
            // drawing must be shifted.
            var layer = LayerWithMappings(new MapLegend { Placement = placement });
            ((System.Collections.ObjectModel.ObservableCollection<MapMarker>)layer.Markers).Add(new MapMarker { Latitude = 5, Longitude = 5 });
            var (maps, host) = TestMaps.Show(layer);
            var legendBounds = AbsoluteLayout.GetLayoutBounds(host.Find<SfLegend>().Single());
            var plotBounds = AbsoluteLayout.GetLayoutBounds(maps.PlotArea);

            // Shapes and markers alike are drawn once moved to the plot area's place.
            string offset = plotBounds.Location == Point.Zero ? "/>" : $"matrix(1,0,0,1,{plotBounds.X:0.##},{plotBounds.Y:0.##})";
            // Keeps only the path lines of the SVG output.
            var drawn = host.DrawSvg().Split('\n').Where(line => line.StartsWith("<path")).ToList();
            Assert.Equal(6, drawn.Count);
            Assert.All(drawn, line => Assert.Contains(offset, line));

            bool isVertical = placement is LegendPlacement.Left or LegendPlacement.Right;
            // Across its side the legend is between 1 and 100 thick; along its side it spans the
            // full 400.
            Assert.InRange(isVertical ? legendBounds.Width : legendBounds.Height, 1, 100);
            Assert.Equal(400, isVertical ? legendBounds.Height : legendBounds.Width);
            // The plot area starts at 0 when the legend is on the right, and after the legend's
            // thickness for top or left. Its size across is 400 minus that thickness.
            Assert.Equal(placement == LegendPlacement.Right ? 0 : isVertical ? legendBounds.Width : legendBounds.Height, isVertical ? plotBounds.X : plotBounds.Y);
            Assert.Equal(400 - (isVertical ? legendBounds.Width : legendBounds.Height), isVertical ? maps.PlotAreaBounds.Width : maps.PlotAreaBounds.Height);
        }

        [Fact]
        public void BubbleSourceAndItemTemplateAreUsed()
        {
            var legend = new MapLegend
            {
                SourceType = LegendSourceType.Bubble,
                ItemTemplate = new DataTemplate(() =>
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, nameof(LegendItem.Text));
                    return label;
                }),
            };
            var layer = LayerWithMappings(legend);
            var (_, host) = TestMaps.Show(layer);
            // A bubble mapping added after the map is shown becomes a second item. The shape
            // mappings are not used when the source is Bubble.
            layer.BubbleSettings.ColorMappings.Add(new EqualColorMapping { Value = "y", Color = Colors.Black, Text = "Big" });

            // The template is a bare Label bound to LegendItem.Text, so each item view is that
            // Label itself.
            Assert.Equal(new[] { "Bubble", "Big" }, Items(host).Cast<Label>().Select(label => label.Text));
        }

        [Fact]
        public void RemovingTheLegendGivesThePlotAreaItsFullSize()
        {
            var layer = LayerWithMappings(new MapLegend());
            var (maps, host) = TestMaps.Show(layer);
            layer.Legend = null;

            // Without a legend the plot area gets back the whole 400 by 400 host, and the shapes
            // are laid out again so that B reaches x 400.
            Assert.Equal(new Rect(0, 0, 400, 400), maps.PlotAreaBounds);
            // The SfLegend stays in the tree but is hidden.
            Assert.False(host.Find<SfLegend>().Single().IsVisible);
            Assert.Equal(400, layer.ShapeHelper.Segments[1].Path.Bounds.Right, 0.1);
        }
    }
}
