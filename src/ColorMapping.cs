namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Maps data values to a colour.
    /// </summary>
    public abstract class ColorMapping : BindableObject
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="Color"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ColorMapping), null);

        /// <summary>
        /// Identifies the <see cref="Text"/> bindable property.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ColorMapping), null);

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the colour of the values this mapping matches.
        /// </summary>
        public Color Color
        {
            get { return (Color)this.GetValue(ColorProperty); }
            set { this.SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text that the legend shows for this mapping.
        /// </summary>
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        #endregion
    }

    /// <summary>
    /// Maps one value to a colour.
    /// </summary>
    public class EqualColorMapping : ColorMapping
    {
        /// <summary>
        /// Identifies the <see cref="Value"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(EqualColorMapping), null);

        /// <summary>
        /// Gets or sets the value, compared with the data value's text.
        /// </summary>
        public string Value
        {
            get { return (string)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
    }

    /// <summary>
    /// Maps a range of numbers, both ends included, to a colour.
    /// </summary>
    public class RangeColorMapping : ColorMapping
    {
        /// <summary>
        /// Identifies the <see cref="From"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FromProperty = BindableProperty.Create(nameof(From), typeof(double), typeof(RangeColorMapping), 0d);

        /// <summary>
        /// Identifies the <see cref="To"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ToProperty = BindableProperty.Create(nameof(To), typeof(double), typeof(RangeColorMapping), 0d);

        /// <summary>
        /// Gets or sets the start of the range.
        /// </summary>
        public double From
        {
            get { return (double)this.GetValue(FromProperty); }
            set { this.SetValue(FromProperty, value); }
        }

        /// <summary>
        /// Gets or sets the end of the range.
        /// </summary>
        public double To
        {
            get { return (double)this.GetValue(ToProperty); }
            set { this.SetValue(ToProperty, value); }
        }
    }
}
