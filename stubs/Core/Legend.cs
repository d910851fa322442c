// Stand-in for the outside legend: the contract a legend settings object fulfils, and a view that
// shows its items.
using System.Collections;

namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// The side of a control a legend goes on.
    /// </summary>
    public enum LegendPlacement
    {
        /// <summary>Above the control.</summary>
        Top,

        /// <summary>Below the control.</summary>
        Bottom,

        /// <summary>Left of the control.</summary>
        Left,

        /// <summary>Right of the control.</summary>
        Right,
    }

    /// <summary>
    /// The shape of a legend item's icon.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>A circle.</summary>
        Circle,

        /// <summary>A rectangle.</summary>
        Rectangle,
    }

    /// <summary>
    /// What a legend view needs from the legend's settings.
    /// </summary>
    public interface ILegend
    {
        /// <summary>Gets or sets the legend items.</summary>
        IEnumerable ItemsSource { get; set; }

        /// <summary>Gets or sets the template of an item.</summary>
        DataTemplate ItemTemplate { get; set; }

        /// <summary>Gets or sets a value indicating whether a tap hides an item's series.</summary>
        bool ToggleVisibility { get; set; }

        /// <summary>Gets or sets the layout that holds the items.</summary>
        Layout ItemsLayout { get; set; }

        /// <summary>Gets or sets a value indicating whether the legend is shown.</summary>
        bool IsVisible { get; set; }

        /// <summary>Gets or sets the largest share of the control the legend may take.</summary>
        Func<double> ItemsMaximumHeightRequest { get; set; }
    }

    /// <summary>
    /// One item of a legend.
    /// </summary>
    public class LegendItem
    {
        /// <summary>Gets or sets the text.</summary>
        public string Text { get; set; }

        /// <summary>Gets or sets the icon's brush.</summary>
        public Brush IconBrush { get; set; }

        /// <summary>Gets or sets the icon's shape.</summary>
        public ShapeType IconType { get; set; }

        /// <summary>Gets or sets the icon's size.</summary>
        public Size IconSize { get; set; }

        /// <summary>Gets or sets the text's style.</summary>
        public Syncfusion.Maui.Graphics.Internals.ITextElement TextStyle { get; set; }
    }

    /// <summary>
    /// Shows a legend's items, by its item template or as an icon and a label each.
    /// </summary>
    public class SfLegend : ContentView
    {
        /// <summary>
        /// Rebuilds the view from the legend's items, in its items layout or a stack laid across
        /// the placement's side.
        /// </summary>
        public void UpdateItems(ILegend legend, LegendPlacement placement)
        {
            var layout = legend.ItemsLayout ?? new StackLayout
            {
                Orientation = placement is LegendPlacement.Top or LegendPlacement.Bottom ? StackOrientation.Horizontal : StackOrientation.Vertical,
                Spacing = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            layout.Clear();
            foreach (var item in legend.ItemsSource ?? Array.Empty<object>())
            {
                View view = legend.ItemTemplate?.CreateContent() as View ?? CreateDefaultItemView(item as LegendItem);
                view.BindingContext = item;
                layout.Add(view);
            }

            this.Content = layout;
        }

        private static View CreateDefaultItemView(LegendItem item)
        {
            Microsoft.Maui.Controls.Shapes.Shape icon = item.IconType == ShapeType.Circle ? new Microsoft.Maui.Controls.Shapes.Ellipse() : new Microsoft.Maui.Controls.Shapes.Rectangle();
            icon.Fill = item.IconBrush;
            icon.WidthRequest = item.IconSize.Width;
            icon.HeightRequest = item.IconSize.Height;
            icon.VerticalOptions = LayoutOptions.Center;
            var label = new Label { Text = item.Text, VerticalOptions = LayoutOptions.Center };
            if (item.TextStyle != null)
            {
                label.FontSize = item.TextStyle.FontSize;
                label.FontFamily = item.TextStyle.FontFamily;
                label.FontAttributes = item.TextStyle.FontAttributes;
                label.TextColor = item.TextStyle.TextColor ?? Colors.Black;
            }

            return new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Children = { icon, label } };
        }
    }
}
