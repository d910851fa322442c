/*
 * Checks that sublayers on a shape layer draw, react to input and follow the map. Show adds the
 * given sublayers to the two-square layer with a zoom and pan behaviour and displays it at the
 * default size. It returns the layer, the SfMaps and the host. The tests compare SVG path data,
 * item path points and bounds, and the selection, hover and tooltip state after simulated taps and
 * pointer moves. Several tests change items, points or zoom after the map is shown, which checks
 * that sublayers redraw without another Show. The tolerant rectangle comparer from MarkerTests is
 * reused for bounds.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps.Tests
{
    public class SublayerTests
    {
        // The width across a circle path: from its leftmost point (the first) to its rightmost.
        private static double Diameter(MapCircle circle) => circle.Path.Points.ElementAt(6).X - circle.Path.Points.First().X;
        private static (MapShapeLayer Layer, SfMaps Maps, Syncfusion.Maui.Core.Hosting.MauiHost Host) Show(params MapSublayer[] sublayers)
        {
            var layer = TestMaps.Layer();
            layer.ZoomPanBehavior = new MapZoomPanBehavior();
            // With zooming animation off, the zoom test can read bounds right after setting
            // ZoomLevel without advancing the host.
            layer.EnableZoomingAnimation = false;
            foreach (var sublayer in sublayers)
            {
                layer.Sublayers.Add(sublayer);
            }

            var (maps, host) = TestMaps.Show(layer);
            return (layer, maps, host);
        }

        [Fact]
        public void VectorSublayersDrawTheirItemsAtTheProjectedCoordinates()
        {
            var lines = new MapLineLayer { Lines = { new MapLine { From = new MapLatLng(0, 0), To = new MapLatLng(10, 30), Stroke = Colors.Red } } };
            var arcs = new MapArcLayer { Arcs = { new MapArc { From = new MapLatLng(0, 0), To = new MapLatLng(0, 30) } } };
            var polygons = new MapPolygonLayer { Polygons = { new MapPolygon { Points = { new MapLatLng(0, 0), new MapLatLng(10, 0), new MapLatLng(0, 15) }, Fill = Colors.Yellow } } };
            var circles = new MapCircleLayer { Circles = { new MapCircle { Center = new MapLatLng(5, 15), Radius = 100 } } };
            var (_, _, host) = Show(lines, arcs, polygons, circles);

            string svg = host.DrawSvg();
            Assert.Contains("fill=\"#6750A4\" fill-opacity=\"0.25\"", svg);
            // Projection traces: (0, 0) maps to (0, 267.01) and (10, 30) maps to (400, 132.99).
            Assert.Contains("<path d=\"M0,267.01 L400,132.99\" fill=\"none\" stroke=\"#FF0000\"", svg);
            // The arc joins two points at latitude 0 with a quadratic curve. Its control point
            // (200, 67.01) sits 200 pixels above the chord's middle.
            Assert.Contains("<path d=\"M0,267.01 Q200,67.01 400,267.01\"", svg);
            // The polygon's three points close with Z and keep their yellow fill.
            Assert.Contains("<path d=\"M0,267.01 L0,132.99 L200,267.01 Z\" fill=\"#FFFF00\"", svg);
        }

        [Fact]
        public void ItemsAddedOrChangedAreRedrawn()
        {
            var lines = new MapLineLayer();
            var polygon = new MapPolygon { Points = { new MapLatLng(0, 0), new MapLatLng(10, 0), new MapLatLng(0, 15) } };
            var (_, _, host) = Show(lines, new MapPolygonLayer { Polygons = { polygon } });
            var line = new MapLine { From = new MapLatLng(0, 0), To = new MapLatLng(0, 15) };
            // A line added after the map is shown is drawn at once.
            lines.Lines.Add(line);
            Assert.Contains("M0,267.01 L200,267.01", host.DrawSvg());

            // Replacing To moves the line's end from x 200 to x 400.
            line.To = new MapLatLng(0, 30);
            Assert.Contains("M0,267.01 L400,267.01", host.DrawSvg());

            // A point added to a shown polygon extends its path before the closing Z.
            polygon.Points.Add(new MapLatLng(10, 30));
            Assert.Contains("M0,267.01 L0,132.99 L200,267.01 L400,132.99 Z", host.DrawSvg());
        }

        [Fact]
        public void APolylineWithADurationDrawsProgressively()
        {
            var polyline = new MapPolyline();
            var layer = new MapPolylineLayer { AnimationDuration = 1000, Polylines = { polyline } };

            // Points added before the layer joins a map.
            for (int i = 0; i <= 4; i++)
            {
                // Longitudes 0, 7.5, 15, 22.5 and 30 project to x 0, 100, 200, 300 and 400.
                polyline.Points.Add(new MapLatLng(0, i * 7.5));
            }

            var (_, _, host) = Show(layer);
            // With a 1000 ms duration, only part of the path is drawn 400 ms in. By 1100 ms all
            // five points are drawn, ending at x 400.
            host.Advance(400);
            int halfway = polyline.PolylinePath.Points.Count();
            host.Advance(700);

            Assert.InRange(halfway, 2, 4);
            Assert.Equal(5, polyline.PolylinePath.Points.Count());
            Assert.Contains("L400,267.01\"", host.DrawSvg());

            // An easing that overshoots 1 draws every point and no more.
            layer.AnimationEasing = Microsoft.Maui.Easing.SpringOut;
            // After SpringOut is set, a sixth point added to the finished polyline is in the path
            // 600 ms later, and the count stays at six.
            polyline.Points.Add(new MapLatLng(10, 30));
            host.Advance(600);
            Assert.Equal(6, polyline.PolylinePath.Points.Count());
        }

        [Fact]
        public void ACircleRadiusIsItsDistanceInPixelsAtItsLatitude()
        {
            var circle = new MapCircle { Center = new MapLatLng(5, 15), Radius = 100 };
            var circles = new MapCircleLayer { Circles = { circle } };
            Show(circles);

            // 30 degrees span 400 pixels; 100 km are 100000 / (111319.49 cos 5°) degrees.
            double expected = 100000 / (111319.49 * Math.Cos(5 * Math.PI / 180)) * 400 / 30;
            // Worked through: 100 km at latitude 5° is about 0.902 degrees, or about 12.02 pixels
            // of radius, giving a diameter near 24.05. Switching to miles makes the same Radius
            // 1.609344 times as long, about 38.7.
            Assert.Equal(expected * 2, Diameter(circle), 0.1);

            circles.DistanceType = MapDistanceType.Mile;
            Assert.Equal(expected * 2 * 1.609344, Diameter(circle), 0.1);
        }

        [Fact]
        public void AShapeSublayerDrawsOverTheMainShapesWithItsOwnColours()
        {
            var sublayer = new MapShapeSublayer
            {
                ShapesSource = TestMaps.Source("""
                    {"type":"FeatureCollection","features":[{"type":"Feature","properties":{"name":"S"},
                     "geometry":{"type":"Polygon","coordinates":[[[5,0],[15,0],[15,10],[5,10],[5,0]]]}}]}
                    """),
                ShapeDataField = "name",
                PrimaryValuePath = "Name",
                ShapeColorValuePath = "Value",
                DataSource = TestMaps.Countries(new Country { Name = "S", Value = "sea" }),
                ColorMappings = { new EqualColorMapping { Value = "sea", Color = Colors.Navy } },
            };
            var (_, _, host) = Show(sublayer);

            // Longitude 5 to 15 spans x 66.67 to 200, and latitude 0 to 10 spans y 267.01 up to
            // 132.99.
            Assert.Equal(new RectF(66.67f, 132.99f, 133.33f, 134.02f), sublayer.ShapeHelper.Segments[0].Path.Bounds, new MarkerTests.RectComparer());
            string svg = host.DrawSvg();
            // The navy sublayer fill appears after the last E3E3E3 fill in the SVG, so the
            // sublayer is drawn later, over the main shapes.
            Assert.True(svg.IndexOf("fill=\"#000080\"") > svg.LastIndexOf("fill=\"#E3E3E3\""));
        }

        [Fact]
        public void TapsAndMouseMovesOnASublayerShapeAreHandledByTheSublayer()
        {
            var sublayer = new MapShapeSublayer
            {
                ShapesSource = TestMaps.Source(TestMaps.TwoSquares),
                ShapeDataField = "name",
                PrimaryValuePath = "Name",
                DataSource = TestMaps.Countries(new Country { Name = "A" }, new Country { Name = "B" }),
                EnableSelection = true,
                ShowShapeTooltip = true,
                SelectedShapeFill = Colors.Red,
                ShapeHoverFill = Colors.Orange,
            };
            var (layer, maps, host) = Show(sublayer);
            // The main layer allows selection too, so the checks below show that the tap goes to
            // the sublayer alone.
            layer.EnableSelection = true;
            object selected = null;
            sublayer.ShapeSelected += (sender, e) => selected = e.DataItem;

            // Point (66, 200) lies in the first square. The event and SelectedItems report A,
            // while the main layer selects nothing.
            TestMaps.Tap(maps, new Point(66, 200));
            Assert.Equal("A", selected?.ToString());
            Assert.Equal(new[] { "A" }, sublayer.SelectedItems.Select(item => item.ToString()));
            Assert.Empty(layer.SelectedItems);
            // After 200 ms the red selected fill is drawn. The tooltip shown is the main layer's,
            // placed in the plot area with the text A.
            host.Advance(200);
            Assert.Contains("fill=\"#FF0000\"", host.DrawSvg());
            Assert.True(layer.MapTooltip.IsVisible);
            Assert.Contains(layer.MapTooltipLayout, maps.PlotArea.Children);
            Assert.Equal("A", ((Label)layer.MapTooltip.Content).Text);

            // A mouse move to (333, 200), inside the second square, hovers the sublayer's segment
            // and gives it the orange hover fill. The main layer's matching segment stays
            // unhovered.
            maps.PlotArea.OnTouch(new Syncfusion.Maui.Core.Internals.PointerEventArgs(Syncfusion.Maui.Core.Internals.PointerActions.Moved, new Point(333, 200), Syncfusion.Maui.Core.Internals.PointerDeviceType.Mouse));
            Assert.True(sublayer.ShapeHelper.Segments[1].IsHovered);
            Assert.False(layer.ShapeHelper.Segments[1].IsHovered);
            Assert.Equal(Colors.Orange, sublayer.ShapeHelper.Segments[1].ShapeFill.ToColor());

            // A tile layer hands taps to its shape sublayer the same way.
            var tileSublayer = new MapShapeSublayer { ShapesSource = TestMaps.Source(TestMaps.TwoSquares), EnableSelection = true };
            var tileLayer = new MapTileLayer();
            tileLayer.Sublayers.Add(tileSublayer);
            // Tapping the centre of the tile sublayer's first segment selects that segment.
            TestMaps.Tap(TestMaps.Show(tileLayer).Maps, tileSublayer.ShapeHelper.Segments[0].Path.Bounds.Center);
            Assert.True(tileSublayer.ShapeHelper.Segments[0].IsSelected);
        }

        [Fact]
        public void SublayersFollowZoomAndPan()
        {
            var line = new MapLine { From = new MapLatLng(0, 0), To = new MapLatLng(0, 30) };
            var sublayer = new MapShapeSublayer { ShapesSource = TestMaps.Source(TestMaps.TwoSquares) };
            var (layer, maps, _) = Show(new MapLineLayer { Lines = { line } }, sublayer);
            // The expected bounds follow from doubling distances from the centre (200, 200) and
            // adding the 10-pixel pan. x 0 becomes 200 - 400 + 10 = -190, y 267.01 becomes 200 +
            // 67.01 * 2 = 334.02, and the 400-wide line becomes 800 wide.
            layer.ZoomPanBehavior.ZoomLevel = 2;
            maps.PlotArea.MapPanZoomListener.OnPan(new Syncfusion.Maui.Core.Internals.PanEventArgs(GestureStatus.Running, Point.Zero, new Point(10, 0)));

            Assert.Equal(new RectF(-190, 334.02f, 800, 0), line.Path.Bounds, new MarkerTests.RectComparer());
            // The sublayer's shapes come from the same two-square source, so after zoom and pan
            // their bounds equal the main layer's.
            Assert.Equal(layer.ShapeHelper.Segments[0].Path.Bounds, sublayer.ShapeHelper.Segments[0].Path.Bounds);
        }
    }
}
