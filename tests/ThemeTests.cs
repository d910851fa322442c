/*
 * Checks that SfMapsStyles supplies theme resource keys and that map elements pick them up. One
 * test overrides keys in a new Application's resources and reads the resulting defaults from newly
 * created elements. Another checks the values elements have when no Application exists.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps.Tests
{
    public class ThemeTests
    {
        [Fact]
        public void TheStylesDictionaryHoldsItsTwelveStyles()
        {
            var styles = new SfMapsStyles();
            // The dictionary holds twelve Style entries, one of them for MapShapeSublayer.
            Assert.Equal(12, styles.Values.OfType<Style>().Count());
            Assert.Contains(styles.Values.OfType<Style>(), style => style.TargetType == typeof(MapShapeSublayer));
        }

        [Fact]
        public void ElementsTakeTheThemeOfTheApplication()
        {
            var application = new Application();
            application.Resources.MergedDictionaries.Add(new SfMapsStyles());
            // Keys set directly on the application's resources take the place of the values from
            // the merged styles.
            application.Resources["SfMapsShapeLayerNormalShapeFillColor"] = Colors.Red;
            application.Resources["SfMapsShapeSubLayerShapeHoverFillColor"] = Colors.Green;
            application.Resources["SfMapsBubbleHoverStroke"] = Colors.Blue;
            application.Resources["SfMapsTooltipBackground"] = Colors.Yellow;
            application.Resources["SfMapsMarkerIconFillColor"] = Colors.Pink;
            application.Resources["SfMapsDataLabelTextColor"] = Colors.Purple;
            application.Resources["SfMapsDataLabelTextFontSize"] = 20d;
            application.Resources["SfMapsTooltipTextColor"] = Colors.Orange;
            application.Resources["SfMapsTooltipTextFontSize"] = 16d;
            // Elements are created only after Application.Current is set. The finally block resets
            // it so that later tests see no application.
            Application.Current = application;
            try
            {
                Assert.Equal(Colors.Red, new MapShapeLayer().ShapeFill.ToColor());
                Assert.Equal(Colors.Green, new MapShapeSublayer().ShapeHoverFill.ToColor());
                Assert.Equal(Colors.Blue, new MapBubbleSettings().HoverStroke.ToColor());
                Assert.Equal(Colors.Yellow, new MapTooltipSettings().Background.ToColor());
                Assert.Equal(Colors.Pink, new MapMarker().IconFill.ToColor());
                // No key is set here for MapLine's stroke, so it keeps the value the styles give
                // it.
                Assert.Equal(Color.FromArgb("#6750A4"), new MapLine().Stroke.ToColor());

                // The nested label styles' keys reach the data labels and the tooltip's text.
                var layer = TestMaps.Layer();
                layer.ShowDataLabels = true;
                layer.ShowShapeTooltip = true;
                layer.DataLabelSettings.DataLabelPath = "Name";
                layer.DataSource = TestMaps.Countries(new Country { Name = "A" });
                var (maps, host) = TestMaps.Show(layer);
                // Colors.Purple prints as #800080, and the pattern expects the font size before
                // the fill within the same text tag.
                Assert.Matches("<text [^>]*font-size=\"20\"[^>]*fill=\"#800080\"[^>]*>A</text>", host.DrawSvg());
                // The point (66, 200) falls inside shape A, so the tap shows A's tooltip.
                TestMaps.Tap(maps, new Point(66, 200));
                var label = (Label)layer.MapTooltip.Content;
                Assert.Equal((Colors.Orange, 16d), (label.TextColor, label.FontSize));
            }
            finally
            {
                Application.Current = null;
            }
        }

        [Fact]
        public void WithoutAnApplicationTheCodeDefaultsStand()
        {
            // Without an application, the shape fill is the code default of RGB 227, 227, 227, and
            // the hover stroke and tooltip background stay null.
            Assert.Equal(Color.FromRgb(227, 227, 227), new MapShapeLayer().ShapeFill.ToColor());
            Assert.Null(new MapBubbleSettings().HoverStroke);
            Assert.Null(new MapTooltipSettings().Background);
        }
    }
}
