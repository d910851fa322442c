// Stand-in for the outside text element contract and its shared font properties.
using Font = Microsoft.Maui.Font;

namespace Syncfusion.Maui.Graphics.Internals
{
    /// <summary>
    /// An element that carries text settings and hears when its font changes.
    /// </summary>
    public interface ITextElement
    {
        /// <summary>Gets the font made from family, size and attributes.</summary>
        Font Font { get; }

        /// <summary>Gets the font size.</summary>
        double FontSize { get; }

        /// <summary>Gets the font family.</summary>
        string FontFamily { get; }

        /// <summary>Gets the font attributes.</summary>
        FontAttributes FontAttributes { get; }

        /// <summary>Gets the text colour.</summary>
        Color TextColor { get; }

        /// <summary>Gives the font size used while none is set.</summary>
        double FontSizeDefaultValueCreator();

        /// <summary>Called when the font attributes change.</summary>
        void OnFontAttributesChanged(FontAttributes oldValue, FontAttributes newValue);

        /// <summary>Called when font scaling is turned on or off.</summary>
        void OnFontAutoScalingEnabledChanged(bool oldValue, bool newValue);

        /// <summary>Called when the font changes.</summary>
        void OnFontChanged(Font oldValue, Font newValue);

        /// <summary>Called when the font family changes.</summary>
        void OnFontFamilyChanged(string oldValue, string newValue);

        /// <summary>Called when the font size changes.</summary>
        void OnFontSizeChanged(double oldValue, double newValue);
    }

    /// <summary>
    /// Font properties shared by text elements; each change calls back the owner and keeps the
    /// combined Font up to date.
    /// </summary>
    public static class FontElement
    {
        /// <summary>The combined font.</summary>
        public static readonly BindableProperty FontProperty = BindableProperty.Create(
            "Font", typeof(Font), typeof(ITextElement), default(Font),
            propertyChanged: (bindable, oldValue, newValue) => ((ITextElement)bindable).OnFontChanged((Font)oldValue, (Font)newValue));

        /// <summary>The font size; its default comes from the owner.</summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            "FontSize", typeof(double), typeof(ITextElement), 0d,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((ITextElement)bindable).OnFontSizeChanged((double)oldValue, (double)newValue);
                UpdateFont(bindable);
            },
            defaultValueCreator: bindable => ((ITextElement)bindable).FontSizeDefaultValueCreator());

        /// <summary>The font family.</summary>
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
            "FontFamily", typeof(string), typeof(ITextElement), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((ITextElement)bindable).OnFontFamilyChanged((string)oldValue, (string)newValue);
                UpdateFont(bindable);
            });

        /// <summary>The font attributes.</summary>
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(
            "FontAttributes", typeof(FontAttributes), typeof(ITextElement), FontAttributes.None,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((ITextElement)bindable).OnFontAttributesChanged((FontAttributes)oldValue, (FontAttributes)newValue);
                UpdateFont(bindable);
            });

        /// <summary>Whether the font follows the system's text scaling.</summary>
        public static readonly BindableProperty FontAutoScalingEnabledProperty = BindableProperty.Create(
            "FontAutoScalingEnabled", typeof(bool), typeof(ITextElement), true,
            propertyChanged: (bindable, oldValue, newValue) => ((ITextElement)bindable).OnFontAutoScalingEnabledChanged((bool)oldValue, (bool)newValue));

        private static void UpdateFont(BindableObject bindable)
        {
            var element = (ITextElement)bindable;
            var weight = element.FontAttributes.HasFlag(FontAttributes.Bold) ? FontWeight.Bold : FontWeight.Regular;
            var slant = element.FontAttributes.HasFlag(FontAttributes.Italic) ? FontSlant.Italic : FontSlant.Default;
            bindable.SetValue(FontProperty, Font.OfSize(element.FontFamily, element.FontSize, weight, slant));
        }
    }
}
