using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// A marker at a latitude and longitude, drawn as an icon or by the layer's marker template.
    /// </summary>
    public class MapMarker : Element, IThemeElement
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="Latitude"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LatitudeProperty = BindableProperty.Create(nameof(Latitude), typeof(double), typeof(MapMarker), 0d);

        /// <summary>
        /// Identifies the <see cref="Longitude"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LongitudeProperty = BindableProperty.Create(nameof(Longitude), typeof(double), typeof(MapMarker), 0d);

        /// <summary>
        /// Identifies the <see cref="IconType"/> bindable property.
        /// </summary>
        public static readonly BindableProperty IconTypeProperty = BindableProperty.Create(nameof(IconType), typeof(MapIconType), typeof(MapMarker), MapIconType.Circle);

        /// <summary>
        /// Identifies the <see cref="IconWidth"/> bindable property.
        /// </summary>
        public static readonly BindableProperty IconWidthProperty = BindableProperty.Create(nameof(IconWidth), typeof(double), typeof(MapMarker), 8d);

        /// <summary>
        /// Identifies the <see cref="IconHeight"/> bindable property.
        /// </summary>
        public static readonly BindableProperty IconHeightProperty = BindableProperty.Create(nameof(IconHeight), typeof(double), typeof(MapMarker), 8d);

        /// <summary>
        /// Identifies the <see cref="IconFill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty IconFillProperty = BindableProperty.Create(nameof(IconFill), typeof(Brush), typeof(MapMarker), null, defaultValueCreator: bindable => new SolidColorBrush(Color.FromRgb(103, 80, 164)));

        /// <summary>
        /// Identifies the <see cref="IconStroke"/> bindable property.
        /// </summary>
        public static readonly BindableProperty IconStrokeProperty = BindableProperty.Create(nameof(IconStroke), typeof(Brush), typeof(MapMarker), null, defaultValueCreator: bindable => new SolidColorBrush(Colors.Transparent));

        /// <summary>
        /// Identifies the <see cref="IconStrokeThickness"/> bindable property.
        /// </summary>
        public static readonly BindableProperty IconStrokeThicknessProperty = BindableProperty.Create(nameof(IconStrokeThickness), typeof(double), typeof(MapMarker), 1d);

        /// <summary>
        /// Identifies the <see cref="Offset"/> bindable property.
        /// </summary>
        public static readonly BindableProperty OffsetProperty = BindableProperty.Create(nameof(Offset), typeof(Point), typeof(MapMarker), Point.Zero);

        /// <summary>
        /// Identifies the <see cref="HorizontalAlignment"/> bindable property.
        /// </summary>
        public static readonly BindableProperty HorizontalAlignmentProperty = BindableProperty.Create(nameof(HorizontalAlignment), typeof(MapAlignment), typeof(MapMarker), MapAlignment.Center);

        /// <summary>
        /// Identifies the <see cref="VerticalAlignment"/> bindable property.
        /// </summary>
        public static readonly BindableProperty VerticalAlignmentProperty = BindableProperty.Create(nameof(VerticalAlignment), typeof(MapAlignment), typeof(MapMarker), MapAlignment.Center);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MapMarker"/> class.
        /// </summary>
        public MapMarker()
        {
            ThemeElement.InitializeThemeResources(this, "SfMapsTheme");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the latitude of the marker.
        /// </summary>
        public double Latitude
        {
            get { return (double)this.GetValue(LatitudeProperty); }
            set { this.SetValue(LatitudeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the longitude of the marker.
        /// </summary>
        public double Longitude
        {
            get { return (double)this.GetValue(LongitudeProperty); }
            set { this.SetValue(LongitudeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the shape of the icon.
        /// </summary>
        public MapIconType IconType
        {
            get { return (MapIconType)this.GetValue(IconTypeProperty); }
            set { this.SetValue(IconTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the icon.
        /// </summary>
        public double IconWidth
        {
            get { return (double)this.GetValue(IconWidthProperty); }
            set { this.SetValue(IconWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of the icon.
        /// </summary>
        public double IconHeight
        {
            get { return (double)this.GetValue(IconHeightProperty); }
            set { this.SetValue(IconHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill of the icon.
        /// </summary>
        public Brush IconFill
        {
            get { return (Brush)this.GetValue(IconFillProperty); }
            set { this.SetValue(IconFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke of the icon.
        /// </summary>
        public Brush IconStroke
        {
            get { return (Brush)this.GetValue(IconStrokeProperty); }
            set { this.SetValue(IconStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness of the icon.
        /// </summary>
        public double IconStrokeThickness
        {
            get { return (double)this.GetValue(IconStrokeThicknessProperty); }
            set { this.SetValue(IconStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets how far the marker is moved from its coordinate.
        /// </summary>
        public Point Offset
        {
            get { return (Point)this.GetValue(OffsetProperty); }
            set { this.SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the marker at its coordinate.
        /// </summary>
        public MapAlignment HorizontalAlignment
        {
            get { return (MapAlignment)this.GetValue(HorizontalAlignmentProperty); }
            set { this.SetValue(HorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the marker at its coordinate.
        /// </summary>
        public MapAlignment VerticalAlignment
        {
            get { return (MapAlignment)this.GetValue(VerticalAlignmentProperty); }
            set { this.SetValue(VerticalAlignmentProperty, value); }
        }

        internal PointF Position { get; set; }

        internal RectF Bounds { get; set; }

        internal PathF Path { get; set; }

        internal bool IsInsideView { get; set; }

        internal View CustomView { get; set; }

        #endregion

        #region Interface Implementation

        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
        }

        #endregion
    }
}
