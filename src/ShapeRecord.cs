namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// The extent of a set of points, X being the longitude and Y the latitude.
    /// </summary>
    internal class BoundingBox
    {
        internal double MinX { get; set; }

        internal double MinY { get; set; }

        internal double MaxX { get; set; }

        internal double MaxY { get; set; }
    }

    /// <summary>
    /// What a shape source says of all its shapes.
    /// </summary>
    internal class ShapeFileHeader
    {
        internal BoundingBox BoundingBox { get; set; } = new BoundingBox();
    }

    /// <summary>
    /// One shape: its points (X longitude, Y latitude) and the index where each part starts.
    /// </summary>
    internal class ShapeRecord
    {
        internal List<Point> Points { get; set; } = new List<Point>();

        internal List<int> Parts { get; set; } = new List<int>();

        internal MapShapeType ShapeType { get; set; }
    }
}
