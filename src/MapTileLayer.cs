namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Placeholder until the tile layer is built.
    /// </summary>
    public class MapTileLayer : MapLayer
    {
        internal int Scale { get; set; }

        internal void UpdateLayout(double zoomFactor)
        {
        }

        internal void Zoom(double zoomFactor, Point pivot)
        {
        }

        internal void Pan(Point translation)
        {
        }

        internal override void UpdateSublayers(MapLayer layer)
        {
        }

        internal override void InvalidateMapSublayer()
        {
        }

        internal override void GenerateSublayer(MapSublayer sublayer)
        {
        }

        internal override PointF ScreenPointFromLatLng(double latitude, double longitude)
        {
            return PointF.Zero;
        }

        internal override void UpdateMarkerPosition(MapMarker marker)
        {
        }

        internal override PointF GetScalePosition(PointF point)
        {
            return point;
        }
    }
}
