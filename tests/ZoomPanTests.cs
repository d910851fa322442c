/*
 * Checks how a shape layer zooms and pans: levels set directly, by a new behaviour, by pinch and
 * by double tap, clamping to limits, drags, and the events raised. Show adds a behaviour and an
 * optional marker to the layer from TestMaps.Layer, and Corner follows one point of shape A to see
 * where the map moved. At level 1 that corner sits at (0, 267.01); a zoom by factor k about pivot
 * p maps each coordinate c to p + (c - p) * k, which yields every expected point below.
 */
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Maps.Tests
{
    public class ZoomPanTests
    {
        private static (MapShapeLayer Layer, SfMaps Maps, Syncfusion.Maui.Core.Hosting.MauiHost Host) Show(MapZoomPanBehavior behavior, MapMarker marker = null)
        {
            var layer = TestMaps.Layer();
            layer.ZoomPanBehavior = behavior;
            if (marker != null)
            {
                ((System.Collections.ObjectModel.ObservableCollection<MapMarker>)layer.Markers).Add(marker);
            }

            var (maps, host) = TestMaps.Show(layer);
            return (layer, maps, host);
        }

        // Where the corner at longitude 0, latitude 0 of shape A is drawn.
        private static PointF Corner(MapShapeLayer layer) => layer.ShapeHelper.Segments[0].Path.Points.First();

        private static void AssertNear(Point expected, PointF actual)
        {
            Assert.Equal(expected.X, actual.X, 0.1);
            Assert.Equal(expected.Y, actual.Y, 0.1);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ZoomLevelTwoDoublesTheShapesAboutTheCentre(bool animated)
        {
            var (layer, _, host) = Show(new MapZoomPanBehavior());
            layer.EnableZoomingAnimation = animated;
            layer.ZoomPanBehavior.ZoomLevel = 2;
            // Advancing the host by 700 ms lets the animated zoom finish, so both cases end on the
            // same geometry.
            host.Advance(700);

            // (0, 267.01) moves twice as far from (200, 200).
            AssertNear(new Point(-200, 334.02), Corner(layer));
            Assert.Equal(266.67, layer.ShapeHelper.Segments[0].Path.Bounds.Width, 0.1);

            // A behaviour set after layout zooms about the centre too.
            layer.ZoomPanBehavior = new MapZoomPanBehavior { ZoomLevel = 4 };
            // Level 4 is measured from the level-1 layout, not from level 2: (0 - 200) * 4 + 200 =
            // -600 and (267.01 - 200) * 4 + 200 = 468.04.
            AssertNear(new Point(-600, 468.04), Corner(layer));
        }

        [Fact]
        public void ZoomLevelsAreClampedToTheirLimits()
        {
            var (layer, _, _) = Show(new MapZoomPanBehavior { ZoomLevel = 5, MaxZoomLevel = 3 });
            // Level 5 is held to the maximum of 3, three times the 133.33 pixel level-1 width.
            Assert.Equal(400, layer.ShapeHelper.Segments[0].Path.Bounds.Width, 0.1);

            layer.EnableZoomingAnimation = false;
            layer.ZoomPanBehavior.ZoomLevel = 0.5;
            // With animation off the change applies at once, and 0.5 comes back as the level-1
            // width.
            Assert.Equal(133.33, layer.ShapeHelper.Segments[0].Path.Bounds.Width, 0.1);
        }

        [Fact]
        public void APinchZoomsAboutItsPointUnlessZoomLevelChangingIsCancelled()
        {
            var (layer, maps, _) = Show(new MapZoomPanBehavior());
            var listener = maps.PlotArea.MapPanZoomListener;
            var pinchPoint = new Point(66, 200);
            bool cancel = true;
            // The handler reads cancel each time the event fires, so flipping the variable later
            // changes its answer.
            layer.ZoomLevelChanging += (sender, e) => e.Cancel = cancel;

            listener.OnPinch(new PinchEventArgs(GestureStatus.Started, pinchPoint, 0, 1));
            listener.OnPinch(new PinchEventArgs(GestureStatus.Running, pinchPoint, 0, 2));
            AssertNear(new Point(0, 267.01), Corner(layer));
            Assert.Equal(1, layer.ZoomPanBehavior.ZoomLevel);

            cancel = false;
            listener.OnPinch(new PinchEventArgs(GestureStatus.Running, pinchPoint, 0, 2));
            // The same running event, now allowed, doubles about (66, 200): x becomes (0 - 66) * 2
            // + 66 = -66.
            AssertNear(new Point(-66, 334.02), Corner(layer));
            Assert.Equal(2, layer.ZoomPanBehavior.ZoomLevel);
        }

        [Fact]
        public void ADoubleTapZoomsOneLevelAboutTheTapOnlyWhenEnabled()
        {
            var (layer, maps, host) = Show(new MapZoomPanBehavior());
            var listener = (IDoubleTapGestureListener)maps.PlotArea.MapPanZoomListener;
            // Double-tap zooming is off by default, so this tap leaves the corner in place.
            listener.OnDoubleTap(new TapEventArgs(new Point(66, 200)));
            host.Advance(300);
            AssertNear(new Point(0, 267.01), Corner(layer));

            layer.ZoomPanBehavior.EnableDoubleTapZooming = true;
            listener.OnDoubleTap(new TapEventArgs(new Point(66, 200)));
            host.Advance(300);
            // Once enabled, a tap raises the level by one about the tap point, matching the pinch
            // result.
            AssertNear(new Point(-66, 334.02), Corner(layer));
            Assert.Equal(2, layer.ZoomPanBehavior.ZoomLevel);
        }

        [Fact]
        public void ADragMovesShapesAndMarkersAndRaisesPanningAndCenterChanged()
        {
            var marker = new MapMarker { Latitude = 0, Longitude = 15 };
            var (layer, maps, _) = Show(new MapZoomPanBehavior(), marker);
            var listener = maps.PlotArea.MapPanZoomListener;
            var panning = new List<string>();
            CenterChangedEventArgs center = null;
            // Each entry records Started, Completed and Position in that order.
            layer.Panning += (sender, e) => panning.Add($"{e.Started} {e.Completed} {e.Position}");
            layer.CenterChanged += (sender, e) => center = e;

            listener.OnPan(new PanEventArgs(GestureStatus.Started, new Point(100, 100), Point.Zero));
            listener.OnPan(new PanEventArgs(GestureStatus.Running, new Point(110, 120), new Point(10, 20)));
            listener.OnPan(new PanEventArgs(GestureStatus.Completed, new Point(110, 120), Point.Zero));

            // The drag's translation (10, 20) shifts the corner and the marker at longitude 15,
            // which started at x 200.
            AssertNear(new Point(10, 287.01), Corner(layer));
            AssertNear(new Point(210, 287.01), marker.Position);
            Assert.Equal(new[] { "True False {X=100 Y=100}", "False False {X=110 Y=120}", "False True {X=110 Y=120}" }, panning);
            // 30 degrees of longitude span 400 pixels, so 10 pixels are 0.75 degrees.
            Assert.Equal(14.25, center.Center.Longitude, 0.01);
            // After the drag the view spans longitudes -0.75 to 29.25, still 30 degrees wide.
            Assert.Equal(-0.75, center.TopLeft.Longitude, 0.01);
            Assert.Equal(29.25, center.BottomRight.Longitude, 0.01);
            Assert.True(center.TopLeft.Latitude > center.Center.Latitude);
        }

        [Fact]
        public void PlainPointsFillThePlotAreaAndZoomAboutThePivot()
        {
            var layer = new MapShapeLayer
            {
                GeometryType = MapGeometryType.Points,
                ShapesSource = TestMaps.Source("""
                    {"type":"FeatureCollection","features":[{"type":"Feature","properties":{},
                     "geometry":{"type":"Polygon","coordinates":[[[0,0],[1000,0],[1000,500],[0,500],[0,0]]]}}]}
                    """),
                ZoomPanBehavior = new MapZoomPanBehavior(),
                EnableZoomingAnimation = false,
            };
            var (maps, _) = TestMaps.Show(layer);
            // Points geometry scales the raw coordinates linearly: the 1000 by 500 polygon shrinks
            // by 0.4 to the 400 pixel width, keeps its 2:1 shape and sits 100 pixels from the top.
            Assert.Equal(new RectF(0, 100, 400, 200), layer.ShapeHelper.Segments[0].Path.Bounds, new MarkerTests.RectComparer());

            var listener = maps.PlotArea.MapPanZoomListener;
            listener.OnPinch(new PinchEventArgs(GestureStatus.Started, new Point(100, 100), 0, 1));
            listener.OnPinch(new PinchEventArgs(GestureStatus.Running, new Point(100, 100), 0, 2));
            // A factor of 2 about (100, 100) maps x 0 to -100, keeps y 100 at 100 and doubles the
            // size to 800 by 400.
            Assert.Equal(new RectF(-100, 100, 800, 400), layer.ShapeHelper.Segments[0].Path.Bounds, new MarkerTests.RectComparer());
        }

        [Fact]
        public void AZoomReportsTheCentreItKept()
        {
            var (layer, _, _) = Show(new MapZoomPanBehavior());
            CenterChangedEventArgs center = null;
            layer.CenterChanged += (sender, e) => center = e;
            layer.EnableZoomingAnimation = false;
            // A zoom without a pivot keeps longitude 15 centred; at level 2 the view spans 15
            // degrees, so its left edge is at 7.5.
            layer.ZoomPanBehavior.ZoomLevel = 2;

            Assert.Equal(15, center.Center.Longitude, 0.01);
            Assert.Equal(7.5, center.TopLeft.Longitude, 0.01);
        }
    }
}
