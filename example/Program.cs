// Builds a map of four regions coloured by population, with labels, bubbles, two markers, a
// route and a legend; lays it out and draws it with the host stand-in; writes the drawing as SVG
// and prints each shape's data item, fill and label.
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Hosting;
using Syncfusion.Maui.Maps;

// Each Name is matched with the shapes' "name" field, and Population sets both fill and bubble
// size. By the ranges below, Northland (12) and Isles (5) fall in Under 20 M, Eastmark (31) in 20
// to 40 M and Southvale (48) in Over 40 M.
var regions = new ObservableCollection<Region>
{
    new("Northland", 12, "Northland (12 M)"),
    new("Eastmark", 31, "Eastmark (31 M)"),
    new("Southvale", 48, "Southvale (48 M)"),
    new("Isles", 5, "Isles (5 M)"),
};

// Bubble sizes are scaled from Population between 12 and 36, and labels come from Region.Label,
// trimmed when they overflow.
var layer = new MapShapeLayer
{
    ShapesSource = MapSource.FromResource("regions.json"),
    ShapeDataField = "name",
    PrimaryValuePath = nameof(Region.Name),
    ShapeColorValuePath = nameof(Region.Population),
    DataSource = regions,
    ShowDataLabels = true,
    DataLabelSettings = new MapDataLabelSettings { DataLabelPath = nameof(Region.Label), OverflowMode = MapLabelOverflowMode.Trim },
    ShowBubbles = true,
    BubbleSettings = new MapBubbleSettings { SizeValuePath = nameof(Region.Population), MinSize = 12, MaxSize = 36 },
    ColorMappings =
    {
        new RangeColorMapping { From = 0, To = 20, Color = Color.FromArgb("#A5D6A7"), Text = "Under 20 M" },
        new RangeColorMapping { From = 20, To = 40, Color = Color.FromArgb("#66BB6A"), Text = "20 to 40 M" },
        new RangeColorMapping { From = 40, To = 100, Color = Color.FromArgb("#2E7D32"), Text = "Over 40 M" },
    },
    Legend = new MapLegend(),
    Markers = new ObservableCollection<MapMarker>
    {
        new() { Latitude = 28, Longitude = 8, IconType = MapIconType.Diamond, IconWidth = 14, IconHeight = 14, IconFill = Colors.OrangeRed },
        new() { Latitude = 12, Longitude = 12, IconType = MapIconType.Triangle, IconWidth = 14, IconHeight = 14, IconFill = Colors.OrangeRed },
    },
};
var route = new MapPolyline { Stroke = Colors.DarkBlue, StrokeThickness = 3 };
// The first and last points match the two markers' coordinates, so the route joins them.
foreach (var (latitude, longitude) in new[] { (28d, 8d), (20d, 10d), (16d, 20d), (12d, 12d) })
{
    route.Points.Add(new MapLatLng(latitude, longitude));
}

// The layer builds its sublayers each time it refreshes.
layer.Sublayers.Add(new MapPolylineLayer { Polylines = { route } });

var maps = new SfMaps { Layer = layer };
var host = new MauiHost(maps);
// UpdateLayout does nothing while the plot area bounds are empty, so layout has to run before
// drawing or reading segments.
host.Layout(640, 480);
// The first command-line argument, if any, names the output file.
string file = args.Length > 0 ? args[0] : "map.svg";
File.WriteAllText(file, host.DrawSvg());

foreach (var segment in layer.ShapeHelper.Segments)
{
    Console.WriteLine($"{segment.Data}: fill {segment.ShapeFill.ToColor().ToArgbHex()}, label \"{segment.DataLabelText}\"");
}

Console.WriteLine($"Wrote {file}");

/// <summary>
/// A region's data.
/// </summary>
internal record Region(string Name, double Population, string Label);
