namespace Syncfusion.Maui.Maps.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Draws()
        {
            var layer = TestMaps.Layer();
            var (maps, host) = TestMaps.Show(layer);
            var svg = host.DrawSvg();
            Assert.Equal(2, layer.ShapeHelper.Segments.Count);
            Assert.Contains("<path", svg);
            System.IO.File.WriteAllText("/tmp/smoke.svg", svg);
        }
    }
}
