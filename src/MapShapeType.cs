/*
 * Names shape kinds with fixed, non-consecutive integer values.
 */
namespace Syncfusion.Maui.Maps
{
    internal enum MapShapeType
    {
        NullShape = 0,
        Point = 1,
        PolyLine = 3,
        Polygon = 5,
        Multipoint = 8
    }
}
