using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// A layer of web map tiles: 256-pixel images from <see cref="UrlTemplate"/>, in the Web
    /// Mercator projection.
    /// </summary>
    public class MapTileLayer : MapLayer
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="UrlTemplate"/> bindable property.
        /// </summary>
        public static readonly BindableProperty UrlTemplateProperty = BindableProperty.Create(nameof(UrlTemplate), typeof(string), typeof(MapTileLayer), null, propertyChanged: OnLayoutPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="Center"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CenterProperty = BindableProperty.Create(nameof(Center), typeof(MapLatLng), typeof(MapTileLayer), null, propertyChanged: OnLayoutPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="LatLngBounds"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LatLngBoundsProperty = BindableProperty.Create(nameof(LatLngBounds), typeof(MapLatLngBounds), typeof(MapTileLayer), null, propertyChanged: OnLayoutPropertyChanged);

        #endregion

        #region Fields

        private readonly Dictionary<string, Image> tiles = new();

        private Point? center;

        private double zoomLevel = 1;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MapTileLayer"/> class.
        /// </summary>
        public MapTileLayer()
        {
            this.ShapeHelper.LayoutType = LayoutType.Tile;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the address of a tile, with {z} for the zoom level and {x} and {y} for
        /// the tile's column and row.
        /// </summary>
        public string UrlTemplate
        {
            get { return (string)this.GetValue(UrlTemplateProperty); }
            set { this.SetValue(UrlTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the coordinate the map shows at its centre first.
        /// </summary>
        public MapLatLng Center
        {
            get { return (MapLatLng)this.GetValue(CenterProperty); }
            set { this.SetValue(CenterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the region the map shows first, at the largest zoom level at which it
        /// fits; it takes the place of <see cref="Center"/> and the zoom level.
        /// </summary>
        public MapLatLngBounds LatLngBounds
        {
            get { return (MapLatLngBounds)this.GetValue(LatLngBoundsProperty); }
            set { this.SetValue(LatLngBoundsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the integer zoom level of the tiles shown.
        /// </summary>
        internal int Scale { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the first view at a zoom level: the bounds' region when they are valid, else the
        /// centre.
        /// </summary>
        internal void UpdateLayout(double zoomFactor)
        {
            if (this.Maps == null || this.Maps.PlotAreaBounds.IsEmpty)
            {
                return;
            }

            this.ShapeHelper.Maps = this.Maps;
            this.zoomLevel = zoomFactor;
            var bounds = this.LatLngBounds;
            if (this.center == null && bounds?.Northeast != null && bounds.Southwest != null && !MapLatLngBounds.IsNaN(bounds.Northeast) && !MapLatLngBounds.IsNaN(bounds.Southwest))
            {
                Point northeast = this.GetPoint(bounds.Northeast.Longitude, bounds.Northeast.Latitude);
                Point southwest = this.GetPoint(bounds.Southwest.Longitude, bounds.Southwest.Latitude);
                this.center = new Point((bounds.Northeast.Longitude + bounds.Southwest.Longitude) / 2, (bounds.Northeast.Latitude + bounds.Southwest.Latitude) / 2);
                // At zoom level z the 512-pixel projection is scaled by 2^(z - 1).
                double fit = Math.Min(this.Maps.PlotAreaBounds.Width / Math.Abs(northeast.X - southwest.X), this.Maps.PlotAreaBounds.Height / Math.Abs(northeast.Y - southwest.Y));
                var listener = this.Maps.PlotArea.MapPanZoomListener;
                this.zoomLevel = Math.Clamp(Math.Floor(Math.Log2(fit)) + 1, listener.MinZoomFactor, listener.MaxZoomFactor);
            }

            this.center ??= this.Center == null ? Point.Zero : new Point(this.Center.Longitude, this.Center.Latitude);
            this.Apply();
        }

        /// <summary>
        /// Zooms to a level, keeping what is under the pivot where it is.
        /// </summary>
        internal void Zoom(double zoomFactor, Point pivot)
        {
            if (this.center != null)
            {
                Point latLng = this.ShapeHelper.GetLatitudeLongitudeFromPoint(pivot);
                this.zoomLevel = zoomFactor;
                this.Apply();
                PointF moved = this.ShapeHelper.ScreenPointFromLatLng(latLng.X, latLng.Y);
                this.Pan(new Point(pivot.X - moved.X, pivot.Y - moved.Y));
            }
        }

        /// <summary>
        /// Moves the tiles by a distance.
        /// </summary>
        internal void Pan(Point translation)
        {
            if (this.center != null)
            {
                var helper = this.ShapeHelper;
                helper.TransTransform = new Point(helper.TransTransform.X + translation.X, helper.TransTransform.Y + translation.Y);
                this.center = helper.CalculateCenter();
                this.Apply();
            }
        }

        internal override Point GetPoint(double latitude, double longitude)
        {
            // Like every projection here, the first value is the longitude (X).
            return this.ShapeHelper.GetMercatorPoint(latitude, longitude);
        }

        internal override PointF ScreenPointFromLatLng(double latitude, double longitude)
        {
            return this.ShapeHelper.ScreenPointFromLatLng(latitude, longitude);
        }

        internal override void UpdateMarkerPosition(MapMarker marker)
        {
            marker.Position = (PointF)this.GetPoint(marker.Longitude, marker.Latitude);
            this.UpdateMarkerPath(marker);
        }

        internal override PointF GetScalePosition(PointF point)
        {
            var helper = this.ShapeHelper;
            return new PointF((float)((point.X * helper.ScaleFactor) + helper.TransTransform.X), (float)((point.Y * helper.ScaleFactor) + helper.TransTransform.Y));
        }

        internal override void UpdateSublayers(MapLayer layer)
        {
            foreach (var sublayer in layer.Sublayers)
            {
                this.GenerateSublayer(sublayer);
            }
        }

        internal override void GenerateSublayer(MapSublayer sublayer)
        {
            sublayer.Maps = this.Maps;
            sublayer.UpdateSublayer();
            this.InvalidateMapSublayer();
        }

        internal override void InvalidateMapSublayer()
        {
            this.ShapeHelper.InvalidateMapSublayer();
        }

        internal override bool CanAddTooltipLayout()
        {
            return this.ShowMarkerTooltip || MapShapeLayer.HasSublayerTooltip(this);
        }

        internal override bool CanRemoveTooltipLayout()
        {
            return this.CanAddTooltipLayout();
        }

        /// <summary>
        /// Handles a pointer event: a release taps a marker and the layer; the shape sublayers'
        /// shapes take it as on a shape layer.
        /// </summary>
        internal override void OnTouchListener(PointerEventArgs e, ref bool isTouchHandled)
        {
            MapShapeLayer.OnShapesTouch(this, e);
            isTouchHandled = e.Action == PointerActions.Released;
        }

        private static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layer = (MapTileLayer)bindable;
            layer.center = null;
            layer.Maps?.PlotArea?.LayoutLayer();
        }

        /// <summary>
        /// Places the tiles of the integer zoom level around the centre, scales their layout by
        /// the level's fraction, and projects markers and sublayers the same way.
        /// </summary>
        private void Apply()
        {
            var helper = this.ShapeHelper;
            var plotArea = this.Maps.PlotArea;
            Rect bounds = this.Maps.PlotAreaBounds;
            this.Scale = (int)Math.Floor(this.zoomLevel);
            double fraction = this.zoomLevel - this.Scale;
            double tileScale = Math.Pow(2, this.Scale - 1);
            Point middle = bounds.Center;
            Point world = this.GetPoint(this.center.Value.X, this.center.Value.Y);
            Point origin = new Point(middle.X - (world.X * tileScale), middle.Y - (world.Y * tileScale));
            plotArea.MapTileLayerLayout.Scale = 1 + fraction;
            helper.ScaleFactor = tileScale * (1 + fraction);
            helper.TransTransform = new Point(middle.X - (world.X * helper.ScaleFactor), middle.Y - (world.Y * helper.ScaleFactor));
            this.UpdateTiles(plotArea.MapTileLayerLayout, origin, bounds, 1 + fraction);
            this.GenerateMarkers();
            this.UpdateSublayers(this);
            this.AddTooltipLayout();
            this.InvalidateMapElements();
        }

        private void UpdateTiles(AbsoluteLayout layout, Point origin, Rect bounds, double scale)
        {
            int count = 1 << this.Scale;
            // The layout is scaled about its centre, so less of it shows as the scale grows.
            double halfWidth = bounds.Width / 2 / scale;
            double halfHeight = bounds.Height / 2 / scale;
            int minX = Math.Max(0, (int)Math.Floor((bounds.Center.X - halfWidth - origin.X) / 256));
            int maxX = Math.Min(count - 1, (int)Math.Floor((bounds.Center.X + halfWidth - origin.X - 0.001) / 256));
            int minY = Math.Max(0, (int)Math.Floor((bounds.Center.Y - halfHeight - origin.Y) / 256));
            int maxY = Math.Min(count - 1, (int)Math.Floor((bounds.Center.Y + halfHeight - origin.Y - 0.001) / 256));
            var visible = new HashSet<string>();
            for (int x = minX; x <= maxX && !string.IsNullOrEmpty(this.UrlTemplate); x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    string url = this.UrlTemplate.Replace("{z}", this.Scale.ToString()).Replace("{x}", x.ToString()).Replace("{y}", y.ToString());
                    visible.Add(url);
                    if (!this.tiles.TryGetValue(url, out var image))
                    {
                        image = new Image { Source = new UriImageSource { Uri = new Uri(url) } };
                        this.tiles[url] = image;
                        layout.Add(image);
                    }

                    AbsoluteLayout.SetLayoutBounds(image, new Rect(origin.X + (x * 256), origin.Y + (y * 256), 256, 256));
                }
            }

            foreach (var url in this.tiles.Keys.Where(url => !visible.Contains(url)).ToList())
            {
                layout.Remove(this.tiles[url]);
                this.tiles.Remove(url);
            }
        }

        #endregion
    }
}
