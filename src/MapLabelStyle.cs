using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Graphics.Internals;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the appearance settings for labels in the map control.
    /// </summary>
    /// <example>
    /// The following example demonstrates how to use the MapLabelStyle class:
    /// <code>
    /// try
    /// {
    ///     MapLabelStyle LabelSettings = new MapLabelStyle()
    ///     {
    ///         FontFamily = "Roboto-Regular",
    ///         FontSize = 11,
    ///         TextColor = Color.FromArgb("#494949"),
    ///     };
    /// }
    /// catch (Exception ex)
    /// {
    /// }
    /// </code>
    /// </example>
    public class MapLabelStyle : Element, ITextElement, IThemeElement
    {
        /// <summary>
        /// Initializes a new instances of the <see cref="MapLabelStyle"/> class.
        /// </summary>
        public MapLabelStyle()
        {
            // Loads the theme resources for this control key so labels pick up themed defaults
            // such as text colour.
            ThemeElement.InitializeThemeResources(this, "SfMapsTheme");
        }

        #region Bindable Properties

        /// <summary>
        /// The DependencyProperty for <see cref="TextColor"/> property.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(
                nameof(TextColor),
                typeof(Color),
                typeof(MapLabelStyle),
                null,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The DependencyProperty for <see cref="FontSize"/> property.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = FontElement.FontSizeProperty;

        /// <summary>
        /// The DependencyProperty for <see cref="FontFamily"/> property.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = FontElement.FontFamilyProperty;

        /// <summary>
        /// The DependencyProperty for <see cref="FontAttributes"/> property.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty = FontElement.FontAttributesProperty;

        /// <summary>
        /// The DependencyProperty for <see cref="FontAutoScalingEnabled"/> property.
        /// </summary>
        public static readonly BindableProperty FontAutoScalingEnabledProperty = FontElement.FontAutoScalingEnabledProperty;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the font size of the labels in the map.
        /// </summary>
        /// <value>
        /// Default value of the FontSize is 12.
        /// </value>
        /// <example>
        /// The following example demonstrates how to set the size of the labels:
        /// <code>
        /// try
        /// {
        ///     MapLabelStyle LabelSettings = new MapLabelStyle()
        ///     {
        ///         FontSize = 11,
        ///     };
        /// }
        /// catch (Exception ex)
        /// {
        /// }
        /// </code>
        /// </example>
        public double FontSize
        {
            // The shared font size property calls back into FontSizeDefaultValueCreator, so an
            // unset size reads as 12.
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the default font family to use for map labels.
        /// </summary>
        /// <example>
        /// The following example demonstrates how to set the family of the labels:
        /// <code>
        /// try
        /// {
        ///     MapLabelStyle LabelSettings = new MapLabelStyle()
        ///     {
        ///         FontFamily = "Roboto-Regular",
        ///     };
        /// }
        /// catch (Exception ex)
        /// {
        /// }
        /// </code>
        /// </example>
        public string FontFamily
        {
            // Shares the FontElement property, so family, size and attributes combine into the
            // Font returned for ITextElement.
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        /// <summary>
        /// Gets or sets the font attributes of the labels.
        /// </summary>
        /// <value>
        /// Default value of the FontAttributes is <see cref="FontAttributes.None"/>.
        /// </value>
        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        /// <summary>
        /// Gets or sets the text color of the labels in the map.
        /// </summary>
        /// <example>
        /// The following example demonstrates how to set the font color of the labels:
        /// <code>
        /// try
        /// {
        ///     MapLabelStyle LabelSettings = new MapLabelStyle()
        ///     {
        ///         TextColor = Color.FromArgb("#494949"),
        ///     };
        /// }
        /// catch (Exception ex)
        /// {
        /// }
        /// </code>
        /// </example>
        public Color TextColor
        {
            // Registered with a null default, so this returns null until a theme or the app sets a
            // colour.
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the font auto scaling should be enabled.
        /// </summary>
        public bool FontAutoScalingEnabled
        {
            // Whether the label text follows the device's font scaling setting.
            get => (bool)GetValue(FontAutoScalingEnabledProperty);
            set => SetValue(FontAutoScalingEnabledProperty, value);
        }

        #endregion

        #region Fields
        /// <inheritdoc/>
        Font ITextElement.Font => (Font)GetValue(FontElement.FontProperty);

        /// <summary>
        /// Theme changes need no extra work here; themed values arrive through the resources set in
        /// the constructor.
        /// </summary>
        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
        }

        /// <summary>
        /// Font change callbacks are empty because the values are read from the bindable properties
        /// when labels are drawn.
        /// </summary>
        void ITextElement.OnFontAutoScalingEnabledChanged(bool oldValue, bool newValue)
        {
        }

        double ITextElement.FontSizeDefaultValueCreator()
        {
            // Default used whenever FontSize has not been set.
            return 12d;
        }

        void ITextElement.OnFontAttributesChanged(FontAttributes oldValue, FontAttributes newValue)
        {
        }

        void ITextElement.OnFontChanged(Font oldValue, Font newValue)
        {
        }

        void ITextElement.OnFontFamilyChanged(string? oldValue, string? newValue)
        {
        }

        void ITextElement.OnFontSizeChanged(double oldValue, double newValue)
        {
        }
        #endregion
    }
}
