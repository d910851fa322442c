/*
 * Checks that a tile layer in a 512 by 512 map requests and places the Web Mercator tiles that
 * cover its view, and that markers, pans, pinches and bounds follow the same projection. Each test
 * shows a layer through Show, then reads the placed tile images through Tiles and compares their
 * paths and rectangles with positions from WorldPixel. A view pixel is the world pixel minus the
 * centre's world pixel plus 256, half the view.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps.Tests
{
    public class TileLayerTests
    {
        /// <summary>
        /// Show gives every layer this template, so each tile URI path reads /z/x/y.png and Tiles
        /// can key images by it.
        /// </summary>
        private const string Template = "http://127.0.0.1:8080/{z}/{x}/{y}.png";

        private static readonly MapLatLng London = new(51.5074, -0.1278);

        private static readonly MapLatLng Paris = new(48.8566, 2.3522);

        // Web Mercator: the pixel of a coordinate in a world of 256 * 2^zoom pixels.
        private static Point WorldPixel(MapLatLng point, int zoom)
        {
            double size = 256 * Math.Pow(2, zoom);
            double sin = Math.Sin(point.Latitude * Math.PI / 180);
            // At latitude 0 the logarithm is 0, so at level 1 the point (0, 0) lands at (256,
            // 256), the middle of a 512 pixel world; northern latitudes give smaller Y.
            return new Point((point.Longitude + 180) / 360 * size, (0.5 - (Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI))) * size);
        }

        /// <summary>
        /// ToDictionary throws on a repeated key, so a tile image added twice also fails the test.
        /// </summary>
        private static Dictionary<string, Rect> Tiles(SfMaps maps) => maps.PlotArea.MapTileLayerLayout.Children.OfType<Image>()
            .ToDictionary(image => ((UriImageSource)image.Source).Uri.AbsolutePath, image => AbsoluteLayout.GetLayoutBounds(image));

        private static (MapTileLayer Layer, SfMaps Maps) Show(MapTileLayer layer)
        {
            layer.UrlTemplate = Template;
            var (maps, _) = TestMaps.Show(layer, 512, 512);
            return (layer, maps);
        }

        [Fact]
        public void LevelOneAtTheOriginShowsTheFourTilesOfTheWorld()
        {
            // With no level or centre set, the 512 pixel level-one world fills the view exactly,
            // and each 256 pixel tile takes one quadrant: column x sets X, row y sets Y.
            var (_, maps) = Show(new MapTileLayer());

            var tiles = Tiles(maps);
            Assert.Equal(4, tiles.Count);
            Assert.Equal(new Rect(256, 0, 256, 256), tiles["/1/1/0.png"]);
            Assert.Equal(new Rect(0, 256, 256, 256), tiles["/1/0/1.png"]);
        }

        [Fact]
        public void LevelThreeAroundACityAsksForItsTilesAndPlacesMarkersByWebMercator()
        {
            var marker = new MapMarker { Latitude = Paris.Latitude, Longitude = Paris.Longitude };
            var layer = new MapTileLayer { Center = London, ZoomPanBehavior = new MapZoomPanBehavior { ZoomLevel = 3 } };
            ((System.Collections.ObjectModel.ObservableCollection<MapMarker>)layer.Markers).Add(marker);
            var (_, maps) = Show(layer);

            Point center = WorldPixel(London, 3);
            var expected = new HashSet<string>();
            // The view covers world pixels from centre minus 256 to centre plus 255 on each axis.
            // London at level 3 is about (1023, 681), giving columns 2 to 4 and rows 1 to 3, nine
            // tiles.
            for (int x = (int)((center.X - 256) / 256); x <= (int)((center.X + 255) / 256); x++)
            {
                for (int y = (int)((center.Y - 256) / 256); y <= (int)((center.Y + 255) / 256); y++)
                {
                    expected.Add($"/3/{x}/{y}.png");
                }
            }

            var tiles = Tiles(maps);
            Assert.Equal(expected, tiles.Keys.ToHashSet());
            // Column 3 starts at world X 768, so its screen X is 768 minus about 1023 plus 256,
            // under one pixel.
            Assert.Equal(256 - center.X + (3 * 256), tiles["/3/3/2.png"].X, 0.01);
            Point paris = WorldPixel(Paris, 3);
            Assert.Equal(256 + paris.X - center.X, marker.Position.X, 0.05);
            Assert.Equal(256 + paris.Y - center.Y, marker.Position.Y, 0.05);
        }

        [Fact]
        public void APanShiftsTheTilesAndAsksForTheNewlyVisibleOnes()
        {
            var (_, maps) = Show(new MapTileLayer { ZoomPanBehavior = new MapZoomPanBehavior { ZoomLevel = 2 } });
            // At level 2 the view's centre is world pixel 512 on each axis, so only columns 1 and
            // 2 are visible and column 3 is not yet requested.
            Assert.DoesNotContain("/2/3/1.png", Tiles(maps).Keys);

            // A translation of -300 moves column 2 from screen X 256 to -44, brings column 3 in at
            // 212 and pushes column 1 wholly off the left edge, so it is dropped.
            maps.PlotArea.MapPanZoomListener.OnPan(new Syncfusion.Maui.Core.Internals.PanEventArgs(GestureStatus.Running, Point.Zero, new Point(-300, 0)));
            var tiles = Tiles(maps);
            Assert.Equal(new Rect(-44, 0, 256, 256), tiles["/2/2/1.png"]);
            Assert.Contains("/2/3/1.png", tiles.Keys);
            Assert.DoesNotContain("/2/1/1.png", tiles.Keys);
        }

        [Fact]
        public void APinchZoomsTheTilesAboutItsPointAndAFractionScalesTheirLayout()
        {
            var marker = new MapMarker { Latitude = 0, Longitude = 90 };
            var layer = new MapTileLayer { ZoomPanBehavior = new MapZoomPanBehavior() };
            ((System.Collections.ObjectModel.ObservableCollection<MapMarker>)layer.Markers).Add(marker);
            var (_, maps) = Show(layer);
            var listener = maps.PlotArea.MapPanZoomListener;

            // From level 1 a factor of 1.5 is no whole level: the layer's Scale stays 1 and the
            // tile layout is scaled instead, with markers following it.
            listener.OnPinch(new Syncfusion.Maui.Core.Internals.PinchEventArgs(GestureStatus.Started, new Point(256, 256), 0, 1));
            listener.OnPinch(new Syncfusion.Maui.Core.Internals.PinchEventArgs(GestureStatus.Running, new Point(256, 256), 0, 1.5));
            Assert.Equal(1, layer.Scale);
            Assert.Equal(1.5, maps.PlotArea.MapTileLayerLayout.Scale);
            // Longitude 90 is 128 pixels east of the centre at level 1, scaled by 1.5.
            Assert.Equal(256 + (128 * 1.5), marker.Position.X, 0.05);

            // The same factor again takes the layer to level 2, where it requests level-2 tiles.
            listener.OnPinch(new Syncfusion.Maui.Core.Internals.PinchEventArgs(GestureStatus.Running, new Point(256, 256), 0, 1.5));
            Assert.Equal(2, layer.Scale);
            Assert.Contains("/2/1/1.png", Tiles(maps).Keys);
        }

        [Fact]
        public void ValidBoundsPickTheCentreAndLevelAndNaNBoundsAreIgnored()
        {
            var bounds = new MapLatLngBounds { Northeast = new MapLatLng(10, 10), Southwest = new MapLatLng(-10, -10) };
            var (layer, _) = Show(new MapTileLayer { LatLngBounds = bounds, ZoomPanBehavior = new MapZoomPanBehavior() });
            // 20 degrees are 512 * 2^(z - 1) / 18 pixels: 512 pixels fit up to level 5.
            Assert.Equal(5, layer.Scale);
            // ScreenPointFromLatLng takes longitude first; the bounds' middle, (0, 0), becomes the
            // view centre.
            Assert.Equal(256, layer.ShapeHelper.ScreenPointFromLatLng(0, 0).X, 0.01);

            var nan = new MapLatLngBounds { Northeast = new MapLatLng(double.NaN, 10), Southwest = new MapLatLng(-10, -10) };
            // With a NaN corner the bounds are skipped, so the level stays 1 and London, the given
            // Center, sits on the middle row.
            var (ignored, _) = Show(new MapTileLayer { LatLngBounds = nan, Center = London, ZoomPanBehavior = new MapZoomPanBehavior() });
            Assert.Equal(1, ignored.Scale);
            Assert.Equal(256, ignored.ShapeHelper.ScreenPointFromLatLng(London.Longitude, London.Latitude).Y, 0.05);
        }
    }
}
