using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Maps;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents class to customize the appearance of data label in the shape layer.
    /// </summary>
    public class MapDataLabelSettings : Element, IThemeElement
    {
        /// <summary>
        /// The DependencyProperty for the <see cref="DataLabelPath"/> property.
        /// </summary>
        public static readonly BindableProperty DataLabelPathProperty =
            BindableProperty.Create(nameof(DataLabelPath), typeof(string), typeof(MapDataLabelSettings), null);

        /// <summary>
        /// The DependencyProperty for the <see cref="DataLabelStyle"/> property.
        /// </summary>
        public static readonly BindableProperty DataLabelStyleProperty =
            BindableProperty.Create(nameof(DataLabelStyle), typeof(MapLabelStyle), typeof(MapDataLabelSettings), null,propertyChanged:OnLabelPropertyChanged,
               defaultValueCreator: bindable => new MapLabelStyle());
        
        /// <summary>
        /// The DependencyProperty for the <see cref="OverflowMode"/> property.
        /// </summary>
        public static readonly BindableProperty OverflowModeProperty =
            BindableProperty.Create(nameof(OverflowMode), typeof(MapLabelOverflowMode), typeof(MapDataLabelSettings),MapLabelOverflowMode.None);

        /// <summary>
        /// Initializes a new instance of the <see cref="MapDataLabelSettings" /> class.
        /// </summary>
        public MapDataLabelSettings()
        {
            // Theme resources are loaded before the label style is parented, so the style is
            // attached to an element that already has its theme in place.
            Themes.ThemeElement.InitializeThemeResources(this, "SfMapsTheme");

            // Reading DataLabelStyle here runs its default value creator; the new style then needs
            // its Parent set here as well.
            if(DataLabelStyle is not null)
            {
                DataLabelStyle.Parent = this;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the property name to bind the data label.
        /// </summary>
        public string DataLabelPath
        {
            get { return (string)GetValue(DataLabelPathProperty); }
            set { SetValue(DataLabelPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the text styling of the data label.
        /// </summary>
        public MapLabelStyle DataLabelStyle
        {
            get { return (MapLabelStyle)GetValue(DataLabelStyleProperty); }
            set { SetValue(DataLabelStyleProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets a value indicating the text element, when the text is more than area of the shape.
        /// </summary>
        public MapLabelOverflowMode OverflowMode
        {
            get { return (MapLabelOverflowMode)GetValue(OverflowModeProperty); }
            set { SetValue(OverflowModeProperty, value); }
        }

        /// <summary>
        /// Keeps Parent in step with the current style: a style that is swapped out is detached,
        /// and the new one is attached to these settings, so only the current style points here.
        /// </summary>
        private static void OnLabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is MapDataLabelSettings settings)
            {
                // The old value is null on the first assignment, and the type check skips it.
                if (oldValue is MapLabelStyle label)
                {
                    label.Parent = null;
                }
                if (newValue is MapLabelStyle newLabel)
                {
                    newLabel.Parent = settings;
                }
            }
        }

        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {

        }

        /// <summary>
        /// This method is called when the binding context of the <see cref="MapDataLabelSettings"/> changes.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The style can be set to null, so the binding context is passed on only when a style
            // exists.
            if(DataLabelStyle is not null)
            {
                // The label style shares the settings' context, so its own bindings resolve
                // against the same data.
                SetInheritedBindingContext(this.DataLabelStyle, BindingContext);
            }
        }
    }
}
