using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Maps;
using Syncfusion.Maui.Themes;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents a class to customize the appearance of map legend.
    /// </summary>
    public class MapLegend : BindableObject, ILegend
    {
        /// <summary>
        /// The DependencyProperty for the <see cref="Placement"/> property.
        /// </summary>
        public static readonly BindableProperty PlacementProperty = BindableProperty.Create(nameof(Placement), 
            typeof(LegendPlacement), typeof(MapLegend), LegendPlacement.Bottom);

        /// <summary>
        /// The DependencyProperty for the <see cref="SourceType"/> property.
        /// </summary>
        public static readonly BindableProperty SourceTypeProperty =
            BindableProperty.Create(nameof(SourceType), typeof(LegendSourceType), typeof(MapLegend), LegendSourceType.Shape);

        /// <summary>
        /// The DependencyProperty for the <see cref="TextStyle"/> property.
        /// </summary>
        public static readonly BindableProperty TextStyleProperty =
            BindableProperty.Create(nameof(TextStyle), typeof(MapLabelStyle), typeof(MapLegend), null);

        /// <summary>
        /// The DependencyProperty for the <see cref="IconType"/> property.
        /// </summary>
        public static readonly BindableProperty IconTypeProperty =
            BindableProperty.Create(nameof(IconType), typeof(ShapeType), typeof(MapLegend), ShapeType.Circle);

        /// <summary>
        /// The DependencyProperty for the <see cref="IconSize"/> property.
        /// </summary>
        public static readonly BindableProperty IconSizeProperty =
            BindableProperty.Create(nameof(IconSize), typeof(Size), typeof(MapLegend), null);

        /// <summary>
        /// The DependencyProperty for the <see cref="IsVisible"/> property.
        /// </summary>
        internal static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(MapLegend), true);

        /// <summary>
        /// The DependencyProperty for the <see cref="ItemsLayout"/> property.
        /// </summary>
        public static readonly BindableProperty ItemsLayoutProperty =
            BindableProperty.Create(nameof(ItemsLayout), typeof(Layout), typeof(MapLegend), null);

        /// <summary>
        /// The DependencyProperty for the <see cref="ItemTemplate"/> property.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(MapLegend), null);

        /// <summary>
        /// Backs ILegend.ItemsSource only; this class never fills it itself.
        /// </summary>
        private IEnumerable itemsSource;

        /// <summary>
        /// Backs ILegend.ToggleVisibility; nothing in this class reads it.
        /// </summary>
        private bool toggleVisibility;

        /// <summary>
        /// Holds a coefficient provider that the setter of ILegend.ItemsMaximumHeightRequest can
        /// replace, but the getter never reads it.
        /// </summary>
        private Func<double> getLegendSizeCoeff = GetDefaultLegendSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLegend" /> class.
        /// </summary>
        public MapLegend()
        {
            // TextStyle has a null default, so each legend is given its own style instance here.
            TextStyle = new MapLabelStyle();
            // IconSize also defaults to null, which cannot be unboxed to Size; without this
            // assignment the getter would throw, so every legend starts with 12 by 12 icons.
            IconSize = new Size(12, 12);
        }

        /// <summary>
        /// Gets or sets a value indicating where to place the legend. By default it will appear at the bottom.
        /// </summary>
        public LegendPlacement Placement
        {
            get { return (LegendPlacement)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the type of legend.
        /// </summary>
        public LegendSourceType SourceType
        {
            get { return (LegendSourceType)GetValue(SourceTypeProperty); }
            set { SetValue(SourceTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the size of legend icon.
        /// </summary>
        public Size IconSize
        {
            get { return (Size)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the legend icon type.
        /// </summary>
        public ShapeType IconType
        {
            get { return (ShapeType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        /// <summary>
        /// Specifies the legend to visible or not.
        /// </summary>
        internal bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visual styles of the legend text.
        /// </summary>
        public MapLabelStyle TextStyle
        {
            get { return (MapLabelStyle)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates a DataTemplate that defines the visualization of each item.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a <see cref="Layout"/> which represents the layout used for the legend items.
        /// </summary>
        public Layout ItemsLayout
        {
            get { return (Layout)GetValue(ItemsLayoutProperty); }
            set { SetValue(ItemsLayoutProperty, value); }
        }

        IEnumerable ILegend.ItemsSource { get => itemsSource; set => itemsSource = value; }

        DataTemplate ILegend.ItemTemplate { get => ItemTemplate; set => ItemTemplate = value; }

        bool ILegend.ToggleVisibility { get => toggleVisibility; set => toggleVisibility = value; }

        Layout ILegend.ItemsLayout { get => ItemsLayout; set => ItemsLayout = value; }

        /// <summary>
        /// Routes the interface property to the internal bindable IsVisible, so visibility changes
        /// raise property notifications.
        /// </summary>
        bool ILegend.IsVisible { get => IsVisible; set => IsVisible = value; }

        /// <summary>
        /// The getter always returns GetMaximumSizeCoefficient, so a subclass can change the height
        /// limit by overriding it. A value assigned through the setter is stored but does not
        /// change what the getter returns.
        /// </summary>
        Func<double> ILegend.ItemsMaximumHeightRequest
        {
            get => GetMaximumSizeCoefficient;
            set
            {
                getLegendSizeCoeff = value;
            }
        }

        /// <summary>
        /// Gets the maximum size coefficient for the legend.
        /// </summary>
        protected virtual double GetMaximumSizeCoefficient()
        {
            return GetDefaultLegendSize();
        }

        /// <summary>
        /// Static so that it can be used as the field initialiser for getLegendSizeCoeff, which
        /// cannot refer to instance members.
        /// </summary>
        private static double GetDefaultLegendSize()
        {
            return 0.25;
        }

        /// <summary>
        /// This method is called when the binding context of the <see cref="MapLegend"/> changes.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // TextStyle can be set to null, so the binding context is passed on only when a style
            // exists.
            if (TextStyle is not null)
            {
                SetInheritedBindingContext(this.TextStyle, BindingContext);
            }
        }
    }
}
