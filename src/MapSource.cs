using System.Reflection;
using System.Runtime.CompilerServices;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Where a shape layer reads its shapes from.
    /// </summary>
    public abstract class MapSource
    {
        /// <summary>
        /// Creates a source that downloads a GeoJSON (.json) file or a shapefile (.shp, with the
        /// .dbf beside it).
        /// </summary>
        public static MapSource FromUri(Uri uri)
        {
            return new UriMapSource { Uri = uri };
        }

        /// <summary>
        /// Creates a source that reads a GeoJSON or shapefile from the app package.
        /// </summary>
        public static MapSource FromFile(string file)
        {
            return new FileMapSource { File = file };
        }

        /// <summary>
        /// Creates a source that reads GeoJSON from a stream.
        /// </summary>
        public static MapSource FromStream(Stream stream)
        {
            return new JsonStreamMapSource { JsonStream = stream };
        }

        /// <summary>
        /// Creates a source from an embedded resource of the calling assembly: a GeoJSON (.json)
        /// file, or a shapefile (.shp) with the .dbf resource beside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MapSource FromResource(string name)
        {
            var assembly = Assembly.GetCallingAssembly();
            Stream Open(string resource) => assembly.GetManifestResourceNames().FirstOrDefault(item => item.EndsWith(resource, StringComparison.Ordinal)) is string found ? assembly.GetManifestResourceStream(found) : null;
            if (Path.GetExtension(name) == ".shp")
            {
                return new ShapeStreamMapSource { ShapeStream = Open(name), DbfStream = Open(Path.ChangeExtension(name, ".dbf")) };
            }

            return new JsonStreamMapSource { JsonStream = Open(name) };
        }
    }

    /// <summary>
    /// Shapes downloaded from a URI.
    /// </summary>
    public class UriMapSource : MapSource
    {
        /// <summary>
        /// Gets or sets the URI of the .json or .shp file.
        /// </summary>
        public Uri Uri { get; set; }
    }

    /// <summary>
    /// Shapes read from a file of the app package.
    /// </summary>
    public class FileMapSource : MapSource
    {
        /// <summary>
        /// Gets or sets the name of the .json or .shp file.
        /// </summary>
        public string File { get; set; }
    }

    /// <summary>
    /// Shapes read from a GeoJSON stream.
    /// </summary>
    public class JsonStreamMapSource : MapSource
    {
        /// <summary>
        /// Gets or sets the GeoJSON stream.
        /// </summary>
        public Stream JsonStream { get; set; }
    }

    /// <summary>
    /// Shapes read from a shapefile stream and its dBASE table stream.
    /// </summary>
    public class ShapeStreamMapSource : MapSource
    {
        /// <summary>
        /// Gets or sets the .shp stream.
        /// </summary>
        public Stream ShapeStream { get; set; }

        /// <summary>
        /// Gets or sets the .dbf stream.
        /// </summary>
        public Stream DbfStream { get; set; }
    }
}
