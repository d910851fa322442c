using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps.Tests
{
    public class ThemeTests
    {
        [Fact]
        public void TheStylesDictionaryHoldsItsTwelveStyles()
        {
            var styles = new SfMapsStyles();
            Assert.Equal(12, styles.Values.OfType<Style>().Count());
            Assert.Contains(styles.Values.OfType<Style>(), style => style.TargetType == typeof(MapShapeSublayer));
        }

        [Fact]
        public void ElementsTakeTheThemeOfTheApplication()
        {
            var application = new Application();
            application.Resources.MergedDictionaries.Add(new SfMapsStyles());
            application.Resources["SfMapsShapeLayerNormalShapeFillColor"] = Colors.Red;
            application.Resources["SfMapsShapeSubLayerShapeHoverFillColor"] = Colors.Green;
            application.Resources["SfMapsBubbleHoverStroke"] = Colors.Blue;
            application.Resources["SfMapsTooltipBackground"] = Colors.Yellow;
            application.Resources["SfMapsMarkerIconFillColor"] = Colors.Pink;
            Application.Current = application;
            try
            {
                Assert.Equal(Colors.Red, new MapShapeLayer().ShapeFill.ToColor());
                Assert.Equal(Colors.Green, new MapShapeSublayer().ShapeHoverFill.ToColor());
                Assert.Equal(Colors.Blue, new MapBubbleSettings().HoverStroke.ToColor());
                Assert.Equal(Colors.Yellow, new MapTooltipSettings().Background.ToColor());
                Assert.Equal(Colors.Pink, new MapMarker().IconFill.ToColor());
                Assert.Equal(Color.FromArgb("#6750A4"), new MapLine().Stroke.ToColor());
            }
            finally
            {
                Application.Current = null;
            }
        }

        [Fact]
        public void WithoutAnApplicationTheCodeDefaultsStand()
        {
            Assert.Equal(Color.FromRgb(227, 227, 227), new MapShapeLayer().ShapeFill.ToColor());
            Assert.Null(new MapBubbleSettings().HoverStroke);
            Assert.Null(new MapTooltipSettings().Background);
        }
    }
}
