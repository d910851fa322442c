using Microsoft.Maui.Controls;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the tooltip settings of Syncfusion.Maui.Maps.
    /// </summary>
    public class MapTooltipSettings : Element, IThemeElement
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="Background"/> property.
        /// </summary>
        public static readonly BindableProperty BackgroundProperty =
            BindableProperty.Create(
                nameof(Background),
                typeof(Brush),
                typeof(MapTooltipSettings),
                null);

        /// <summary>
        /// Identifies the <see cref="Duration"/> property.
        /// </summary>
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(
                nameof(Duration),
                typeof(TimeSpan),
                typeof(MapTooltipSettings),
                TimeSpan.FromSeconds(2));

        /// <summary>
        /// Identifies the <see cref="Padding"/> property.
        /// </summary>
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(
                nameof(Padding),
                typeof(Thickness),
                typeof(MapTooltipSettings),
                null);

        /// <summary>
        /// Identifies the <see cref="TextStyle"/> property.
        /// </summary>
        public static readonly BindableProperty TextStyleProperty =
            BindableProperty.Create(
                nameof(TextStyle),
                typeof(MapLabelStyle),
                typeof(MapTooltipSettings),
                defaultBindingMode: BindingMode.TwoWay,
                defaultValueCreator: bindable => new MapLabelStyle(),
                propertyChanged: OnTextStylePropertyChanged);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MapTooltipSettings"/> class.
        /// </summary>
        public MapTooltipSettings()
        {
            // Theme resources are registered under the "SfMapsTheme" key before any property is
            // read or set, so theme-supplied values are in place before the constructor assigns
            // its own.
            ThemeElement.InitializeThemeResources(this, "SfMapsTheme");

            // The default style comes from the default value creator, which does not go through
            // OnTextStylePropertyChanged, so its parent has to be set here by hand.
            if (TextStyle != null)
            {
                TextStyle.Parent = this;
            }

            // Padding always starts at zero on a new instance, since the bindable property
            // declares no default of its own.
            Padding = new Thickness(0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value that represents the background for the tooltip items.
        /// </summary>
        /// <value>
        /// It defaults to <see cref="SolidColorBrush.DimGray"/> color.
        /// </value>
        /// <remarks>
        /// <para>
        /// The below code example describes how to set and modify the <see cref="Background"/> property.
        /// </para>
        /// <para>
        /// <b>XAML</b>
        /// </para>
        /// <code lang="XAML">
        /// <![CDATA[
        /// <maps:SfMaps>
        /// <maps:ShapeLayer>
        ///     <maps:Shapes>
        ///     <maps:MapShape ShowTooltip="True" 
        ///                     Type="World" />
        ///     </maps:Shapes>
        ///     <maps:ShapeLayer.ShapeTooltipSettings>
        ///     <maps:MapTooltipSettings Background="Red"
        ///                                 Padding="5" />
        ///     </maps:ShapeLayer.ShapeTooltipSettings>
        /// </maps:ShapeLayer>
        /// </maps:SfMaps>
        /// ]]>
        /// </code>
        /// <para>
        /// <b>C#</b>
        /// </para>
        /// <code lang="C#">
        /// <![CDATA[
        /// SfMaps maps = new SfMaps();
        /// ShapeLayer layer = new ShapeLayer();
        /// MapShapeCollection shapes = new MapShapeCollection();
        /// MapShape mapShape = new MapShape();
        /// 
        /// mapShape.ShowTooltip = true;
        /// mapShape.Type = Type.World;
        /// shapes.Add(mapShape);
        /// layer.Shapes = shapes;
        /// 
        /// MapTooltipSettings tooltipSettings = new MapTooltipSettings();
        /// tooltipSettings.Background = Colors.Red;
        /// tooltipSettings.Padding = 5;
        /// 
        /// maps.ShapeLayer = layer;
        /// layer.ShapeTooltipSettings = tooltipSettings;
        /// ]]>
        /// </code>
        /// </remarks>
        public Brush? Background
        {
            // The bindable default is null, so this returns null until a brush is set here or
            // supplied by the theme.
            get { return (Brush?)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that represents the duration of the tooltip items.
        /// </summary>
        /// <value>
        /// It defaults to <see cref="TimeSpan.FromSeconds"/> is '2'.
        /// </value>
        /// <remarks>
        /// <para>
        /// The below code example describes how to set and modify the <see cref="Duration"/> property.
        /// </para>
        /// <para>
        /// <b>XAML</b>
        /// </para>
        /// <code lang="XAML">
        /// <![CDATA[
        /// <maps:SfMaps>
        /// <maps:ShapeLayer>
        ///     <maps:Shapes>
        ///     <maps:MapShape ShowTooltip="True" 
        ///                     Type="Canada" />
        ///     </maps:Shapes>
        ///     <maps:ShapeLayer.ShapeTooltipSettings>
        ///     <maps:MapTooltipSettings Duration="5000"/>
        ///     </maps:ShapeLayer.ShapeTooltipSettings>
        /// </maps:ShapeLayer>
        /// </maps:SfMaps>
        /// ]]>
        /// </code>
        /// <para>
        /// <b>C#</b>
        /// </para>
        /// <code lang="C#">
        /// <![CDATA[
        /// SfMaps maps = new SfMaps();
        /// ShapeLayer layer = new ShapeLayer();
        /// MapShapeCollection shapes = new MapShapeCollection();
        /// MapShape mapShape = new MapShape();
        /// 
        /// mapShape.ShowTooltip = true;
        /// mapShape.Type = Type.World;
        /// shapes.Add(mapShape);
        /// layer.Shapes = shapes;
        /// 
        /// MapTooltipSettings tooltipSettings = new MapTooltipSettings();
        /// tooltipSettings.Duration = TimeSpan.FromMilliseconds(5000);
        /// 
        /// maps.ShapeLayer = layer;
        /// layer.ShapeTooltipSettings = tooltipSettings;
        /// ]]>
        /// </code>
        /// </remarks>
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that represents the padding to the tooltip items.
        /// </summary>
        /// <value>
        /// It defaults to <see cref="Thickness"/> value.
        /// </value>
        /// <remarks>
        /// <para>
        /// The below code example describes how to set and modify the <see cref="Padding"/> property.
        /// </para>
        /// <para>
        /// <b>XAML</b>
        /// </para>
        /// <code lang="XAML">
        /// <![CDATA[
        /// <maps:SfMaps>
        /// <maps:ShapeLayer>
        ///     <maps:Shapes>
        ///     <maps:MapShape ShowTooltip="True" 
        ///                     Type="Canada" />
        ///     </maps:Shapes>
        ///     <maps:ShapeLayer.ShapeTooltipSettings>
        ///     <maps:MapTooltipSettings Padding="5"/>
        ///     </maps:ShapeLayer.ShapeTooltipSettings>
        /// </maps:ShapeLayer>
        /// </maps:SfMaps>
        /// ]]>
        /// </code>
        /// <para>
        /// <b>C#</b>
        /// </para>
        /// <code lang="C#">
        /// <![CDATA[
        /// SfMaps maps = new SfMaps();
        /// ShapeLayer layer = new ShapeLayer();
        /// MapShapeCollection shapes = new MapShapeCollection();
        /// MapShape mapShape = new MapShape();
        /// 
        /// mapShape.ShowTooltip = true;
        /// mapShape.Type = Type.World;
        /// shapes.Add(mapShape);
        /// layer.Shapes = shapes;
        /// 
        /// MapTooltipSettings tooltipSettings = new MapTooltipSettings();
        /// tooltipSettings.Padding = 5;
        /// 
        /// maps.ShapeLayer = layer;
        /// layer.ShapeTooltipSettings = tooltipSettings;
        /// ]]>
        /// </code>
        /// </remarks>
        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that represents the style of the text in the tooltip items.
        /// </summary>
        /// <value>
        /// The default value is colored as <see cref="Colors.Blue"/>, set the different colors using "MapTooltipSettings.TextStyle.Color" syntax.
        /// </value>
        /// <remarks>
        /// <para>
        /// The below code example describes how to set and modify the <see cref="TextStyle"/> property.
        /// </para>
        /// <para>
        /// <b>XAML</b>
        /// </para>
        /// <code>
        /// <![CDATA[
        /// <maps:SfMaps>
        /// <maps:ShapeLayer>
        ///     <maps:Shapes>
        ///     <maps:MapShape ShowTooltip="True" 
        ///                     Type="World" />
        ///     </maps:Shapes>
        ///     <maps:ShapeLayer.ShapeTooltipSettings>
        ///     <maps:MapTooltipSettings>
        ///         <maps:MapTooltipSettings.TextStyle>
        ///         <maps:MapLabelStyle Color="Red"
        ///                             FontSize="15" />
        ///         </maps:MapTooltipSettings.TextStyle>
        ///     </maps:MapTooltipSettings>
        ///     </maps:ShapeLayer.ShapeTooltipSettings>
        /// </maps:ShapeLayer>
        /// </maps:SfMaps>
        /// ]]>
        /// </code>
        /// <para>
        /// <b>C#</b>
        /// </para>
        /// <code>
        /// <![CDATA[
        /// SfMaps maps = new SfMaps();
        /// ShapeLayer layer = new ShapeLayer();
        /// MapShapeCollection shapes = new MapShapeCollection();
        /// MapShape mapShape = new MapShape();
        /// 
        /// mapShape.ShowTooltip = true;
        /// mapShape.Type = Type.World;
        /// shapes.Add(mapShape);
        /// layer.Shapes = shapes;
        /// 
        /// MapTooltipSettings tooltipSettings = new MapTooltipSettings();
        /// tooltipSettings.TextStyle = new MapLabelStyle() 
        ///     { Color = Colors.Red, FontSize = 15 };
        /// 
        /// maps.ShapeLayer = layer;
        /// layer.ShapeTooltipSettings = tooltipSettings;
        /// ]]>
        /// </code>
        /// </remarks>
        public MapLabelStyle? TextStyle
        {
            // The default value creator gives each instance its own MapLabelStyle, so editing one
            // tooltip's default text style does not change another's. The property binds two-way
            // by default.
            get { return (MapLabelStyle?)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Both theme callbacks are left empty because the interface requires them, but this class
        /// does nothing when the common or control theme changes.
        /// </summary>
        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Keeps the current text style parented to the settings that own it. The old style is
        /// detached first, so it is not left pointing here after it is replaced. A null on either
        /// side is simply skipped. The CA1422 platform-compatibility warning is suppressed only
        /// around the Parent assignments.
        /// </summary>
        static void OnTextStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is MapTooltipSettings me)
            {
#pragma warning disable CA1422
                if (oldValue is MapLabelStyle oldStyle)
                {
                    oldStyle.Parent = null;
                }

                if (newValue is MapLabelStyle newStyle)
                {
                    newStyle.Parent = me;
                }
#pragma warning restore CA1422
            }
        }

        #endregion
    }
}
