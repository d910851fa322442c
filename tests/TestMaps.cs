/*
 * Shared test data and helpers: the Country data item, two GeoJSON maps of square shapes, and
 * helpers that build a layer, host and lay out a map, and simulate taps. Layer matches each
 * shape's name property to Country.Name, so data items named A to D attach to the squares of the
 * same name. Show creates the host and lays it out at 400 by 400 unless given another size.
 */
using System.Collections.ObjectModel;
using System.Text;
using Syncfusion.Maui.Core.Hosting;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Maps;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syncfusion.Maui.Maps.Tests
{
    /// <summary>
    /// A data item of the test maps.
    /// </summary>
    public class Country : System.ComponentModel.INotifyPropertyChanged
    {
        private double population;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public string Label { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Only Population raises PropertyChanged when set; the other properties change without
        /// notice.
        /// </summary>
        public double Population
        {
            get => this.population;
            set
            {
                this.population = value;
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.Population)));
            }
        }

        /// <summary>
        /// ToString returns Name, which the tests use when comparing selected items.
        /// </summary>
        public override string ToString() => this.Name;
    }

    /// <summary>
    /// Builds maps from small GeoJSON documents and hosts them.
    /// </summary>
    internal static class TestMaps
    {
        /// <summary>Squares of 10 degrees from longitude 0, 20, 40 and 60, latitude 0 to 10.</summary>
        internal const string FourSquares = """
            {"type":"FeatureCollection","features":[
             {"type":"Feature","properties":{"name":"A"},"geometry":{"type":"Polygon","coordinates":[[[0,0],[10,0],[10,10],[0,10],[0,0]]]}},
             {"type":"Feature","properties":{"name":"B"},"geometry":{"type":"Polygon","coordinates":[[[20,0],[30,0],[30,10],[20,10],[20,0]]]}},
             {"type":"Feature","properties":{"name":"C"},"geometry":{"type":"Polygon","coordinates":[[[40,0],[50,0],[50,10],[40,10],[40,0]]]}},
             {"type":"Feature","properties":{"name":"D"},"geometry":{"type":"Polygon","coordinates":[[[60,0],[70,0],[70,10],[60,10],[60,0]]]}}]}
            """;

        /// <summary>A: a square from lon 0..10, lat 0..10. B: a square lon 20..30, lat 0..10.</summary>
        internal const string TwoSquares = """
            {"type":"FeatureCollection","features":[
             {"type":"Feature","properties":{"name":"A"},"geometry":{"type":"Polygon","coordinates":[[[0,0],[10,0],[10,10],[0,10],[0,0]]]}},
             {"type":"Feature","properties":{"name":"B"},"geometry":{"type":"Polygon","coordinates":[[[20,0],[30,0],[30,10],[20,10],[20,0]]]}}]}
            """;

        internal static MapSource Source(string json) => MapSource.FromStream(new MemoryStream(Encoding.UTF8.GetBytes(json)));

        /// <summary>
        /// ShapeDataField names the GeoJSON property, and PrimaryValuePath the Country property, on
        /// which shapes and data items are matched.
        /// </summary>
        internal static MapShapeLayer Layer(string json = TwoSquares) => new MapShapeLayer { ShapesSource = Source(json), ShapeDataField = "name", PrimaryValuePath = "Name" };

        internal static (SfMaps Maps, MauiHost Host) Show(MapLayer layer, double width = 400, double height = 400)
        {
            var maps = new SfMaps { Layer = layer };
            var host = new MauiHost(maps);
            host.Layout(width, height);
            return (maps, host);
        }

        /// <summary>
        /// A tap is a press followed by a release at the same plot-area point, with touch as the
        /// default device.
        /// </summary>
        internal static void Tap(SfMaps maps, Point point, PointerDeviceType device = PointerDeviceType.Touch)
        {
            maps.PlotArea.OnTouch(new PointerEventArgs(PointerActions.Pressed, point, device));
            maps.PlotArea.OnTouch(new PointerEventArgs(PointerActions.Released, point, device));
        }

        internal static ObservableCollection<Country> Countries(params Country[] countries) => new(countries);
    }
}
