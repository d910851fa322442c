using System.Collections.ObjectModel;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Provides features that are applicable to map shape layer.
    /// </summary>
    public interface IShapeLayer
    {
        #region Internal Properties

        /// <summary>
        /// Gets the maps control.
        /// </summary>
        internal IMaps Maps { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the map source, which defines the URI for the shape layer.
        /// </summary>
        MapSource? ShapesSource { get;}

        /// <summary>
        /// Gets the brush to fill a shape
        /// </summary>
        public Brush? ShapeFill { get; }

        /// <summary>
        /// Gets the brush to apply stroke for shape.
        /// </summary>
        public Brush? ShapeStroke { get; }

        /// <summary>
        /// Gets the height of the stroke applied for shape.
        /// </summary>
        public double ShapeStrokeThickness { get;}

        /// <summary>
        /// Gets the field name of the shape file that holds the corresponding <see cref="DataSource"/> values.
        /// </summary>
        public string? ShapeDataField { get; }

        /// <summary>
        /// Gets the property path or field name of model class
        /// instance for shape class.
        /// </summary>
        public string? PrimaryValuePath { get; }

        /// <summary>
        /// Gets the property path or field name of model class
        /// instance that holds the color of the shape to map correctly.
        /// </summary>
        public string? ShapeColorValuePath { get; }

        /// <summary>
        /// Gets the <see cref="DataSource"/>, which is responsible for holding the corresponding <see cref="ShapeDataField"/> values.
        /// </summary>
        public object? DataSource {  get;}
        /// <summary>
        /// Gets a value indicating whether data label need to be shown
        /// </summary>
        public bool ShowDataLabels {  get;}

        /// <summary>
        /// Gets a value indicating whether data bubble need to be shown.
        /// </summary>
        public bool ShowBubbles { get; }

        /// <summary>
        /// Gets the <see cref="MapBubbleSettings"/> for the bubbles in shape layer.
        /// </summary>
        public MapBubbleSettings? BubbleSettings { get; }

        /// <summary>
        /// Gets the <see cref="ColorMapping"/> to be applied on sub shapes.
        /// </summary>
        public ObservableCollection<ColorMapping>? ColorMappings { get;}
        /// <summary>
        /// Gets the <see cref="MapDataLabelSettings"/> for the data labels in SfMaps.
        /// </summary>
        public MapDataLabelSettings? DataLabelSettings { get; }

        /// <summary>
        /// Gets a value indicating whether setting this property to <c>true</c> allows the user to select a shape by tapping.
        /// </summary>
        public bool EnableSelection { get; }

        /// <summary>
        /// Gets the brush to apply stroke for the <see cref="SelectedItems"/>.
        /// </summary>
        public Brush? SelectedShapeStroke { get; }

        /// <summary>
        /// Gets the brush to apply fill color for the <see cref="SelectedItems"/>.
        /// </summary>
        public Brush? SelectedShapeFill { get; }

        /// <summary>
        /// Gets the stroke width to apply for the <see cref="SelectedItems"/>.
        /// </summary>
        public double SelectedShapeStrokeThickness { get; }

        /// <summary>
        /// Gets the brush to apply stroke for a shape when hover the pointer.
        /// </summary>
        public Brush? ShapeHoverStroke { get; }

        /// <summary>
        /// Gets the height of the stroke applied to hover the pointer in shape.
        /// </summary>
        public double ShapeHoverStrokeThickness { get;}

        /// <summary>
        /// Gets the brush to fill a shape when hover the pointer.
        /// </summary>
        public Brush? ShapeHoverFill { get; }

        /// <summary>
        /// Gets a value indicating whether to show tooltip for shape.
        /// </summary>
        public bool ShowShapeTooltip { get; }

        /// <summary>
        /// Gets a value indicating whether to show tooltip for bubble.
        /// </summary>
        public bool ShowBubbleTooltip { get; }

        /// <summary>
        /// Gets the <see cref="MapTooltipSettings"/> for the tooltips in shape layer.
        /// </summary>
        public MapTooltipSettings? ShapeTooltipSettings { get; }

        /// <summary>
        /// Gets the <see cref="MapTooltipSettings"/> for the tooltips in bubble layer.
        /// </summary>
        public MapTooltipSettings? BubbleTooltipSettings { get; }

        /// <summary>
        /// Gets the <see cref="DataTemplate"/> for the shape tooltip view.
        /// </summary>
        public DataTemplate? ShapeTooltipTemplate { get; }

        /// <summary>
        /// Gets the <see cref="DataTemplate"/> for the bubble tooltip view.
        /// </summary>
        public DataTemplate? BubbleTooltipTemplate { get; }

        /// <summary>
        /// Gets the <see cref="MapSelectionMode"/> which determines how the <see cref="SelectedItems"/> works.
        /// </summary>
        public MapSelectionMode SelectionMode { get; }

        /// <summary>
        /// Gets the collection of items that are currently selected.
        /// </summary>
        /// <remarks>
        /// The <see cref="SelectedItems"/> collection can be modified during runtime to programmatically select shapes.
        /// </remarks>
        public ObservableCollection<object>? SelectedItems { get; }

#pragma warning disable CA1003
        /// <summary>
        /// Occurs when the shape has been selected.
        /// </summary>
        /// <remarks>
        /// Using <see cref="SelectedItems"/> collection and <see cref="SelectionMode"/> to select shapes in <see cref="SfMaps"/>.
        /// This event will notify after a shape has been selected.
        /// The index and the source (either shape index or bubble index) where the shape is selected
        /// along with the selected <see cref="MapShape"/> instance will be provided in the event args.
        /// </remarks>
        public EventHandler<ShapeSelectedEventArgs>? ShapeSelected { get; }
#pragma warning restore CA1003

        #endregion

        #region Methods

        /// <summary>
        /// This member, CustomizeSegmentAppearance and Maps are internal, so only types in this
        /// assembly can implement IShapeLayer even though the interface is public. The returned
        /// brush is non-nullable, so an implementation must supply one even when ShapeFill is null.
        /// </summary>
        internal Brush GetSegmentFill(MapSegment mapSegment);

        /// <summary>
        /// Returns nothing, so any appearance change lands on the segment passed in.
        /// </summary>
        internal void CustomizeSegmentAppearance(MapSegment segment);

        #endregion
    }
}
