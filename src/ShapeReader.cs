/*
 * Turns GeoJSON text or ESRI shapefile bytes into ShapeRecord objects in Records and sets the
 * shared Header bounding box. GeoJSON reading also adds one property row per feature to the
 * DBFReader, in the same order as Records, so a record and its row share an index. Shapefile
 * reading takes the box from the file header. GeoJSON reading computes the box from the points
 * once every feature has been read. The web overloads download first and hand the stream to one of
 * the readers.
 */
using System.Buffers.Binary;
using System.Text.Json;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Reads shapes from GeoJSON or from an ESRI shapefile.
    /// </summary>
    internal class ShapeReader
    {
        internal ShapeFileHeader Header { get; set; } = new ShapeFileHeader();

        internal List<ShapeRecord> Records { get; set; } = new List<ShapeRecord>();

        /// <summary>
        /// Reads a GeoJSON feature collection: one record per feature, its properties as one row
        /// of the data reader.
        /// </summary>
        internal void ReadJsonFile(Stream stream, DBFReader dataReader)
        {
            using var document = JsonDocument.Parse(stream);
            var root = document.RootElement;
            // A document without a "features" array is read as one feature. A bare geometry at the
            // root has no "geometry" property, so it gives one empty record.
            IEnumerable<JsonElement> features = root.TryGetProperty("features", out var list) ? list.EnumerateArray() : new[] { root };
            foreach (var feature in features)
            {
                var record = new ShapeRecord();
                if (feature.TryGetProperty("geometry", out var geometry) && geometry.ValueKind == JsonValueKind.Object)
                {
                    var coordinates = geometry.GetProperty("coordinates");
                    string type = geometry.GetProperty("type").GetString();
                    // For an unknown geometry type, the record keeps its default ShapeType and has
                    // no parts or points, but it is still added so that the rows stay aligned.
                    switch (type)
                    {
                        case "Point":
                            record.ShapeType = MapShapeType.Point;
                            AddPart(record, new[] { coordinates });
                            break;
                        case "MultiPoint":
                            record.ShapeType = MapShapeType.Multipoint;
                            foreach (var point in coordinates.EnumerateArray())
                            {
                                AddPart(record, new[] { point });
                            }

                            break;
                        case "LineString":
                            record.ShapeType = MapShapeType.PolyLine;
                            AddPart(record, coordinates.EnumerateArray());
                            break;
                        case "MultiLineString":
                        // Each ring of a Polygon becomes its own part, so holes are parts too.
                        case "Polygon":
                            record.ShapeType = type == "Polygon" ? MapShapeType.Polygon : MapShapeType.PolyLine;
                            foreach (var line in coordinates.EnumerateArray())
                            {
                                AddPart(record, line.EnumerateArray());
                            }

                            break;
                        case "MultiPolygon":
                            record.ShapeType = MapShapeType.Polygon;
                            // Rings from every polygon are flattened into one list of parts, so it
                            // is no longer kept which polygon a ring belonged to.
                            foreach (var ring in coordinates.EnumerateArray().SelectMany(polygon => polygon.EnumerateArray()))
                            {
                                AddPart(record, ring.EnumerateArray());
                            }

                            break;
                    }
                }

                var row = new Dictionary<string, string>();
                if (feature.TryGetProperty("properties", out var properties) && properties.ValueKind == JsonValueKind.Object)
                {
                    foreach (var property in properties.EnumerateObject())
                    {
                        // Null values become empty strings. Other values are stored as their JSON
                        // text, trimmed.
                        row[property.Name] = property.Value.ValueKind == JsonValueKind.Null ? string.Empty : property.Value.ToString().Trim();
                    }
                }

                this.Records.Add(record);
                // Adding the record and its row together keeps Records[i] matched with
                // DBFFields[i].
                dataReader.DBFFields.Add(row);
            }

            this.UpdateBoundingBox();
        }

        /// <summary>
        /// Reads an ESRI shapefile: big-endian file and record headers, little-endian contents.
        /// </summary>
        internal void ReadFromStream(Stream stream)
        {
            byte[] data = ReadAll(stream);
            ReadOnlySpan<byte> bytes = data;
            // The box is a reference held by Header, so these writes update Header directly.
            var box = this.Header.BoundingBox;
            // The four extent doubles sit at bytes 36 to 67 of the 100-byte file header, in
            // little-endian order.
            box.MinX = BinaryPrimitives.ReadDoubleLittleEndian(bytes.Slice(36));
            box.MinY = BinaryPrimitives.ReadDoubleLittleEndian(bytes.Slice(44));
            box.MaxX = BinaryPrimitives.ReadDoubleLittleEndian(bytes.Slice(52));
            box.MaxY = BinaryPrimitives.ReadDoubleLittleEndian(bytes.Slice(60));
            int offset = 100;
            while (offset + 8 <= bytes.Length)
            {
                // Each record header is a record number followed by a big-endian content length
                // counted in 16-bit words. For example, 10 words is 20 bytes, which is exactly a
                // point record: a 4-byte type plus two 8-byte doubles.
                int length = BinaryPrimitives.ReadInt32BigEndian(bytes.Slice(offset + 4)) * 2;
                // The slice is clamped to the bytes that remain, so a truncated last record is
                // read from the bytes that are present and does not throw here.
                var content = bytes.Slice(offset + 8, Math.Min(length, bytes.Length - offset - 8));
                this.Records.Add(ReadRecord(content));
                // The offset moves on by the declared length, even when the slice was clamped.
                // Once it moves past the end, the loop stops.
                offset += 8 + length;
            }
        }

        /// <summary>
        /// Downloads and reads a shapefile; a failed download leaves no shapes.
        /// </summary>
        internal void ReadFromWeb(Uri uri)
        {
            ReadFromWeb(uri, this.ReadFromStream);
        }

        /// <summary>
        /// Downloads a URI and reads it; a failed download reads nothing, as a GeoJSON URI that
        /// fails does.
        /// </summary>
        internal static void ReadFromWeb(Uri uri, Action<Stream> read)
        {
            try
            {
                // Result wraps a download failure in an AggregateException. Catching it leaves
                // Records unchanged. An exception thrown by read itself still propagates unless it
                // is an AggregateException.
                using var stream = StreamExt.GetURIStream(uri).Result;
                read(stream);
            }
            catch (AggregateException)
            {
                // Nothing is read.
            }
        }

        internal static byte[] ReadAll(Stream stream)
        {
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }

        private static ShapeRecord ReadRecord(ReadOnlySpan<byte> content)
        {
            var record = new ShapeRecord();
            // Content shorter than four bytes counts as type 0 and falls through to NullShape.
            int type = content.Length >= 4 ? BinaryPrimitives.ReadInt32LittleEndian(content) : 0;
            if (type == 1)
            {
                record.ShapeType = MapShapeType.Point;
                record.Parts.Add(0);
                record.Points.Add(ReadPoint(content, 4));
            }
            else if (type == 8)
            {
                record.ShapeType = MapShapeType.Multipoint;
                // The 32-byte box after the type is skipped. The point count is at byte 36 and the
                // points start at byte 40. Each point is made its own part.
                int count = BinaryPrimitives.ReadInt32LittleEndian(content.Slice(36));
                for (int i = 0; i < count; i++)
                {
                    record.Parts.Add(i);
                    record.Points.Add(ReadPoint(content, 40 + (i * 16)));
                }
            }
            else if (type == 3 || type == 5)
            {
                record.ShapeType = type == 3 ? MapShapeType.PolyLine : MapShapeType.Polygon;
                int parts = BinaryPrimitives.ReadInt32LittleEndian(content.Slice(36));
                int points = BinaryPrimitives.ReadInt32LittleEndian(content.Slice(40));
                for (int i = 0; i < parts; i++)
                {
                    // Part start indices begin at byte 44. Points follow straight after them: with
                    // 2 parts, the first point is at 44 + 8 = 52.
                    record.Parts.Add(BinaryPrimitives.ReadInt32LittleEndian(content.Slice(44 + (i * 4))));
                }

                for (int i = 0; i < points; i++)
                {
                    record.Points.Add(ReadPoint(content, 44 + (parts * 4) + (i * 16)));
                }
            }
            else
            {
                // Any other type code gives a NullShape with no parts or points.
                record.ShapeType = MapShapeType.NullShape;
            }

            return record;
        }

        private static Point ReadPoint(ReadOnlySpan<byte> content, int offset)
        {
            return new Point(BinaryPrimitives.ReadDoubleLittleEndian(content.Slice(offset)), BinaryPrimitives.ReadDoubleLittleEndian(content.Slice(offset + 8)));
        }

        private static void AddPart(ShapeRecord record, IEnumerable<JsonElement> positions)
        {
            // The part starts at the current point count. For example, after a 5-point ring the
            // next part starts at index 5.
            record.Parts.Add(record.Points.Count);
            foreach (var position in positions)
            {
                // Only the first two coordinates are read, as X then Y. A third value such as
                // altitude is ignored.
                record.Points.Add(new Point(position[0].GetDouble(), position[1].GetDouble()));
            }
        }

        private void UpdateBoundingBox()
        {
            var points = this.Records.SelectMany(record => record.Points).ToList();
            // When there are no points, the header box keeps whatever values it already had.
            if (points.Count > 0)
            {
                var box = this.Header.BoundingBox;
                box.MinX = points.Min(point => point.X);
                box.MaxX = points.Max(point => point.X);
                box.MinY = points.Min(point => point.Y);
                box.MaxY = points.Max(point => point.Y);
            }
        }
    }
}
