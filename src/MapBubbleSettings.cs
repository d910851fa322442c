using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Maps;
using Syncfusion.Maui.Themes;
using System.Collections.ObjectModel;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents class to customize the appearance of the bubble.
    /// </summary>
    public class MapBubbleSettings : Element, IThemeElement
    {
        /// <summary>
        /// The DependencyProperty for the <see cref="SizeValuePath"/> property.
        /// </summary>
        public static readonly BindableProperty SizeValuePathProperty =
            BindableProperty.Create(nameof(SizeValuePath), typeof(string), typeof(MapBubbleSettings), string.Empty);

        /// <summary>
        /// The DependencyProperty for the <see cref="MinSize"/> property.
        /// </summary>
        public static readonly BindableProperty MinSizeProperty =
            BindableProperty.Create(nameof(MinSize), typeof(double), typeof(MapBubbleSettings),20.0d);

        /// <summary>
        /// The DependencyProperty for the <see cref="MaxSize"/> property.
        /// </summary>
        public static readonly BindableProperty MaxSizeProperty =
            BindableProperty.Create(nameof(MaxSize), typeof(double), typeof(MapBubbleSettings),50.0d);

        /// <summary>
        /// The DependencyProperty for the <see cref="Opacity"/> property.
        /// </summary>
        public static readonly BindableProperty OpacityProperty =
            BindableProperty.Create(nameof(Opacity), typeof(double), typeof(MapBubbleSettings),0.4d);

        /// <summary>
        /// The DependencyProperty for the <see cref="Fill"/> property.
        /// </summary>
        public static readonly BindableProperty FillProperty =
            BindableProperty.Create(nameof(Fill), typeof(Brush), typeof(MapBubbleSettings), null,BindingMode.TwoWay,null, null, null,null,
                bindable => new SolidColorBrush(Color.FromRgb(226, 34, 126)));

        /// <summary>
        /// The DependencyProperty for the <see cref="Stroke"/> property.
        /// </summary>
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(MapBubbleSettings), null, BindingMode.TwoWay, null, null, null,null,
                bindable => new SolidColorBrush(Color.FromRgb(255, 255, 255)));

        /// <summary>
        /// The DependencyProperty for the <see cref="StrokeThickness"/> property.
        /// </summary>
        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(MapBubbleSettings),1.0d);

        /// <summary>
        /// The DependencyProperty for the <see cref="ColorValuePath"/> property.
        /// </summary>
        public static readonly BindableProperty ColorValuePathProperty =
            BindableProperty.Create(nameof(ColorValuePath), typeof(string), typeof(MapBubbleSettings),string.Empty);

        /// <summary>
        /// The DependencyProperty for the <see cref="ColorMappings"/> property.
        /// </summary>
        public static readonly BindableProperty ColorMappingsProperty =
            BindableProperty.Create(nameof(ColorMappings), typeof(ObservableCollection<ColorMapping>), typeof(MapBubbleSettings),null);

        /// <summary>
        /// The DependencyProperty for the <see cref="HoverFill"/> property.
        /// </summary>
        public static readonly BindableProperty HoverFillProperty =
            BindableProperty.Create(nameof(HoverFill), typeof(Brush), typeof(MapBubbleSettings));

        /// <summary>
        /// The DependencyProperty for the <see cref="HoverStroke"/> property.
        /// </summary>
        public static readonly BindableProperty HoverStrokeProperty =
            BindableProperty.Create(nameof(HoverStroke), typeof(Brush), typeof(MapBubbleSettings));

        /// <summary>
        /// The DependencyProperty for the <see cref="HoverStrokeThickness"/> property.
        /// </summary>
        public static readonly BindableProperty HoverStrokeThicknessProperty =
            BindableProperty.Create(nameof(HoverStrokeThickness), typeof(double), typeof(MapBubbleSettings), double.NaN);

        /// <summary>
        /// Initializes a new instance of the <see cref="MapBubbleSettings" /> class.
        /// </summary>
        public MapBubbleSettings()
        {
            // Theme resources are loaded before the other members are set, so any theme values are
            // already on the element when the defaults below are read.
            ThemeElement.InitializeThemeResources(this, "SfMapsTheme");

            // A fresh collection is assigned per instance because the property itself defaults to
            // null; a shared default would make every bubble settings object edit the same list.
            ColorMappings = new ObservableCollection<ColorMapping>();

            // The actual sizes are copied from the bindable defaults only once, here, so they
            // start at 20 and 50; later changes to MinSize or MaxSize do not update them in this
            // class.
            this.ActualMinSize = MinSize;
            this.ActualMaxSize = MaxSize;
        }

        /// <summary>
        /// Gets or sets a value that indicates the property name of the model to bind the bubble size.
        /// </summary>
        public string SizeValuePath
        {
            get { return (string)GetValue(SizeValuePathProperty); }
            set { SetValue(SizeValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the minimum size of the bubble.
        /// </summary>
        public double MinSize
        {
            get { return (double)GetValue(MinSizeProperty); }
            set { SetValue(MinSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the maximum size of the bubble.
        /// </summary>
        public double MaxSize
        {
            get { return (double)GetValue(MaxSizeProperty); }
            set { SetValue(MaxSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the opacity of the bubble.
        /// </summary>
        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the brush that is used to fill the bubble.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the brush that is used for the stroke of the bubble.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the stroke thickness of the bubble.
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating to bind the data point to fill the bubble.
        /// </summary>
        public string ColorValuePath
        {
            get { return (string)GetValue(ColorValuePathProperty); }
            set { SetValue(ColorValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets a collection of color mappings.
        /// </summary>
        public ObservableCollection<ColorMapping> ColorMappings
        {
            get { return (ObservableCollection<ColorMapping>)GetValue(ColorMappingsProperty); }
            set { SetValue(ColorMappingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the brush that is used to fill the bubble, when the pointer hovers on it.
        /// </summary>
        public Brush HoverFill
        {
            get { return (Brush)GetValue(HoverFillProperty); }
            set { SetValue(HoverFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the brush that is used for the stroke of the bubble, when the pointer hovers on it.
        /// </summary>
        public Brush HoverStroke
        {
            get { return (Brush)GetValue(HoverStrokeProperty); }
            set { SetValue(HoverStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the stroke thickness of the bubble, when the pointer hovers on it.
        /// </summary>
        public double HoverStrokeThickness
        {
            get { return (double)GetValue(HoverStrokeThicknessProperty); }
            set { SetValue(HoverStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Internal working copy of the minimum size, kept apart from the public MinSize so that it
        /// can be changed without raising bindable property changes.
        /// </summary>
        internal double ActualMinSize { get; set; }

        /// <summary>
        /// Internal working copy of the maximum size, kept apart from MaxSize in the same way; it
        /// starts at the MaxSize default of 50.
        /// </summary>
        internal double ActualMaxSize { get; set; }

        /// <summary>
        /// Smallest data value, held next to ActualMinSize; it is never set in this class.
        /// </summary>
        internal double MinValue { get; set; }

        /// <summary>
        /// Largest data value, held next to ActualMaxSize; it is never set in this class.
        /// </summary>
        internal double MaxValue { get; set; }

        /// <summary>
        /// Required by IThemeElement; theme changes need no extra handling here.
        /// </summary>
        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {

        }

        /// <summary>
        /// This method is called when the binding context of the <see cref="MapBubbleSettings"/> changes.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // The base call runs first so that this element's own BindingContext is updated before
            // it is passed on to the mappings.
            base.OnBindingContextChanged();
            // ColorMappings can be set to null from outside, so the loop is skipped in that case.
            if (ColorMappings != null)
            {
                foreach (var template in ColorMappings)
                {
                    // Each mapping inherits the bubble settings context, so bindings declared on a
                    // mapping resolve against the same data.
                    SetInheritedBindingContext(template, BindingContext);
                }
            }
        }


    }
}
