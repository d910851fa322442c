using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Graphics.Internals;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// A layer of shapes read from a GeoJSON or shapefile source, coloured, labelled and bubbled
    /// from a data source.
    /// </summary>
    public class MapShapeLayer : MapLayer, IShapeLayer
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="ShapesSource"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapesSourceProperty = BindableProperty.Create(nameof(ShapesSource), typeof(MapSource), typeof(MapShapeLayer), null, propertyChanged: OnShapesSourcePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShapeFill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeFillProperty = BindableProperty.Create(nameof(ShapeFill), typeof(Brush), typeof(MapShapeLayer), null, propertyChanged: OnShapeAppearancePropertyChanged, defaultValueCreator: bindable => new SolidColorBrush(Color.FromRgb(227, 227, 227)));

        /// <summary>
        /// Identifies the <see cref="ShapeStroke"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeStrokeProperty = BindableProperty.Create(nameof(ShapeStroke), typeof(Brush), typeof(MapShapeLayer), null, propertyChanged: OnShapeAppearancePropertyChanged, defaultValueCreator: bindable => new SolidColorBrush(Color.FromRgb(209, 209, 209)));

        /// <summary>
        /// Identifies the <see cref="ShapeStrokeThickness"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeStrokeThicknessProperty = BindableProperty.Create(nameof(ShapeStrokeThickness), typeof(double), typeof(MapShapeLayer), 1d, propertyChanged: OnShapeAppearancePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShapeDataField"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeDataFieldProperty = BindableProperty.Create(nameof(ShapeDataField), typeof(string), typeof(MapShapeLayer), null, propertyChanged: OnPrimaryValuePathPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="PrimaryValuePath"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PrimaryValuePathProperty = BindableProperty.Create(nameof(PrimaryValuePath), typeof(string), typeof(MapShapeLayer), null, propertyChanged: OnPrimaryValuePathPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShapeColorValuePath"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeColorValuePathProperty = BindableProperty.Create(nameof(ShapeColorValuePath), typeof(string), typeof(MapShapeLayer), null, propertyChanged: OnShapeColorValuePathPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="DataSource"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(object), typeof(MapShapeLayer), null, propertyChanged: OnDataSourcePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShowDataLabels"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowDataLabelsProperty = BindableProperty.Create(nameof(ShowDataLabels), typeof(bool), typeof(MapShapeLayer), false, propertyChanged: OnShowDataLabelsPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShowBubbles"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowBubblesProperty = BindableProperty.Create(nameof(ShowBubbles), typeof(bool), typeof(MapShapeLayer), false, propertyChanged: OnShowBubblesPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="BubbleSettings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BubbleSettingsProperty = BindableProperty.Create(nameof(BubbleSettings), typeof(MapBubbleSettings), typeof(MapShapeLayer), null, defaultValueCreator: bindable => new MapBubbleSettings());

        /// <summary>
        /// Identifies the <see cref="ColorMappings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ColorMappingsProperty = BindableProperty.Create(nameof(ColorMappings), typeof(ObservableCollection<ColorMapping>), typeof(MapShapeLayer), null, propertyChanged: OnColorMappingsPropertyChanged, defaultValueCreator: bindable => new ObservableCollection<ColorMapping>());

        /// <summary>
        /// Identifies the <see cref="DataLabelSettings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DataLabelSettingsProperty = BindableProperty.Create(nameof(DataLabelSettings), typeof(MapDataLabelSettings), typeof(MapShapeLayer), null, defaultValueCreator: bindable => new MapDataLabelSettings());

        /// <summary>
        /// Identifies the <see cref="EnableSelection"/> bindable property.
        /// </summary>
        public static readonly BindableProperty EnableSelectionProperty = BindableProperty.Create(nameof(EnableSelection), typeof(bool), typeof(MapShapeLayer), false);

        /// <summary>
        /// Identifies the <see cref="SelectedShapeStroke"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedShapeStrokeProperty = BindableProperty.Create(nameof(SelectedShapeStroke), typeof(Brush), typeof(MapShapeLayer), null, propertyChanged: OnShapeAppearancePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="SelectedShapeFill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedShapeFillProperty = BindableProperty.Create(nameof(SelectedShapeFill), typeof(Brush), typeof(MapShapeLayer), null, propertyChanged: OnShapeAppearancePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="SelectedShapeStrokeThickness"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedShapeStrokeThicknessProperty = BindableProperty.Create(nameof(SelectedShapeStrokeThickness), typeof(double), typeof(MapShapeLayer), 1d, propertyChanged: OnShapeAppearancePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShapeHoverStroke"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeHoverStrokeProperty = BindableProperty.Create(nameof(ShapeHoverStroke), typeof(Brush), typeof(MapShapeLayer), null, propertyChanged: OnShapeAppearancePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShapeHoverStrokeThickness"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeHoverStrokeThicknessProperty = BindableProperty.Create(nameof(ShapeHoverStrokeThickness), typeof(double), typeof(MapShapeLayer), 1d, propertyChanged: OnShapeAppearancePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShapeHoverFill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeHoverFillProperty = BindableProperty.Create(nameof(ShapeHoverFill), typeof(Brush), typeof(MapShapeLayer), null, propertyChanged: OnShapeAppearancePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShowShapeTooltip"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowShapeTooltipProperty = BindableProperty.Create(nameof(ShowShapeTooltip), typeof(bool), typeof(MapShapeLayer), false, propertyChanged: OnShowShapeTooltipPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShowBubbleTooltip"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowBubbleTooltipProperty = BindableProperty.Create(nameof(ShowBubbleTooltip), typeof(bool), typeof(MapShapeLayer), false, propertyChanged: OnShowShapeTooltipPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShapeTooltipSettings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeTooltipSettingsProperty = BindableProperty.Create(nameof(ShapeTooltipSettings), typeof(MapTooltipSettings), typeof(MapShapeLayer), null, defaultValueCreator: bindable => new MapTooltipSettings());

        /// <summary>
        /// Identifies the <see cref="BubbleTooltipSettings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BubbleTooltipSettingsProperty = BindableProperty.Create(nameof(BubbleTooltipSettings), typeof(MapTooltipSettings), typeof(MapShapeLayer), null, defaultValueCreator: bindable => new MapTooltipSettings());

        /// <summary>
        /// Identifies the <see cref="ShapeTooltipTemplate"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeTooltipTemplateProperty = BindableProperty.Create(nameof(ShapeTooltipTemplate), typeof(DataTemplate), typeof(MapShapeLayer), null);

        /// <summary>
        /// Identifies the <see cref="BubbleTooltipTemplate"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BubbleTooltipTemplateProperty = BindableProperty.Create(nameof(BubbleTooltipTemplate), typeof(DataTemplate), typeof(MapShapeLayer), null);

        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(MapSelectionMode), typeof(MapShapeLayer), MapSelectionMode.Single);

        /// <summary>
        /// Identifies the <see cref="SelectedItems"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<object>), typeof(MapShapeLayer), null, propertyChanged: OnSelectedItemsPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="GeometryType"/> bindable property.
        /// </summary>
        public static readonly BindableProperty GeometryTypeProperty = BindableProperty.Create(nameof(GeometryType), typeof(MapGeometryType), typeof(MapShapeLayer), MapGeometryType.GeographicPoints);

        /// <summary>
        /// Identifies the <see cref="Legend"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LegendProperty = BindableProperty.Create(nameof(Legend), typeof(MapLegend), typeof(MapShapeLayer), null, propertyChanged: OnLegendPropertyChanged);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MapShapeLayer"/> class.
        /// </summary>
        public MapShapeLayer()
        {
            this.SelectedItems = new ObservableCollection<object>();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a shape is selected or deselected.
        /// </summary>
        public event EventHandler<ShapeSelectedEventArgs> ShapeSelected;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the source the shapes are read from.
        /// </summary>
        public MapSource ShapesSource
        {
            get { return (MapSource)this.GetValue(ShapesSourceProperty); }
            set { this.SetValue(ShapesSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill of the shapes.
        /// </summary>
        public Brush ShapeFill
        {
            get { return (Brush)this.GetValue(ShapeFillProperty); }
            set { this.SetValue(ShapeFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke of the shapes.
        /// </summary>
        public Brush ShapeStroke
        {
            get { return (Brush)this.GetValue(ShapeStrokeProperty); }
            set { this.SetValue(ShapeStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness of the shapes.
        /// </summary>
        public double ShapeStrokeThickness
        {
            get { return (double)this.GetValue(ShapeStrokeThicknessProperty); }
            set { this.SetValue(ShapeStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the field of the shapes' data that matches the data source's PrimaryValuePath.
        /// </summary>
        public string ShapeDataField
        {
            get { return (string)this.GetValue(ShapeDataFieldProperty); }
            set { this.SetValue(ShapeDataFieldProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property of the data items that matches the shapes' ShapeDataField.
        /// </summary>
        public string PrimaryValuePath
        {
            get { return (string)this.GetValue(PrimaryValuePathProperty); }
            set { this.SetValue(PrimaryValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property of the data items that gives a shape's colour or its colour mapping value.
        /// </summary>
        public string ShapeColorValuePath
        {
            get { return (string)this.GetValue(ShapeColorValuePathProperty); }
            set { this.SetValue(ShapeColorValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data items of the shapes.
        /// </summary>
        public object DataSource
        {
            get { return this.GetValue(DataSourceProperty); }
            set { this.SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the shapes show data labels.
        /// </summary>
        public bool ShowDataLabels
        {
            get { return (bool)this.GetValue(ShowDataLabelsProperty); }
            set { this.SetValue(ShowDataLabelsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the shapes show bubbles.
        /// </summary>
        public bool ShowBubbles
        {
            get { return (bool)this.GetValue(ShowBubblesProperty); }
            set { this.SetValue(ShowBubblesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the settings of the bubbles.
        /// </summary>
        public MapBubbleSettings BubbleSettings
        {
            get { return (MapBubbleSettings)this.GetValue(BubbleSettingsProperty); }
            set { this.SetValue(BubbleSettingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the colour mappings of the shapes.
        /// </summary>
        public ObservableCollection<ColorMapping> ColorMappings
        {
            get { return (ObservableCollection<ColorMapping>)this.GetValue(ColorMappingsProperty); }
            set { this.SetValue(ColorMappingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the settings of the data labels.
        /// </summary>
        public MapDataLabelSettings DataLabelSettings
        {
            get { return (MapDataLabelSettings)this.GetValue(DataLabelSettingsProperty); }
            set { this.SetValue(DataLabelSettingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a tap selects a shape.
        /// </summary>
        public bool EnableSelection
        {
            get { return (bool)this.GetValue(EnableSelectionProperty); }
            set { this.SetValue(EnableSelectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke of selected shapes; a darker stroke when null.
        /// </summary>
        public Brush SelectedShapeStroke
        {
            get { return (Brush)this.GetValue(SelectedShapeStrokeProperty); }
            set { this.SetValue(SelectedShapeStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill of selected shapes; a darker fill when null.
        /// </summary>
        public Brush SelectedShapeFill
        {
            get { return (Brush)this.GetValue(SelectedShapeFillProperty); }
            set { this.SetValue(SelectedShapeFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness of selected shapes.
        /// </summary>
        public double SelectedShapeStrokeThickness
        {
            get { return (double)this.GetValue(SelectedShapeStrokeThicknessProperty); }
            set { this.SetValue(SelectedShapeStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke of hovered shapes; a darker stroke when null.
        /// </summary>
        public Brush ShapeHoverStroke
        {
            get { return (Brush)this.GetValue(ShapeHoverStrokeProperty); }
            set { this.SetValue(ShapeHoverStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness of hovered shapes.
        /// </summary>
        public double ShapeHoverStrokeThickness
        {
            get { return (double)this.GetValue(ShapeHoverStrokeThicknessProperty); }
            set { this.SetValue(ShapeHoverStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill of hovered shapes; a darker fill when null.
        /// </summary>
        public Brush ShapeHoverFill
        {
            get { return (Brush)this.GetValue(ShapeHoverFillProperty); }
            set { this.SetValue(ShapeHoverFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a tap on a shape shows its tooltip.
        /// </summary>
        public bool ShowShapeTooltip
        {
            get { return (bool)this.GetValue(ShowShapeTooltipProperty); }
            set { this.SetValue(ShowShapeTooltipProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a tap on a bubble shows its tooltip.
        /// </summary>
        public bool ShowBubbleTooltip
        {
            get { return (bool)this.GetValue(ShowBubbleTooltipProperty); }
            set { this.SetValue(ShowBubbleTooltipProperty, value); }
        }

        /// <summary>
        /// Gets or sets the settings of the shapes' tooltip.
        /// </summary>
        public MapTooltipSettings ShapeTooltipSettings
        {
            get { return (MapTooltipSettings)this.GetValue(ShapeTooltipSettingsProperty); }
            set { this.SetValue(ShapeTooltipSettingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the settings of the bubbles' tooltip.
        /// </summary>
        public MapTooltipSettings BubbleTooltipSettings
        {
            get { return (MapTooltipSettings)this.GetValue(BubbleTooltipSettingsProperty); }
            set { this.SetValue(BubbleTooltipSettingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template of the shapes' tooltip.
        /// </summary>
        public DataTemplate ShapeTooltipTemplate
        {
            get { return (DataTemplate)this.GetValue(ShapeTooltipTemplateProperty); }
            set { this.SetValue(ShapeTooltipTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template of the bubbles' tooltip.
        /// </summary>
        public DataTemplate BubbleTooltipTemplate
        {
            get { return (DataTemplate)this.GetValue(BubbleTooltipTemplateProperty); }
            set { this.SetValue(BubbleTooltipTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether one or many shapes can be selected.
        /// </summary>
        public MapSelectionMode SelectionMode
        {
            get { return (MapSelectionMode)this.GetValue(SelectionModeProperty); }
            set { this.SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data items of the selected shapes.
        /// </summary>
        public ObservableCollection<object> SelectedItems
        {
            get { return (ObservableCollection<object>)this.GetValue(SelectedItemsProperty); }
            set { this.SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the shapes' coordinates are latitudes and longitudes (projected
        /// with Mercator) or plain points.
        /// </summary>
        public MapGeometryType GeometryType
        {
            get { return (MapGeometryType)this.GetValue(GeometryTypeProperty); }
            set { this.SetValue(GeometryTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the legend of the colour mappings.
        /// </summary>
        public MapLegend Legend
        {
            get { return (MapLegend)this.GetValue(LegendProperty); }
            set { this.SetValue(LegendProperty, value); }
        }

        IMaps IShapeLayer.Maps => this.Maps;

        EventHandler<ShapeSelectedEventArgs> IShapeLayer.ShapeSelected => this.ShapeSelected;

        #endregion

        #region Methods

        Brush IShapeLayer.GetSegmentFill(MapSegment mapSegment)
        {
            return GetSegmentFill(this, this.ShapeHelper, mapSegment);
        }

        void IShapeLayer.CustomizeSegmentAppearance(MapSegment segment)
        {
            this.ShapeHelper.CustomizeSegmentAppearance(segment, this);
        }

        /// <summary>
        /// Fits the shapes into the plot area at a zoom factor, centred, and builds them.
        /// </summary>
        internal void UpdateLayout(double zoomFactor)
        {
            if (this.Maps == null || this.Maps.PlotAreaBounds.IsEmpty)
            {
                return;
            }

            var helper = this.ShapeHelper;
            helper.GetScaleFactor(this.Maps, helper.BoundingBox);
            Point min = this.GetPoint(helper.BoundingBox.MinX, helper.BoundingBox.MinY);
            Point max = this.GetPoint(helper.BoundingBox.MaxX, helper.BoundingBox.MaxY);
            if (this.GeometryType == MapGeometryType.Points)
            {
                // GetScaleFactor fits the Mercator extent; plain points fit their own extent.
                helper.ScaleFactor = Math.Min(this.Maps.PlotAreaBounds.Width / Math.Abs(max.X - min.X), this.Maps.PlotAreaBounds.Height / Math.Abs(max.Y - min.Y));
            }

            helper.ActualScale = helper.ScaleFactor;
            helper.ScaleFactor = helper.ActualScale * zoomFactor;
            helper.TransTransform = new Point((this.Maps.PlotAreaBounds.Width - ((min.X + max.X) * helper.ScaleFactor)) / 2, (this.Maps.PlotAreaBounds.Height - ((min.Y + max.Y) * helper.ScaleFactor)) / 2);
            this.Refresh();
        }

        /// <summary>
        /// Zooms to a factor, keeping what is under the pivot where it is.
        /// </summary>
        internal void Zoom(double zoomFactor, Point pivot)
        {
            var helper = this.ShapeHelper;
            if (helper.Maps != null)
            {
                // The coordinate under the pivot, undoing the Mercator or the plain projection.
                Point latLng = this.GeometryType == MapGeometryType.Points
                    ? new Point(helper.BoundingBox.MinX + ((pivot.X - helper.TransTransform.X) / helper.ScaleFactor), helper.BoundingBox.MaxY - ((pivot.Y - helper.TransTransform.Y) / helper.ScaleFactor))
                    : helper.GetLatitudeLongitudeFromPoint(pivot);
                helper.ScaleFactor = helper.ActualScale * zoomFactor;
                helper.TransTransform = helper.CalculateTranslate(pivot.X, pivot.Y, latLng);
                this.Refresh();
            }
        }

        /// <summary>
        /// Moves the shapes by a distance.
        /// </summary>
        internal void Pan(Point translation)
        {
            if (this.ShapeHelper.Maps != null)
            {
                this.ShapeHelper.TransTransform = new Point(this.ShapeHelper.TransTransform.X + translation.X, this.ShapeHelper.TransTransform.Y + translation.Y);
                this.Refresh();
            }
        }

        internal override Point GetPoint(double latitude, double longitude)
        {
            // Like every projection here, the first value is the longitude (X).
            return this.GeometryType == MapGeometryType.Points ? this.ShapeHelper.GetCartesianPoint(latitude, longitude) : this.ShapeHelper.GetMercatorPoint(latitude, longitude);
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
            return this.ShowShapeTooltip || this.ShowBubbleTooltip || this.ShowMarkerTooltip || HasSublayerTooltip(this);
        }

        /// <summary>
        /// Whether a shape sublayer of the layer shows tooltips, which the layer's tooltip layout holds.
        /// </summary>
        internal static bool HasSublayerTooltip(MapLayer layer)
        {
            return layer.Sublayers.OfType<MapShapeSublayer>().Any(sublayer => sublayer.ShowShapeTooltip || sublayer.ShowBubbleTooltip);
        }

        internal override bool CanRemoveTooltipLayout()
        {
            return this.CanAddTooltipLayout();
        }

        /// <summary>
        /// Handles a pointer event on the layer's shapes and its shape sublayers' shapes.
        /// </summary>
        internal override void OnTouchListener(PointerEventArgs e, ref bool isTouchHandled)
        {
            OnShapesTouch(this, e);
            isTouchHandled = e.Action == PointerActions.Released;
        }

        /// <summary>
        /// Hands a pointer event to the shapes under it. Shape sublayers are drawn over the main
        /// shapes, the last on top, so the last sublayer with a shape or bubble under the point
        /// handles it, else the main shape layer; the other layers drop their tapped and hovered
        /// shapes. A release taps a marker first, and raises Tapped.
        /// </summary>
        internal static void OnShapesTouch(MapLayer layer, PointerEventArgs e)
        {
            var shapeLayers = layer.Sublayers.OfType<MapShapeSublayer>().Reverse<IShapeLayer>().ToList();
            var target = shapeLayers.FirstOrDefault(shapeLayer => IsUnderPoint(shapeLayer, e.TouchPoint)) ?? layer as IShapeLayer;
            if (layer is MapShapeLayer mainLayer)
            {
                shapeLayers.Add(mainLayer);
            }

            bool isMarkerTapped = e.Action == PointerActions.Released && layer.TapMarker(e);
            foreach (var shapeLayer in shapeLayers)
            {
                OnShapeTouch(shapeLayer, GetShapeHelper((BindableObject)shapeLayer), e, shapeLayer == target, isMarkerTapped);
            }

            if (e.Action == PointerActions.Released)
            {
                layer.RaiseOnTapped(e.TouchPoint);
            }
        }

        /// <summary>
        /// Handles a pointer event on one layer's shapes: a release that tapped no marker selects
        /// a shape and shows the shape's or bubble's tooltip; a mouse move hovers; leaving, or
        /// moving onto another layer's shape, resets the hover.
        /// </summary>
        private static void OnShapeTouch(IShapeLayer shapeLayer, ShapeHelper helper, PointerEventArgs e, bool isTarget, bool isMarkerTapped)
        {
            bool isMouseMove = e.Action == PointerActions.Moved && e.PointerDeviceType == PointerDeviceType.Mouse;
            if (e.Action == PointerActions.Released && !isTarget)
            {
                // The tooltip is shared, so a later tap here shows it anew.
                helper.CurrentClickedShapeSegment = null;
                helper.CurrentClickedBubble = null;
            }
            else if (e.Action == PointerActions.Released)
            {
                bool isCurrentSegment = false;
                bool isCurrentBubble = false;
                helper.CheckCurrentElement(ref isCurrentSegment, ref isCurrentBubble, e);
                if (!isMarkerTapped)
                {
                    if (shapeLayer.EnableSelection)
                    {
                        helper.SelectionEnable(ref isCurrentSegment, shapeLayer, e);
                    }
                    else
                    {
                        helper.SelectionDisable(ref isCurrentSegment, shapeLayer, e);
                    }

                    if (helper.CurrentClickedBubble != null && helper.CanShowTooltip(ActiveElement.Bubble, shapeLayer))
                    {
                        helper.ShowTooltip(ActiveElement.Bubble, e.TouchPoint, isCurrentBubble, shapeLayer, null, helper.CurrentClickedBubble);
                    }
                    else if (helper.CurrentClickedShapeSegment != null && helper.CanShowTooltip(ActiveElement.Shape, shapeLayer))
                    {
                        helper.ShowTooltip(ActiveElement.Shape, e.TouchPoint, isCurrentSegment, shapeLayer, helper.CurrentClickedShapeSegment);
                    }
                }
            }
            else if (isMouseMove && isTarget)
            {
                (bool isCurrentSegment, _, _) = helper.OnPointerMoved(e, shapeLayer);
                if (helper.CurrentHoveredSegment != null && helper.CanShowTooltip(ActiveElement.Shape, shapeLayer))
                {
                    helper.ShowTooltip(ActiveElement.Shape, e.TouchPoint, isCurrentSegment, shapeLayer, helper.CurrentHoveredSegment);
                }
            }
            else if (isMouseMove || e.Action == PointerActions.Exited)
            {
                helper.ResetHoveredSegments(shapeLayer);
            }
        }

        private static bool IsUnderPoint(IShapeLayer shapeLayer, Point point)
        {
            var helper = GetShapeHelper((BindableObject)shapeLayer);
            return helper.Segments.Any(segment => segment.Path != null && PathExtension.Contains(segment.Path, (PointF)point))
                || (helper.CheckShapeHasBubble(shapeLayer) && helper.MapBubbleCollection.Values.Any(bubble => helper.IsPointInsideBubble((Point)bubble.MidPoint, bubble.BubbleWidth / 2, point)));
        }

        /// <summary>
        /// The fill of a segment: the selected or hover fill where one is set and applies, else
        /// the data colour.
        /// </summary>
        internal static Brush GetSegmentFill(IShapeLayer shapeLayer, ShapeHelper helper, MapSegment segment)
        {
            if (segment.IsSelected && shapeLayer.SelectedShapeFill != null)
            {
                return shapeLayer.SelectedShapeFill;
            }

            if (segment.IsHovered && shapeLayer.ShapeHoverFill != null)
            {
                return shapeLayer.ShapeHoverFill;
            }

            return helper.GetSegmentFill(segment, shapeLayer);
        }

        /// <summary>
        /// Builds a data source item that was added, colouring its shape.
        /// </summary>
        internal static void OnDataItemsChanged(BindableObject bindable, NotifyCollectionChangedEventArgs e, PropertyChangedEventHandler itemChanged)
        {
            var helper = GetShapeHelper(bindable);
            e.ApplyCollectionChanges(
                (item, index, _) =>
                {
                    helper.AssignDataToSegment(item, (IShapeLayer)bindable);
                    helper.FillMapSegment(item, (IShapeLayer)bindable);
                    if (item is INotifyPropertyChanged notify)
                    {
                        notify.PropertyChanged += itemChanged;
                    }
                },
                (item, index) =>
                {
                    if (item is INotifyPropertyChanged notify)
                    {
                        notify.PropertyChanged -= itemChanged;
                    }
                },
                () => { });
            Redraw(bindable, true);
        }

        /// <summary>
        /// Builds a data source item whose values changed.
        /// </summary>
        internal static void OnDataItemChanged(BindableObject bindable, object item)
        {
            var helper = GetShapeHelper(bindable);
            helper.UpdateDataToSegment(item, (IShapeLayer)bindable);
            helper.FillMapSegment(item, (IShapeLayer)bindable);
            Redraw(bindable, true);
        }

        /// <summary>
        /// Selects the shapes of data items that user code adds to or removes from SelectedItems.
        /// </summary>
        internal static void OnSelectedItemsChanged(BindableObject bindable, NotifyCollectionChangedEventArgs e)
        {
            var helper = GetShapeHelper(bindable);
            if (!helper.isInternallyUpdate)
            {
                e.ApplyCollectionChanges(
                    (item, index, _) => helper.SelectShape(item, (IShapeLayer)bindable),
                    (item, index) => helper.SelectShape(item, (IShapeLayer)bindable),
                    () => helper.ResetMapSelectedShapes((IShapeLayer)bindable));
                Redraw(bindable, true);
            }
        }

        private void Refresh()
        {
            this.ShapeHelper.GenerateLayer(this);
            this.GenerateMarkers();
            this.UpdateSublayers(this);
            this.AddTooltipLayout();
            var plotArea = this.Maps.PlotArea;
            plotArea.MapRendererView.InvalidateDrawable();
            plotArea.BubbleRendererView.InvalidateDrawable();
            this.InvalidateMapElements();
        }

        private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnDataItemsChanged(this, e, this.OnDataItemPropertyChanged);
        }

        private void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnDataItemChanged(this, sender);
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnSelectedItemsChanged(this, e);
        }

        private static ShapeHelper GetShapeHelper(BindableObject bindable)
        {
            return bindable is MapShapeLayer layer ? layer.ShapeHelper : ((MapShapeSublayer)bindable).ShapeHelper;
        }

        private static void Redraw(BindableObject bindable, bool isChanged)
        {
            var helper = GetShapeHelper(bindable);
            if (isChanged && helper.Maps != null)
            {
                if (bindable is MapShapeLayer)
                {
                    helper.InvalidateMapShape();
                    helper.InvalidateMapBubbles();
                }
                else
                {
                    helper.InvalidateMapSublayer();
                }
            }
        }

        private static void OnShapesSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var helper = GetShapeHelper(bindable);
            helper.Reset();
            helper.OnShapesSourcePropertyChanged(newValue);
            if (bindable is MapShapeLayer layer)
            {
                layer.Maps?.PlotArea?.LayoutLayer();
            }
            else if (bindable is MapShapeSublayer sublayer && sublayer.Maps != null && !sublayer.Maps.PlotAreaBounds.IsEmpty)
            {
                sublayer.UpdateSublayer();
            }
        }

        private static void OnShapeAppearancePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The theme sets these from MapLayer's constructor, before the layer has its helper.
            Redraw(bindable, GetShapeHelper(bindable)?.OnShapeCustomizePropertiesChanged((IShapeLayer)bindable) == true);
        }

        private static void OnColorMappingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            OnShapeAppearancePropertyChanged(bindable, oldValue, newValue);
            OnLegendPropertyChanged(bindable, oldValue, newValue);
        }

        private static void OnPrimaryValuePathPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            Redraw(bindable, GetShapeHelper(bindable).OnPrimaryValuePathPropertyChanged((IShapeLayer)bindable, ((IShapeLayer)bindable).PrimaryValuePath));
        }

        private static void OnShapeColorValuePathPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            Redraw(bindable, GetShapeHelper(bindable).OnShapeColorValuePathPropertyChanged((IShapeLayer)bindable, newValue));
        }

        private static void OnDataSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            NotifyCollectionChangedEventHandler collectionChanged = bindable is MapShapeLayer layer ? layer.OnDataSourceCollectionChanged : ((MapShapeSublayer)bindable).OnDataSourceCollectionChanged;
            PropertyChangedEventHandler itemChanged = bindable is MapShapeLayer shapeLayer ? shapeLayer.OnDataItemPropertyChanged : ((MapShapeSublayer)bindable).OnDataItemPropertyChanged;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= collectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += collectionChanged;
            }

            foreach (var item in (oldValue as System.Collections.IEnumerable)?.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>())
            {
                item.PropertyChanged -= itemChanged;
            }

            foreach (var item in (newValue as System.Collections.IEnumerable)?.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>())
            {
                item.PropertyChanged += itemChanged;
            }

            Redraw(bindable, GetShapeHelper(bindable).OnDataSourcePropertyChanged((IShapeLayer)bindable, newValue));
        }

        private static void OnShowDataLabelsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            Redraw(bindable, GetShapeHelper(bindable).OnShowDataLabelsPropertyChanged((IShapeLayer)bindable, newValue));
        }

        private static void OnShowBubblesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            Redraw(bindable, GetShapeHelper(bindable).OnShowBubblesPropertyChanged((IShapeLayer)bindable, newValue));
        }

        private static void OnShowShapeTooltipPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MapShapeLayer)?.OnShowTooltipChanged((bool)newValue);
        }

        private static void OnSelectedItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            NotifyCollectionChangedEventHandler handler = bindable is MapShapeLayer layer ? layer.OnSelectedItemsCollectionChanged : ((MapShapeSublayer)bindable).OnSelectedItemsCollectionChanged;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= handler;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += handler;
            }
        }

        private static void OnLegendPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((bindable as MapShapeLayer)?.Maps as SfMaps)?.UpdateLegend();
        }

        #endregion
    }
}
