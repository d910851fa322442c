/*
 * Drives a hosted two-shape map through simulated pointer input and checks selection, hover,
 * tooltips and the layer's events. Each test builds its layer through Show, which attaches two
 * data items, A with population 5 and B with population 10. Show then runs the caller's settings
 * and finally hosts and lays out the map. Taps go through TestMaps.Tap as a press and release on
 * the plot area. Results are read back from the layer's segments, its selected items and its
 * tooltip.
 */
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Maps.Tests
{
    public class InteractionTests
    {
        /// <summary>
        /// These are fixed plot-area points. If the two squares' 30 degrees of longitude span the
        /// 400-pixel width, each degree is about 13.3 pixels. A then covers roughly x 0 to 133 and
        /// B x 267 to 400, and Sea at x 200 lies in the gap between them.
        /// </summary>
        private static readonly Point InA = new(66, 200);
        private static readonly Point InB = new(333, 200);
        private static readonly Point Sea = new(200, 200);

        /// <summary>
        /// The caller's setup runs after DataSource is set and before the map is hosted, so the
        /// first layout already uses its selection, tooltip or bubble settings.
        /// </summary>
        private static (MapShapeLayer Layer, SfMaps Maps, Syncfusion.Maui.Core.Hosting.MauiHost Host) Show(Action<MapShapeLayer> setUp = null)
        {
            var layer = TestMaps.Layer();
            layer.DataSource = TestMaps.Countries(new Country { Name = "A", Population = 5 }, new Country { Name = "B", Population = 10 });
            setUp?.Invoke(layer);
            var (maps, host) = TestMaps.Show(layer);
            return (layer, maps, host);
        }

        /// <summary>
        /// Reads the fill a segment currently draws with, as a Color, so plain, hovered and
        /// selected states can be compared.
        /// </summary>
        private static Color Fill(MapShapeLayer layer, int index) => layer.ShapeHelper.Segments[index].ShapeFill.ToColor();

        private static SfTooltip Tooltip(MapShapeLayer layer) => layer.MapTooltip;

        [Fact]
        public void ATapSelectsAShapeAndSingleModeMovesTheSelection()
        {
            var (layer, maps, _) = Show(layer => layer.EnableSelection = true);
            var events = new List<(object Item, bool Selected)>();
            layer.ShapeSelected += (sender, e) => events.Add((e.DataItem, e.IsSelected));

            TestMaps.Tap(maps, InA);
            // With no SelectedShapeFill set, a selected shape is drawn with the normal fill
            // blended halfway toward black.
            Assert.Equal(Utility.ColorLerp(layer.ShapeFill.ToColor(), Colors.Black, 0.5f), Fill(layer, 0));
            Assert.Equal(new[] { "A" }, layer.SelectedItems.Select(item => item.ToString()));

            TestMaps.Tap(maps, InB);
            // In single mode, selecting B gives A its normal fill back and leaves B as the only
            // selected item.
            Assert.Equal(layer.ShapeFill.ToColor(), Fill(layer, 0));
            Assert.Equal(new[] { "B" }, layer.SelectedItems.Select(item => item.ToString()));
            // Only selecting events are recorded: moving the selection from A to B raises no event
            // with IsSelected false for A.
            Assert.Equal(new[] { "A True", "B True" }, events.Select(e => $"{e.Item} {e.Selected}"));

            // A tap on empty sea changes nothing, so B stays selected.
            TestMaps.Tap(maps, Sea);
            Assert.Equal(new[] { "B" }, layer.SelectedItems.Select(item => item.ToString()));
            Assert.True(layer.ShapeHelper.Segments[1].IsSelected);

            // A third tap on the same shape selects it again.
            TestMaps.Tap(maps, InB);
            TestMaps.Tap(maps, InB);
            Assert.Equal(new[] { "B" }, layer.SelectedItems.Select(item => item.ToString()));
        }

        [Fact]
        public void MultipleModeAddsAndASecondTapRemoves()
        {
            var (layer, maps, _) = Show(layer =>
            {
                layer.EnableSelection = true;
                layer.SelectionMode = MapSelectionMode.Multiple;
                // Multiple mode draws selected shapes with SelectedShapeFill rather than the
                // darkened default.
                layer.SelectedShapeFill = Colors.Purple;
            });

            TestMaps.Tap(maps, InA);
            TestMaps.Tap(maps, InB);
            Assert.Equal(new[] { Colors.Purple, Colors.Purple }, new[] { Fill(layer, 0), Fill(layer, 1) });
            Assert.Equal(2, layer.SelectedItems.Count);

            // In multiple mode, a second tap on A deselects only A and restores its normal fill.
            TestMaps.Tap(maps, InA);
            Assert.Equal(layer.ShapeFill.ToColor(), Fill(layer, 0));
            Assert.Equal(new[] { "B" }, layer.SelectedItems.Select(item => item.ToString()));

            // Toggled on and off again by re-tapping, A can still be selected after B is removed.
            TestMaps.Tap(maps, InA);
            // SelectedItems keeps the order of selection, so A, added again after B, comes last.
            Assert.Equal(new[] { "B", "A" }, layer.SelectedItems.Select(item => item.ToString()));
            // Tracing these taps: A off leaves B, B off leaves nothing, and A on leaves only A.
            TestMaps.Tap(maps, InA);
            TestMaps.Tap(maps, InB);
            TestMaps.Tap(maps, InA);
            Assert.Equal(new[] { "A" }, layer.SelectedItems.Select(item => item.ToString()));
        }

        [Fact]
        public void AddingADataItemToSelectedItemsSelectsItsShape()
        {
            var (layer, _, _) = Show(layer => layer.EnableSelection = true);
            // B is the last data item, so adding it from code selects segment 1 with no tap and
            // gives it the darkened fill.
            layer.SelectedItems.Add(((IEnumerable<Country>)layer.DataSource).Last());

            Assert.True(layer.ShapeHelper.Segments[1].IsSelected);
            Assert.Equal(Utility.ColorLerp(layer.ShapeFill.ToColor(), Colors.Black, 0.5f), Fill(layer, 1));

            // Clearing the collection deselects the shape again.
            layer.SelectedItems.Clear();
            Assert.False(layer.ShapeHelper.Segments[1].IsSelected);
        }

        [Fact]
        public void AMouseOverAShapeHoversItAndLeavingResetsIt()
        {
            var (layer, maps, host) = Show(layer => layer.ShowShapeTooltip = true);
            // A mouse move, not a press, is what hovers a shape. The host is then advanced by 300
            // before the hover state, the tooltip text and the fill are checked.
            maps.PlotArea.OnTouch(new PointerEventArgs(PointerActions.Moved, InA, PointerDeviceType.Mouse));
            host.Advance(300);
            Assert.True(layer.ShapeHelper.Segments[0].IsHovered);
            Assert.Equal("A", ((Label)Tooltip(layer).Content).Text);
            // A hovered shape uses the normal fill blended 30 percent toward black, lighter than
            // the 50 percent used for a selection.
            Assert.Equal(Utility.ColorLerp(layer.ShapeFill.ToColor(), Colors.Black, 0.3f), Fill(layer, 0));

            // An Exited pointer clears the hover and restores the normal fill.
            maps.PlotArea.OnTouch(new PointerEventArgs(PointerActions.Exited, Sea, PointerDeviceType.Mouse));
            Assert.False(layer.ShapeHelper.Segments[0].IsHovered);
            Assert.Equal(layer.ShapeFill.ToColor(), Fill(layer, 0));
        }

        [Fact]
        public void ShapeTooltipShowsThePrimaryValueAndHidesAfterItsDuration()
        {
            var (layer, maps, host) = Show(layer => layer.ShowShapeTooltip = true);
            // The tap also shows the shape tooltip, whose label carries the primary value, here
            // B's Name.
            TestMaps.Tap(maps, InB);

            var tooltip = Tooltip(layer);
            Assert.True(tooltip.IsVisible);
            Assert.Equal("B", ((Label)tooltip.Content).Text);
            Assert.Contains(layer.MapTooltipLayout, maps.PlotArea.Children);
            // The tooltip is still visible 1900 after the tap and hidden by 2100, so the time it
            // stays shown falls between those two.
            host.Advance(1900);
            Assert.True(tooltip.IsVisible);
            host.Advance(200);
            Assert.False(tooltip.IsVisible);
        }

        [Fact]
        public void BubbleTooltipUsesTheTemplate()
        {
            var (layer, maps, _) = Show(layer =>
            {
                layer.ShowBubbles = true;
                layer.ShowBubbleTooltip = true;
                layer.BubbleSettings.SizeValuePath = "Population";
                // The template's Label binds to DataItem.Population, so the bubble tooltip shows
                // the item's population instead of its primary value.
                layer.BubbleTooltipTemplate = new DataTemplate(() =>
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, "DataItem.Population");
                    return label;
                });
            });
            // Bubble 1 belongs to B, whose population of 10 is the expected tooltip text. The tap
            // lands on the bubble's middle.
            var bubble = layer.ShapeHelper.MapBubbleCollection[1];
            TestMaps.Tap(maps, (Point)bubble.MidPoint);

            Assert.Equal("10", ((Label)Tooltip(layer).Content).Text);
        }

        [Fact]
        public void AMarkerTapRaisesMarkerSelectedAndShowsItsCoordinates()
        {
            // Longitude 15 lies between the squares' ranges of 0 to 10 and 20 to 30, so the tap on
            // the marker hits no shape.
            var marker = new MapMarker { Latitude = 5, Longitude = 15, IconWidth = 20, IconHeight = 20 };
            var (layer, maps, _) = Show(layer =>
            {
                ((System.Collections.ObjectModel.ObservableCollection<MapMarker>)layer.Markers).Add(marker);
                layer.ShowMarkerTooltip = true;
                layer.EnableSelection = true;
            });
            MapMarker selected = null;
            layer.MarkerSelected += (sender, e) => selected = e.SelectedMarker;

            TestMaps.Tap(maps, (Point)marker.Position);
            Assert.Same(marker, selected);
            // The marker tooltip holds a StackLayout whose labels give the latitude and then the
            // longitude.
            var labels = ((StackLayout)Tooltip(layer).Content).Children.OfType<Label>().Select(label => label.Text);
            Assert.Equal(new[] { "5", "15" }, labels);
            // Selecting a marker leaves the shape selection empty, even with selection enabled.
            Assert.Empty(layer.SelectedItems);
        }

        [Fact]
        public void EveryTapRaisesTappedWithItsPosition()
        {
            var (layer, maps, _) = Show();
            var positions = new List<Point>();
            // Tapped fires for taps on empty sea as well as on shapes, and passes the tap's
            // plot-area position.
            layer.Tapped += (sender, e) => positions.Add(e.Position);

            TestMaps.Tap(maps, Sea);
            TestMaps.Tap(maps, InA);
            Assert.Equal(new[] { Sea, InA }, positions);
        }
    }
}
