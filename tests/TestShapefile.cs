/*
 * Builds the bytes of a shapefile and its dBase table in memory, so tests can read a shapefile
 * without files on disk. Shp writes the 100-byte main header, then each record prefixed by its
 * number and length, with record contents built by Poly. Dbf writes one character field and one
 * row per name. Twin is shape type 5 and Road type 3, which ShapeSourceTests expects as a polygon
 * and a polyline.
 */
using System.Buffers.Binary;
using System.Text;

namespace Syncfusion.Maui.Maps.Tests
{
    /// <summary>
    /// Writes a small shapefile pair: a polygon of two rings, named "Twin", and a polyline, "Road".
    /// </summary>
    internal static class TestShapefile
    {
        internal static byte[] Shp()
        {
            var records = new List<byte[]>
            {
                Poly(5, new[] { 0, 5 }, new (double, double)[] { (0, 0), (4, 0), (4, 4), (0, 4), (0, 0), (6, 0), (10, 0), (10, 10), (6, 10), (6, 0) }),
                Poly(3, new[] { 0 }, new (double, double)[] { (0, -5), (10, -5) }),
            };
            var file = new MemoryStream();
            var header = new byte[100];
            // The integers at offsets 0 and 24 are big-endian and the rest of the header is
            // little-endian, as the shapefile layout requires.
            BinaryPrimitives.WriteInt32BigEndian(header, 9994);
            // The file length counts 16-bit words. Twin's content is 44 + 8 + 160 = 212 bytes and
            // Road's is 44 + 4 + 32 = 80. With 8-byte record headers, the length is (100 + 220 +
            // 88) / 2 = 204.
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(24), (100 + records.Sum(record => record.Length + 8)) / 2);
            BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(28), 1000);
            BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(32), 5);
            // The header box, written from offset 36 as min X, min Y, max X, max Y, covers both
            // shapes.
            double[] box = { 0, -5, 10, 10 };
            for (int i = 0; i < 4; i++)
            {
                BinaryPrimitives.WriteDoubleLittleEndian(header.AsSpan(36 + (i * 8)), box[i]);
            }

            file.Write(header);
            for (int i = 0; i < records.Count; i++)
            {
                var recordHeader = new byte[8];
                // Record numbers start at 1, and the content length is again in 16-bit words,
                // which is 106 for Twin.
                BinaryPrimitives.WriteInt32BigEndian(recordHeader, i + 1);
                BinaryPrimitives.WriteInt32BigEndian(recordHeader.AsSpan(4), records[i].Length / 2);
                file.Write(recordHeader);
                file.Write(records[i]);
            }

            return file.ToArray();
        }

        internal static byte[] Dbf()
        {
            string[] names = { "Twin", "Road" };
            var file = new MemoryStream();
            var header = new byte[32];
            header[0] = 3;
            BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(4), names.Length);
            // The header length is the 32-byte header, one 32-byte field descriptor and the 0x0D
            // terminator. Each record is one deletion-flag byte plus the 10-character field.
            BinaryPrimitives.WriteInt16LittleEndian(header.AsSpan(8), 32 + 32 + 1);
            BinaryPrimitives.WriteInt16LittleEndian(header.AsSpan(10), 1 + 10);
            file.Write(header);
            var field = new byte[32];
            Encoding.ASCII.GetBytes("NAME").CopyTo(field, 0);
            // The field is of type C, text, and 10 characters long.
            field[11] = (byte)'C';
            field[16] = 10;
            file.Write(field);
            file.WriteByte(0x0D);
            foreach (var name in names)
            {
                // Each row is a blank deletion flag followed by the name padded to 10 characters.
                file.Write(Encoding.ASCII.GetBytes(" " + name.PadRight(10)));
            }

            // 0x1A ends the table.
            file.WriteByte(0x1A);
            return file.ToArray();
        }

        private static byte[] Poly(int type, int[] parts, (double X, double Y)[] points)
        {
            // The content holds the type, a 32-byte box left as zeros, the part and point counts
            // at offsets 36 and 40, the part starts from offset 44, and then X, Y pairs of
            // doubles.
            var content = new byte[44 + (parts.Length * 4) + (points.Length * 16)];
            BinaryPrimitives.WriteInt32LittleEndian(content, type);
            BinaryPrimitives.WriteInt32LittleEndian(content.AsSpan(36), parts.Length);
            BinaryPrimitives.WriteInt32LittleEndian(content.AsSpan(40), points.Length);
            for (int i = 0; i < parts.Length; i++)
            {
                BinaryPrimitives.WriteInt32LittleEndian(content.AsSpan(44 + (i * 4)), parts[i]);
            }

            for (int i = 0; i < points.Length; i++)
            {
                BinaryPrimitives.WriteDoubleLittleEndian(content.AsSpan(44 + (parts.Length * 4) + (i * 16)), points[i].X);
                BinaryPrimitives.WriteDoubleLittleEndian(content.AsSpan(52 + (parts.Length * 4) + (i * 16)), points[i].Y);
            }

            return content;
        }
    }
}
