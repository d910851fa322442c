/*
 * Checks where markers land and how they are drawn on the default two-square layer. LayerWith adds
 * MapMarker items to the layer's Markers, and TestMaps.Show lays them out. The tests then compare
 * each marker's Position, Path or Bounds and the host's SVG. For templated markers they check the
 * views placed in ElementLayout instead. The comparers at the end accept points and rectangles
 * within 0.1, so rounded projections still compare equal.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps.Tests
{
    public class MarkerTests
    {
        // TwoSquares in 400 x 400: longitude 0..30 spans x 0..400, latitude 0 is y 267.01 and
        // latitude 10 is y 132.99.
        private static MapShapeLayer LayerWith(params MapMarker[] markers)
        {
            var layer = TestMaps.Layer();
            foreach (var marker in markers)
            {
                ((System.Collections.ObjectModel.ObservableCollection<MapMarker>)layer.Markers).Add(marker);
            }

            return layer;
        }

        [Fact]
        public void MarkersLandAtTheirCoordinatesAndDrawAsTheirIcons()
        {
            var circle = new MapMarker { Latitude = 0, Longitude = 15, IconFill = Colors.Red, IconStroke = Colors.Blue, IconWidth = 10, IconHeight = 10 };
            var square = new MapMarker { Latitude = 10, Longitude = 30, IconType = MapIconType.Square, IconWidth = 10, IconHeight = 10 };
            var (_, host) = TestMaps.Show(LayerWith(circle, square));

            // Longitude 15 is halfway along 0..30, so x is 200; latitude 0 gives y 267.01.
            Assert.Equal(200, circle.Position.X, 1);
            Assert.Equal(267.01, circle.Position.Y, 1);
            Assert.Equal(new PointF(400, 132.99f), square.Position, new PointComparer());
            // The 10 by 10 square is centred on (400, 132.99), so its top-left corner is (395,
            // 127.99).
            Assert.Equal(new RectF(395, 127.99f, 10, 10), square.Path.Bounds, new RectComparer());
            string svg = host.DrawSvg();
            Assert.Contains("fill=\"#FF0000\"", svg);
            Assert.Contains("stroke=\"#0000FF\"", svg);

            // The outline is drawn over the fill, which would otherwise cover its inner half.
            Assert.True(svg.IndexOf("fill=\"#FF0000\"") < svg.IndexOf("stroke=\"#0000FF\""));
        }

        [Theory]
        [InlineData(MapIconType.Diamond, 4)]
        [InlineData(MapIconType.Triangle, 3)]
        public void DiamondsAndTrianglesArePolygonsAroundThePoint(MapIconType iconType, int corners)
        {
            var marker = new MapMarker { Latitude = 0, Longitude = 15, IconType = iconType, IconWidth = 20, IconHeight = 10 };
            TestMaps.Show(LayerWith(marker));

            // The path holds one point more than the icon's corners. Its bounds are the 20 by 10
            // icon centred on (200, 267.01), starting at (190, 262.01).
            Assert.Equal(corners + 1, marker.Path.Points.Count());
            Assert.Equal(new RectF(190, 262.01f, 20, 10), marker.Path.Bounds, new RectComparer());
        }

        [Fact]
        public void OffsetAndAlignmentsMoveTheMarker()
        {
            // Start alignment shifts the centre left by half the width (5), and End shifts it down
            // by half the height (10).
            var marker = new MapMarker { Latitude = 0, Longitude = 15, IconWidth = 10, IconHeight = 20, Offset = new Point(5, -5), HorizontalAlignment = MapAlignment.Start, VerticalAlignment = MapAlignment.End };
            TestMaps.Show(LayerWith(marker));

            // Centre: (200 + 5 - 5, 267 - 5 + 10); the bounds are the icon around it.
            Assert.Equal(new RectF(195, 262.01f, 10, 20), marker.Bounds, new RectComparer());
        }

        [Fact]
        public void ChangingALatitudeMovesTheMarkerAndFarAwayMarkersAreNotDrawn()
        {
            var marker = new MapMarker { Latitude = 0, Longitude = 15 };
            var (_, host) = TestMaps.Show(LayerWith(marker));
            // Setting Latitude after the map is shown repositions the marker without another Show.
            marker.Latitude = 10;
            Assert.Equal(132.99, marker.Position.Y, 1);

            // At latitude -60 the marker falls outside the view and is flagged as such. No ellipse
            // element, the form checked for here, is drawn for it.
            marker.Latitude = -60;
            Assert.False(marker.IsInsideView);
            Assert.DoesNotContain("<ellipse", host.DrawSvg());
        }

        [Fact]
        public void TemplatesGiveEachMarkerItsBoundViewInTheElementLayout()
        {
            var markers = new[] { new MapMarker { Latitude = 0, Longitude = 15 }, new MapMarker { Latitude = 10, Longitude = 30 } };
            var layer = LayerWith(markers);
            layer.MarkerTemplate = new DataTemplate(() =>
            {
                var label = new Label { WidthRequest = 30, HeightRequest = 10 };
                // The label binds to Latitude, so its text shows which marker each view was made
                // for.
                label.SetBinding(Label.TextProperty, nameof(MapMarker.Latitude));
                return label;
            });
            var (_, host) = TestMaps.Show(layer);

            var views = layer.ElementLayout.Children.OfType<Label>().ToList();
            Assert.Equal(new[] { "0", "10" }, views.Select(view => view.Text));
            // The 30 by 10 view is centred on the marker at (200, 267.01), so its layout bounds
            // start at (185, 262.01). Templated markers draw no ellipse icon.
            Assert.Equal(new Rect(185, 262.01, 30, 10), AbsoluteLayout.GetLayoutBounds(views[0]), new RectComparer());
            Assert.Contains(layer.ElementLayout, host.Find<AbsoluteLayout>());
            Assert.DoesNotContain("<ellipse", host.DrawSvg());
        }

        internal sealed class PointComparer : IEqualityComparer<PointF>
        {
            /// <summary>
            /// Points match when each coordinate is within 0.1.
            /// </summary>
            public bool Equals(PointF a, PointF b) => Math.Abs(a.X - b.X) < 0.1 && Math.Abs(a.Y - b.Y) < 0.1;

            /// <summary>
            /// Every point hashes to 0, so two points equal within the tolerance never get
            /// different hash codes.
            /// </summary>
            public int GetHashCode(PointF point) => 0;
        }

        internal sealed class RectComparer : IEqualityComparer<RectF>, IEqualityComparer<Rect>
        {
            public bool Equals(RectF a, RectF b) => Math.Abs(a.X - b.X) < 0.1 && Math.Abs(a.Y - b.Y) < 0.1 && Math.Abs(a.Width - b.Width) < 0.1 && Math.Abs(a.Height - b.Height) < 0.1;

            /// <summary>
            /// A Rect is converted to RectF and compared with the same float tolerance.
            /// </summary>
            public bool Equals(Rect a, Rect b) => this.Equals((RectF)a, (RectF)b);

            public int GetHashCode(RectF rect) => 0;

            public int GetHashCode(Rect rect) => 0;
        }
    }
}
