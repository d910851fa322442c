/*
 * Checks that GeoJSON, shapefile and dBase sources turn into the same shape records and attribute
 * rows. The sources are read directly, from an embedded resource, from streams, or over HTTP from
 * a local server. AssertTwinAndRoad holds the checks both formats share, so both readers are held
 * to one set of expected records. The download test starts TestServer, which serves fixed bytes by
 * path and answers any other path with 404.
 */
using System.Net;

namespace Syncfusion.Maui.Maps.Tests
{
    public class ShapeSourceTests
    {
        private static void AssertTwinAndRoad(ShapeReader reader, DBFReader data)
        {
            // Twin is one polygon of two rings. The part starts 0 and 5 split its ten points into
            // two rings of five, and point 8, the fourth point of the second ring, is (6, 10).
            var twin = reader.Records[0];
            Assert.Equal(MapShapeType.Polygon, twin.ShapeType);
            Assert.Equal(new List<int> { 0, 5 }, twin.Parts);
            Assert.Equal(10, twin.Points.Count);
            Assert.Equal(new Point(6, 10), twin.Points[8]);
            Assert.Equal(MapShapeType.PolyLine, reader.Records[1].ShapeType);
            // Road's second point sits at y -5.
            Assert.Equal(new Point(10, -5), reader.Records[1].Points[1]);
            Assert.Equal("Twin", data.DBFFields[0]["name"]);
            Assert.Equal("Road", data.DBFFields[1]["name"]);
        }

        [Fact]
        public void GeoJsonGivesOneRecordAndOneRowPerFeature()
        {
            var reader = new ShapeReader();
            var data = new DBFReader();
            reader.ReadJsonFile(typeof(ShapeSourceTests).Assembly.GetManifestResourceStream("Syncfusion.Maui.Maps.Tests.Data.islands.json"), data);

            AssertTwinAndRoad(reader, data);
            // The GeoJSON carries a third feature, which is read as a point record.
            Assert.Equal(MapShapeType.Point, reader.Records[2].ShapeType);
            // Row 1's kind reads as an empty string, and numeric properties come back as text such
            // as 12.5.
            Assert.Equal(string.Empty, data.DBFFields[1]["kind"]);
            Assert.Equal("12.5", data.DBFFields[2]["population"]);
            var box = reader.Header.BoundingBox;
            Assert.Equal((-2d, -5d, 10d, 12d), (box.MinX, box.MinY, box.MaxX, box.MaxY));
        }

        [Fact]
        public void ShapefileAndDbfGiveTheSameRecordsAndRows()
        {
            var reader = new ShapeReader();
            var data = new DBFReader();
            // The .shp bytes go to ShapeReader and the .dbf bytes to DBFReader, each read on its
            // own.
            reader.ReadFromStream(new MemoryStream(TestShapefile.Shp()));
            data.ReadFromStream(new MemoryStream(TestShapefile.Dbf()));

            Assert.Equal(2, reader.Records.Count);
            // The dBase field is named NAME, so each row's value is copied under name before the
            // shared checks.
            data.DBFFields.ForEach(row => row["name"] = row["NAME"]);
            AssertTwinAndRoad(reader, data);
            var box = reader.Header.BoundingBox;
            // This bounding box is the one TestShapefile writes into the file header.
            Assert.Equal((0d, -5d, 10d, 10d), (box.MinX, box.MinY, box.MaxX, box.MaxY));
        }

        [Fact]
        public void ResourceAndStreamSourcesFillTheLayer()
        {
            // A resource is named by its file name alone, and a stream source takes the .shp and
            // .dbf streams side by side.
            var jsonLayer = new MapShapeLayer { ShapesSource = MapSource.FromResource("islands.json") };
            var shapeLayer = new MapShapeLayer { ShapesSource = new ShapeStreamMapSource { ShapeStream = new MemoryStream(TestShapefile.Shp()), DbfStream = new MemoryStream(TestShapefile.Dbf()) } };
            TestMaps.Show(jsonLayer);
            TestMaps.Show(shapeLayer);

            Assert.Equal(3, jsonLayer.ShapeHelper.Segments.Count);
            Assert.Equal(2, shapeLayer.ShapeHelper.Segments.Count);
            // The layer's bounding box reaches MaxY 10, the top edge of Twin's second ring.
            Assert.Equal(10, shapeLayer.ShapeHelper.BoundingBox.MaxY);
        }

        [Fact]
        public void UriSourcesDownloadJsonAndShapefilesAndIgnoreMissingOnes()
        {
            // Only these three paths exist; any other request gets a 404.
            using var server = new TestServer(new Dictionary<string, byte[]>
            {
                ["/map.json"] = System.Text.Encoding.UTF8.GetBytes(TestMaps.TwoSquares),
                ["/map.shp"] = TestShapefile.Shp(),
                ["/map.dbf"] = TestShapefile.Dbf(),
            });
            var json = TestMaps.Layer();
            json.ShapesSource = MapSource.FromUri(new Uri(server.Address + "map.json"));
            // The shapefile layer is given only the .shp address, with map.dbf served at the same
            // base.
            var shapefile = new MapShapeLayer { ShapesSource = MapSource.FromUri(new Uri(server.Address + "map.shp")) };
            var missing = new MapShapeLayer { ShapesSource = MapSource.FromUri(new Uri(server.Address + "missing.json")) };
            TestMaps.Show(json);
            TestMaps.Show(shapefile);
            TestMaps.Show(missing);

            Assert.Equal(2, json.ShapeHelper.Segments.Count);
            Assert.Equal(2, shapefile.ShapeHelper.Segments.Count);
            // A 404 leaves the layer with no segments, and Show does not fail.
            Assert.Empty(missing.ShapeHelper.Segments);
        }

        /// <summary>
        /// Serves fixed files on 127.0.0.1, and 404 for the rest.
        /// </summary>
        private sealed class TestServer : IDisposable
        {
            private readonly HttpListener listener = new();

            internal TestServer(Dictionary<string, byte[]> files)
            {
                // Binding a TCP listener to port 0 lets the system pick a free port. The port is
                // read and released before HttpListener takes it.
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                this.Address = $"http://127.0.0.1:{port}/";
                this.listener.Prefixes.Add(this.Address);
                this.listener.Start();
                Task.Run(async () =>
                {
                    // Requests are answered one at a time on a background task until the listener
                    // is closed.
                    while (this.listener.IsListening)
                    {
                        var context = await this.listener.GetContextAsync();
                        // Files are matched on the URL path alone, so any query string is ignored.
                        if (files.TryGetValue(context.Request.Url.AbsolutePath, out var body))
                        {
                            await context.Response.OutputStream.WriteAsync(body);
                        }
                        else
                        {
                            context.Response.StatusCode = 404;
                        }

                        // Closing the response sends it, carrying either the body or the 404
                        // status.
                        context.Response.Close();
                    }
                });
            }

            internal string Address { get; }

            public void Dispose() => this.listener.Close();
        }
    }
}
