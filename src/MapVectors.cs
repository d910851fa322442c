using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// A line through points, drawn by a <see cref="MapPolylineLayer"/>.
    /// </summary>
    public class MapPolyline : MapVector
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="Points"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PointsProperty = BindableProperty.Create(nameof(Points), typeof(IList<MapLatLng>), typeof(MapPolyline), null, defaultValueCreator: bindable => new ObservableCollection<MapLatLng>());

        /// <summary>
        /// Identifies the <see cref="StrokeLineCap"/> bindable property.
        /// </summary>
        public static readonly BindableProperty StrokeLineCapProperty = BindableProperty.Create(nameof(StrokeLineCap), typeof(LineCap), typeof(MapPolyline), LineCap.Butt);

        /// <summary>
        /// Identifies the <see cref="StrokeDashArray"/> bindable property.
        /// </summary>
        public static readonly BindableProperty StrokeDashArrayProperty = BindableProperty.Create(nameof(StrokeDashArray), typeof(DoubleCollection), typeof(MapPolyline), null, defaultValueCreator: bindable => new DoubleCollection());

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the points of the line.
        /// </summary>
        public IList<MapLatLng> Points
        {
            get { return (IList<MapLatLng>)this.GetValue(PointsProperty); }
            set { this.SetValue(PointsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the cap of the line's ends.
        /// </summary>
        public LineCap StrokeLineCap
        {
            get { return (LineCap)this.GetValue(StrokeLineCapProperty); }
            set { this.SetValue(StrokeLineCapProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dash pattern of the line.
        /// </summary>
        public DoubleCollection StrokeDashArray
        {
            get { return (DoubleCollection)this.GetValue(StrokeDashArrayProperty); }
            set { this.SetValue(StrokeDashArrayProperty, value); }
        }

        internal PathF PolylinePath { get; set; }

        #endregion

        internal override PathF CreatePath(MapLayer layer)
        {
            return this.PolylinePath;
        }
    }

    /// <summary>
    /// A straight line between two coordinates.
    /// </summary>
    public class MapLine : MapVector
    {
        /// <summary>
        /// Identifies the <see cref="From"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FromProperty = BindableProperty.Create(nameof(From), typeof(MapLatLng), typeof(MapLine), null);

        /// <summary>
        /// Identifies the <see cref="To"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ToProperty = BindableProperty.Create(nameof(To), typeof(MapLatLng), typeof(MapLine), null);

        /// <summary>
        /// Gets or sets the start of the line.
        /// </summary>
        public MapLatLng From
        {
            get { return (MapLatLng)this.GetValue(FromProperty); }
            set { this.SetValue(FromProperty, value); }
        }

        /// <summary>
        /// Gets or sets the end of the line.
        /// </summary>
        public MapLatLng To
        {
            get { return (MapLatLng)this.GetValue(ToProperty); }
            set { this.SetValue(ToProperty, value); }
        }

        internal override PathF CreatePath(MapLayer layer)
        {
            var path = new PathF();
            if (this.From != null && this.To != null)
            {
                path.MoveTo(layer.ScreenPointFromLatLng(this.From.Longitude, this.From.Latitude));
                path.LineTo(layer.ScreenPointFromLatLng(this.To.Longitude, this.To.Latitude));
            }

            return path;
        }
    }

    /// <summary>
    /// A curve between two coordinates, bowed to the left of the way from start to end.
    /// </summary>
    public class MapArc : MapLine
    {
        internal override PathF CreatePath(MapLayer layer)
        {
            var path = new PathF();
            if (this.From != null && this.To != null)
            {
                var from = layer.ScreenPointFromLatLng(this.From.Longitude, this.From.Latitude);
                var to = layer.ScreenPointFromLatLng(this.To.Longitude, this.To.Latitude);
                // The control point stands off the middle by half the distance, so the curve's
                // top is a quarter of the distance from the straight line.
                var control = new PointF(((from.X + to.X) / 2) + ((to.Y - from.Y) / 2), ((from.Y + to.Y) / 2) - ((to.X - from.X) / 2));
                path.MoveTo(from);
                path.QuadTo(control, to);
            }

            return path;
        }
    }

    /// <summary>
    /// A circle of a radius around a coordinate; the radius is in the layer's distance unit.
    /// </summary>
    public class MapCircle : MapVector
    {
        /// <summary>
        /// Identifies the <see cref="Center"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CenterProperty = BindableProperty.Create(nameof(Center), typeof(MapLatLng), typeof(MapCircle), null);

        /// <summary>
        /// Identifies the <see cref="Radius"/> bindable property.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(double), typeof(MapCircle), 0d);

        /// <summary>
        /// Identifies the <see cref="Fill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(Brush), typeof(MapCircle), null, defaultValueCreator: bindable => new SolidColorBrush(Color.FromRgba(103, 80, 164, 64)));

        /// <summary>
        /// Gets or sets the centre.
        /// </summary>
        public MapLatLng Center
        {
            get { return (MapLatLng)this.GetValue(CenterProperty); }
            set { this.SetValue(CenterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the radius, in the layer's <see cref="MapCircleLayer.DistanceType"/>.
        /// </summary>
        public double Radius
        {
            get { return (double)this.GetValue(RadiusProperty); }
            set { this.SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)this.GetValue(FillProperty); }
            set { this.SetValue(FillProperty, value); }
        }

        internal override Brush FillBrush => this.Fill;

        internal override PathF CreatePath(MapLayer layer)
        {
            var path = new PathF();
            if (this.Center != null)
            {
                var distanceType = (this.Parent as MapCircleLayer)?.DistanceType ?? MapDistanceType.Kilometer;
                double meters = this.Radius * (distanceType == MapDistanceType.Kilometer ? 1000 : distanceType == MapDistanceType.Mile ? 1609.344 : 1);
                // A degree of longitude is 111,319.49 m at the equator and shrinks with the
                // latitude's cosine; east of the centre the projection keeps the local scale.
                double degrees = meters / (111319.49 * Math.Cos(this.Center.Latitude * Math.PI / 180));
                var center = layer.ScreenPointFromLatLng(this.Center.Longitude, this.Center.Latitude);
                var east = layer.ScreenPointFromLatLng(this.Center.Longitude + degrees, this.Center.Latitude);
                path.AppendCircle(center.X, center.Y, Math.Abs(east.X - center.X));
            }

            return path;
        }
    }

    /// <summary>
    /// A closed shape through points.
    /// </summary>
    public class MapPolygon : MapVector
    {
        /// <summary>
        /// Identifies the <see cref="Points"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PointsProperty = BindableProperty.Create(nameof(Points), typeof(IList<MapLatLng>), typeof(MapPolygon), null, propertyChanged: OnPointsPropertyChanged, defaultValueCreator: bindable => new ObservableCollection<MapLatLng>());

        /// <summary>
        /// Identifies the <see cref="Fill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(Brush), typeof(MapPolygon), null, defaultValueCreator: bindable => new SolidColorBrush(Color.FromRgba(103, 80, 164, 64)));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolygon"/> class.
        /// </summary>
        public MapPolygon()
        {
            OnPointsPropertyChanged(this, null, this.Points);
        }

        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        public IList<MapLatLng> Points
        {
            get { return (IList<MapLatLng>)this.GetValue(PointsProperty); }
            set { this.SetValue(PointsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)this.GetValue(FillProperty); }
            set { this.SetValue(FillProperty, value); }
        }

        internal override Brush FillBrush => this.Fill;

        internal override PathF CreatePath(MapLayer layer)
        {
            var path = new PathF();
            for (int i = 0; i < this.Points.Count; i++)
            {
                var point = layer.ScreenPointFromLatLng(this.Points[i].Longitude, this.Points[i].Latitude);
                if (i == 0)
                {
                    path.MoveTo(point);
                }
                else
                {
                    path.LineTo(point);
                }
            }

            if (this.Points.Count > 0)
            {
                path.Close();
            }

            return path;
        }

        private static void OnPointsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var polygon = (MapPolygon)bindable;
            if (oldValue is INotifyCollectionChanged oldPoints)
            {
                oldPoints.CollectionChanged -= polygon.OnPointsCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newPoints)
            {
                newPoints.CollectionChanged += polygon.OnPointsCollectionChanged;
            }
        }

        // A change in the points is told as a change of Points, so the layer redraws.
        private void OnPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => this.OnPropertyChanged(nameof(this.Points));
    }

    /// <summary>
    /// A sublayer of lines.
    /// </summary>
    public class MapLineLayer : MapVectorLayer<MapLine>
    {
        /// <summary>
        /// Gets the lines.
        /// </summary>
        public ObservableCollection<MapLine> Lines => this.Items;
    }

    /// <summary>
    /// A sublayer of arcs.
    /// </summary>
    public class MapArcLayer : MapVectorLayer<MapArc>
    {
        /// <summary>
        /// Gets the arcs.
        /// </summary>
        public ObservableCollection<MapArc> Arcs => this.Items;
    }

    /// <summary>
    /// A sublayer of circles.
    /// </summary>
    public class MapCircleLayer : MapVectorLayer<MapCircle>
    {
        /// <summary>
        /// Identifies the <see cref="DistanceType"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DistanceTypeProperty = BindableProperty.Create(nameof(DistanceType), typeof(MapDistanceType), typeof(MapCircleLayer), MapDistanceType.Kilometer, propertyChanged: (bindable, oldValue, newValue) => ((MapCircleLayer)bindable).Redraw());

        /// <summary>
        /// Gets the circles.
        /// </summary>
        public ObservableCollection<MapCircle> Circles => this.Items;

        /// <summary>
        /// Gets or sets the unit of the circles' radius.
        /// </summary>
        public MapDistanceType DistanceType
        {
            get { return (MapDistanceType)this.GetValue(DistanceTypeProperty); }
            set { this.SetValue(DistanceTypeProperty, value); }
        }
    }

    /// <summary>
    /// A sublayer of polygons.
    /// </summary>
    public class MapPolygonLayer : MapVectorLayer<MapPolygon>
    {
        /// <summary>
        /// Gets the polygons.
        /// </summary>
        public ObservableCollection<MapPolygon> Polygons => this.Items;
    }
}
