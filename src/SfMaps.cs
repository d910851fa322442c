/*
 * Hosts one map layer in a plot area, with a legend beside it, both children of an absolute
 * layout. Setting Layer links the layer to this control, passes the old and new layers to the plot
 * area, and rebuilds the legend. UpdateLegend subscribes to the shown legend and its colour
 * mappings, so any change to them rebuilds the legend again. ArrangeMap then splits the control's
 * size between the legend and the plot area. PlotAreaBounds is set only in ArrangeMap, so it stays
 * empty until the first layout, and vector sublayers wait for it before they redraw.
 */
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// The map control: shows one <see cref="MapLayer"/> in its plot area, with the shape layer's
    /// legend on the side the legend names.
    /// </summary>
    public class SfMaps : ContentView, IMaps
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="Layer"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LayerProperty = BindableProperty.Create(nameof(Layer), typeof(MapLayer), typeof(SfMaps), null, propertyChanged: OnLayerPropertyChanged);

        #endregion

        #region Fields

        /// <summary>
        /// Holds the plot area and the legend, so ArrangeMap can place each one with explicit
        /// bounds.
        /// </summary>
        private readonly AbsoluteLayout rootLayout;

        private readonly SfLegend legendView;

        /// <summary>
        /// The legend and mappings subscribed to last, kept so the next UpdateLegend can
        /// unsubscribe from them before it subscribes to new ones; without this, a replaced legend
        /// would still trigger updates.
        /// </summary>
        private MapLegend shownLegend;

        private System.Collections.Specialized.INotifyCollectionChanged shownMappings;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SfMaps"/> class.
        /// </summary>
        public SfMaps()
        {
            this.PlotArea = new MapPlotArea(this);
            // The legend starts hidden and is shown by UpdateLegend only when the layer has a
            // legend; it is added after the plot area, so it draws above it.
            this.legendView = new SfLegend { IsVisible = false };
            this.rootLayout = new AbsoluteLayout { Children = { this.PlotArea, this.legendView } };
            this.Content = this.rootLayout;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the layer the map shows.
        /// </summary>
        public MapLayer Layer
        {
            get { return (MapLayer)this.GetValue(LayerProperty); }
            set { this.SetValue(LayerProperty, value); }
        }

        /// <summary>
        /// Gets the plot area that shows the layer.
        /// </summary>
        internal MapPlotArea PlotArea { get; }

        /// <summary>
        /// Gets the bounds of the plot area: the map's size less the legend's share.
        /// </summary>
        internal Rect PlotAreaBounds { get; private set; } = Rect.Zero;

        /// <summary>
        /// Explicit interface members give code that holds only an IMaps, such as a sublayer,
        /// access to the internal plot area, its bounds and the layer.
        /// </summary>
        MapPlotArea IMaps.PlotArea => this.PlotArea;

        Rect IMaps.PlotAreaBounds => this.PlotAreaBounds;

        MapLayer IMaps.Layer => this.Layer;

        #endregion

        #region Methods

        /// <summary>
        /// Fills the legend with one item per colour mapping of its source and shows it, or hides
        /// it when the layer has no legend; then lays the map out again. It is called again when
        /// the legend or its mappings change.
        /// </summary>
        internal void UpdateLegend()
        {
            // Only a MapShapeLayer can have a legend, so any other layer, or no layer, hides it. A
            // Bubble source takes the bubble settings' mappings, which are null when there are no
            // bubble settings; any other source takes the shape layer's colour mappings.
            var layer = this.Layer as MapShapeLayer;
            var legend = layer?.Legend;
            var mappings = legend == null ? null : legend.SourceType == LegendSourceType.Bubble ? layer.BubbleSettings?.ColorMappings : layer.ColorMappings;
            // Unsubscribe from the previous legend and mappings first, even when they are the same
            // objects, so a handler is never attached twice.
            if (this.shownLegend != null)
            {
                this.shownLegend.PropertyChanged -= this.OnLegendSourceChanged;
            }

            if (this.shownMappings != null)
            {
                this.shownMappings.CollectionChanged -= this.OnLegendSourceChanged;
            }

            this.shownLegend = legend;
            this.shownMappings = mappings;
            this.legendView.IsVisible = legend != null;
            if (legend != null)
            {
                legend.PropertyChanged += this.OnLegendSourceChanged;
                if (mappings != null)
                {
                    mappings.CollectionChanged += this.OnLegendSourceChanged;
                }

                ((ILegend)legend).ItemsSource = mappings?.Select(mapping => new LegendItem
                {
                    Text = mapping.Text,
                    IconBrush = new SolidColorBrush(mapping.Color),
                    IconType = legend.IconType,
                    IconSize = legend.IconSize,
                    TextStyle = legend.TextStyle,
                }).ToList();
                // Gives the legend view the legend and its placement, after ItemsSource has been
                // filled.
                this.legendView.UpdateItems(legend, legend.Placement);
            }

            // Before the control has a size there is nothing to arrange; OnSizeAllocated arranges
            // the map once it has one.
            if (this.Width > 0 && this.Height > 0)
            {
                this.ArrangeMap(this.Width, this.Height);
            }
        }

        /// <inheritdoc/>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.ArrangeMap(width, height);
        }

        /// <inheritdoc/>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (this.Layer != null)
            {
                // Passes the control's binding context on to the layer, so the layer's bindings
                // resolve against it.
                SetInheritedBindingContext(this.Layer, this.BindingContext);
            }
        }

        private static void OnLayerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var maps = (SfMaps)bindable;
            if (oldValue is MapLayer oldLayer)
            {
                // Detaches the old layer so it no longer refers to this control.
                oldLayer.Maps = null;
                oldLayer.Parent = null;
            }

            if (newValue is MapLayer layer)
            {
                layer.Maps = maps;
                layer.Parent = maps;
                SetInheritedBindingContext(layer, maps.BindingContext);
            }

            // The plot area gets the old and new layers before the legend is rebuilt, because
            // UpdateLegend lays the map out again.
            maps.PlotArea.SetLayer(oldValue as MapLayer, newValue as MapLayer);
            maps.UpdateLegend();
        }

        private void OnLegendSourceChanged(object sender, EventArgs e)
        {
            this.UpdateLegend();
        }

        private void ArrangeMap(double width, double height)
        {
            var legend = (this.Layer as MapShapeLayer)?.Legend;
            // The plot area fills the whole control when there is no legend.
            Rect plotArea = new Rect(0, 0, width, height);
            if (legend != null)
            {
                double share = ((ILegend)legend).ItemsMaximumHeightRequest();
                Size desired = ((IView)this.legendView).Measure(width, height);
                // The legend takes its measured size, capped at a share of the control. For
                // example, with a 400×300 control, a share of 0.3 and a measured size of 200×60,
                // the width is min(200, 120) = 120 and the height is min(60, 90) = 60. With Top
                // placement, the legend is then 0,0,400,60 and the plot area is 0,60,400,240.
                double legendWidth = Math.Min(desired.Width, width * share);
                double legendHeight = Math.Min(desired.Height, height * share);
                Rect legendBounds;
                switch (legend.Placement)
                {
                    case LegendPlacement.Top:
                        legendBounds = new Rect(0, 0, width, legendHeight);
                        plotArea = new Rect(0, legendHeight, width, height - legendHeight);
                        break;
                    case LegendPlacement.Left:
                        legendBounds = new Rect(0, 0, legendWidth, height);
                        plotArea = new Rect(legendWidth, 0, width - legendWidth, height);
                        break;
                    case LegendPlacement.Right:
                        legendBounds = new Rect(width - legendWidth, 0, legendWidth, height);
                        plotArea = new Rect(0, 0, width - legendWidth, height);
                        break;
                    // Any placement other than Top, Left or Right puts the legend along the
                    // bottom.
                    default:
                        legendBounds = new Rect(0, height - legendHeight, width, legendHeight);
                        plotArea = new Rect(0, 0, width, height - legendHeight);
                        break;
                }

                AbsoluteLayout.SetLayoutBounds(this.legendView, legendBounds);
            }

            AbsoluteLayout.SetLayoutBounds(this.PlotArea, plotArea);
            // The origin is 0,0 because these bounds are in the plot area's own coordinates, not
            // the control's.
            this.PlotAreaBounds = new Rect(0, 0, plotArea.Width, plotArea.Height);
            // Lays the layer out only after PlotAreaBounds holds the new size.
            this.PlotArea.LayoutLayer();
        }

        #endregion
    }
}
