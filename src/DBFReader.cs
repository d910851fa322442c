using System.Buffers.Binary;
using System.Text;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Reads the rows of a dBASE table, or of GeoJSON feature properties.
    /// </summary>
    internal class DBFReader
    {
        /// <summary>
        /// Gets or sets one dictionary of trimmed field values per record, in record order.
        /// </summary>
        internal List<Dictionary<string, string>> DBFFields { get; set; } = new List<Dictionary<string, string>>();

        /// <summary>
        /// Reads a dBASE table.
        /// </summary>
        internal void ReadFromStream(Stream stream)
        {
            byte[] data = ShapeReader.ReadAll(stream);
            ReadOnlySpan<byte> bytes = data;
            int records = BinaryPrimitives.ReadInt32LittleEndian(bytes.Slice(4));
            int headerLength = BinaryPrimitives.ReadInt16LittleEndian(bytes.Slice(8));
            int recordLength = BinaryPrimitives.ReadInt16LittleEndian(bytes.Slice(10));
            var fields = new List<(string Name, int Length)>();
            for (int offset = 32; offset + 32 <= headerLength && bytes[offset] != 0x0D; offset += 32)
            {
                fields.Add((Encoding.Latin1.GetString(bytes.Slice(offset, 11)).TrimEnd('\0', ' '), bytes[offset + 16]));
            }

            for (int i = 0; i < records && headerLength + ((i + 1) * recordLength) <= bytes.Length; i++)
            {
                var row = new Dictionary<string, string>();
                int position = headerLength + (i * recordLength) + 1;
                foreach (var (name, length) in fields)
                {
                    row[name] = Encoding.Latin1.GetString(bytes.Slice(position, length)).Trim();
                    position += length;
                }

                this.DBFFields.Add(row);
            }
        }

        /// <summary>
        /// Downloads and reads a dBASE table; a failed download leaves no rows.
        /// </summary>
        internal void ReadFromWeb(Uri uri)
        {
            ShapeReader.ReadFromWeb(uri, this.ReadFromStream);
        }
    }
}
