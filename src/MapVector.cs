using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// A shape drawn by a vector sublayer from coordinates.
    /// </summary>
    public abstract class MapVector : Element, IThemeElement
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="Stroke"/> bindable property.
        /// </summary>
        public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(MapVector), null, defaultValueCreator: bindable => new SolidColorBrush(Color.FromRgb(103, 80, 164)));

        /// <summary>
        /// Identifies the <see cref="StrokeThickness"/> bindable property.
        /// </summary>
        public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(MapVector), 1d);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MapVector"/> class.
        /// </summary>
        protected MapVector()
        {
            ThemeElement.InitializeThemeResources(this, "SfMapsTheme");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the stroke.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)this.GetValue(StrokeProperty); }
            set { this.SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness.
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        internal PathF Path { get; set; }

        internal virtual Brush FillBrush => null;

        #endregion

        #region Methods

        /// <summary>
        /// Builds the path at the layer's projection.
        /// </summary>
        internal abstract PathF CreatePath(MapLayer layer);

        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
        }

        #endregion
    }

    /// <summary>
    /// A vector sublayer: one collection of shapes, rebuilt and redrawn when the collection or a
    /// shape changes.
    /// </summary>
    /// <typeparam name="T">The kind of shape.</typeparam>
    public abstract class MapVectorLayer<T> : MapSublayer
        where T : MapVector
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapVectorLayer{T}"/> class.
        /// </summary>
        protected MapVectorLayer()
        {
            this.Items.CollectionChanged += (sender, e) =>
            {
                foreach (T item in e.NewItems ?? Array.Empty<T>())
                {
                    SetInheritedBindingContext(item, this.BindingContext);
                    item.Parent = this;
                    item.PropertyChanged += (s, args) => this.Redraw();
                }

                this.Redraw();
            };
        }

        internal System.Collections.ObjectModel.ObservableCollection<T> Items { get; } = new();

        internal override void UpdateSublayer()
        {
            if (this.Maps != null && this.Maps.Layer != null)
            {
                foreach (var item in this.Items)
                {
                    item.Path = item.CreatePath(this.Maps.Layer);
                }
            }
        }

        internal override void DrawSublayers(ICanvas canvas)
        {
            canvas.SaveState();
            foreach (var item in this.Items.Where(item => item.Path != null))
            {
                if (item.FillBrush != null)
                {
                    canvas.SetFillPaint(item.FillBrush, item.Path.Bounds);
                    canvas.FillPath(item.Path);
                }

                canvas.StrokeColor = item.Stroke.ToColor();
                canvas.StrokeSize = (float)item.StrokeThickness;
                canvas.DrawPath(item.Path);
            }

            canvas.RestoreState();
        }

        /// <inheritdoc/>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in this.Items)
            {
                SetInheritedBindingContext(item, this.BindingContext);
            }
        }

        /// <summary>
        /// Rebuilds the shapes' paths and redraws them, once the map has its bounds.
        /// </summary>
        internal void Redraw()
        {
            if (this.Maps != null && !this.Maps.PlotAreaBounds.IsEmpty)
            {
                this.UpdateSublayer();
                this.Maps.PlotArea?.SubVectorLayerRendererView?.InvalidateDrawable();
            }
        }
    }
}
