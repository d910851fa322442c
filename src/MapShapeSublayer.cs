using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// A second layer of shapes over the main shape layer, on the same projection, with its own
    /// source, data and colours.
    /// </summary>
    public class MapShapeSublayer : MapSublayer, IShapeLayer, IThemeElement
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="ShapesSource"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapesSourceProperty = MapShapeLayer.ShapesSourceProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeFill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeFillProperty = MapShapeLayer.ShapeFillProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeStroke"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeStrokeProperty = MapShapeLayer.ShapeStrokeProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeStrokeThickness"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeStrokeThicknessProperty = MapShapeLayer.ShapeStrokeThicknessProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeDataField"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeDataFieldProperty = MapShapeLayer.ShapeDataFieldProperty;

        /// <summary>
        /// Identifies the <see cref="PrimaryValuePath"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PrimaryValuePathProperty = MapShapeLayer.PrimaryValuePathProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeColorValuePath"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeColorValuePathProperty = MapShapeLayer.ShapeColorValuePathProperty;

        /// <summary>
        /// Identifies the <see cref="DataSource"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DataSourceProperty = MapShapeLayer.DataSourceProperty;

        /// <summary>
        /// Identifies the <see cref="ShowDataLabels"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowDataLabelsProperty = MapShapeLayer.ShowDataLabelsProperty;

        /// <summary>
        /// Identifies the <see cref="ShowBubbles"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowBubblesProperty = MapShapeLayer.ShowBubblesProperty;

        /// <summary>
        /// Identifies the <see cref="BubbleSettings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BubbleSettingsProperty = MapShapeLayer.BubbleSettingsProperty;

        /// <summary>
        /// Identifies the <see cref="ColorMappings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ColorMappingsProperty = MapShapeLayer.ColorMappingsProperty;

        /// <summary>
        /// Identifies the <see cref="DataLabelSettings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DataLabelSettingsProperty = MapShapeLayer.DataLabelSettingsProperty;

        /// <summary>
        /// Identifies the <see cref="EnableSelection"/> bindable property.
        /// </summary>
        public static readonly BindableProperty EnableSelectionProperty = MapShapeLayer.EnableSelectionProperty;

        /// <summary>
        /// Identifies the <see cref="SelectedShapeStroke"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedShapeStrokeProperty = MapShapeLayer.SelectedShapeStrokeProperty;

        /// <summary>
        /// Identifies the <see cref="SelectedShapeFill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedShapeFillProperty = MapShapeLayer.SelectedShapeFillProperty;

        /// <summary>
        /// Identifies the <see cref="SelectedShapeStrokeThickness"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedShapeStrokeThicknessProperty = MapShapeLayer.SelectedShapeStrokeThicknessProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeHoverStroke"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeHoverStrokeProperty = MapShapeLayer.ShapeHoverStrokeProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeHoverStrokeThickness"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeHoverStrokeThicknessProperty = MapShapeLayer.ShapeHoverStrokeThicknessProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeHoverFill"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeHoverFillProperty = MapShapeLayer.ShapeHoverFillProperty;

        /// <summary>
        /// Identifies the <see cref="ShowShapeTooltip"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowShapeTooltipProperty = MapShapeLayer.ShowShapeTooltipProperty;

        /// <summary>
        /// Identifies the <see cref="ShowBubbleTooltip"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowBubbleTooltipProperty = MapShapeLayer.ShowBubbleTooltipProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeTooltipSettings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeTooltipSettingsProperty = MapShapeLayer.ShapeTooltipSettingsProperty;

        /// <summary>
        /// Identifies the <see cref="BubbleTooltipSettings"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BubbleTooltipSettingsProperty = MapShapeLayer.BubbleTooltipSettingsProperty;

        /// <summary>
        /// Identifies the <see cref="ShapeTooltipTemplate"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShapeTooltipTemplateProperty = MapShapeLayer.ShapeTooltipTemplateProperty;

        /// <summary>
        /// Identifies the <see cref="BubbleTooltipTemplate"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BubbleTooltipTemplateProperty = MapShapeLayer.BubbleTooltipTemplateProperty;

        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty = MapShapeLayer.SelectionModeProperty;

        /// <summary>
        /// Identifies the <see cref="SelectedItems"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = MapShapeLayer.SelectedItemsProperty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MapShapeSublayer"/> class.
        /// </summary>
        public MapShapeSublayer()
        {
            this.ShapeHelper = new ShapeHelper();
            this.SelectedItems = new ObservableCollection<object>();
            ThemeElement.InitializeThemeResources(this, "SfMapsTheme");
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

        internal ShapeHelper ShapeHelper { get; }

        IMaps IShapeLayer.Maps => this.Maps;

        EventHandler<ShapeSelectedEventArgs> IShapeLayer.ShapeSelected => this.ShapeSelected;

        #endregion

        #region Methods

        Brush IShapeLayer.GetSegmentFill(MapSegment mapSegment)
        {
            return MapShapeLayer.GetSegmentFill(this, this.ShapeHelper, mapSegment);
        }

        void IShapeLayer.CustomizeSegmentAppearance(MapSegment segment)
        {
            this.ShapeHelper.CustomizeSegmentAppearance(segment, this);
        }

        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
        }

        /// <summary>
        /// Builds the shapes with the main layer's scale, translation and layout.
        /// </summary>
        internal override void UpdateSublayer()
        {
            if (this.Maps?.Layer != null)
            {
                var main = this.Maps.Layer.ShapeHelper;
                this.ShapeHelper.Maps = this.Maps;
                this.ShapeHelper.ScaleFactor = main.ScaleFactor;
                this.ShapeHelper.TransTransform = main.TransTransform;
                this.ShapeHelper.LayoutType = main.LayoutType;
                this.ShapeHelper.GenerateLayer(this);
                this.ShapeHelper.InvalidateMapSublayer();
            }
        }

        internal override void DrawSublayers(ICanvas canvas)
        {
            MapRenderer.DrawShapes(canvas, this.ShapeHelper);
        }

        internal void DrawBubbles(ICanvas canvas)
        {
            MapRenderer.DrawBubbles(canvas, this.ShapeHelper, this);
        }

        internal void DrawLabels(ICanvas canvas)
        {
            this.ShapeHelper.DrawLabels(canvas, this);
        }

        internal void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MapShapeLayer.OnDataItemsChanged(this, e, this.OnDataItemPropertyChanged);
        }

        internal void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MapShapeLayer.OnDataItemChanged(this, sender);
        }

        internal void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MapShapeLayer.OnSelectedItemsChanged(this, e);
        }

        #endregion
    }
}
