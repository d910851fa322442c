/*
 * Loads map shapes from a web address, a JSON or shapefile stream, or an app-package file into a
 * shape reader and a DBF reader. It projects each shape record through a Mercator projection,
 * scaled by ScaleFactor and shifted by TransTransform, into one screen-space MapSegment in
 * Segments. Data items are matched to segments by comparing a primary value with a DBF column, and
 * ItemSourceIndexKeyValues keeps each item's segment index so later property changes can update
 * colours, labels and bubbles without matching again. Bubbles live in MapBubbleCollection under
 * that same index. Pointer handlers track hovered, clicked and selected segments and bubbles,
 * restyle them, and run named animations whose progress is kept in the Animation fields.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.Graphics.Internals;
using Syncfusion.Maui.Core.Internals;
using System.Linq;

namespace Syncfusion.Maui.Maps
{
	internal class ShapeHelper
	{
		#region Fields

		/// <summary>
		/// Replaced on every ReadSourceData call. It supplies the records and header bounding box
		/// read by CreateMapSegments, FindMidPointOfPolygon and CalculateBoundingBox. While it is
		/// still null, CreateMapSegments builds nothing.
		/// </summary>
		private ShapeReader shapeReader;
		/// <summary>
		/// Holds the DBF attribute rows whose field values become DbfPrimaryValues. JSON sources
		/// pass it into ReadJsonFile together with the shape reader.
		/// </summary>
		private DBFReader dataReader;

		/// <summary>
		/// Screen offset added after scaling in ScreenPointFromLatLng and removed again in
		/// GetLatitudeLongitudeFromPoint. It is a field, so CalculateTranslate can write its X and
		/// Y in place.
		/// </summary>
		internal Point TransTransform;
		/// <summary>
		/// Multiplier applied to projected points before the offset. GetScaleFactor sets it so the
		/// shape bounding box fits the plot area.
		/// </summary>
		internal double ScaleFactor = 1;
		internal double ActualScale = 1;

		/// <summary>
		/// The layer's DataSource seen as IEnumerable, set through GetSource. It is null when
		/// DataSource is not enumerable, and then the data-binding methods return early.
		/// </summary>
		internal IEnumerable ItemsSource ;

		/// <summary>
		/// Maps each data item to the segment index it matched, or to -1 when it matched none. Keys
		/// are the items themselves, so a lookup depends on their equality. Add throws when the
		/// same key is already present, which is why the bulk paths clear this dictionary before
		/// rebuilding it.
		/// </summary>
		internal readonly Dictionary<object, int> ItemSourceIndexKeyValues;

		/// <summary>
		/// Animation progress boxed as float by the update callbacks. The shape value is set back
		/// to null when the selection or hover animation finishes.
		/// </summary>
		internal object AnimationValue;
		internal object AnimationBubbleValue;
		internal object AnimationBubbleResetValue;
		#endregion
		
		#region Properties

		internal bool IsIntract { get; set; } = false;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates every collection up front so the methods can enumerate them without null checks.
		/// Maps is not set here.
		/// </summary>
		public ShapeHelper()
		{
			this.ItemSourceIndexKeyValues = new Dictionary<object, int>();
			this.MapBubbleCollection = new Dictionary<int, MapBubble>();
			this.Segments = new ObservableCollection<MapSegment>();
			this.BoundingBox = new BoundingBox();
			this.SelectedSegments = new ObservableCollection<MapSegment>();
		}

		#endregion

		#region Properties

		internal IMaps Maps { get; set; }

		internal BoundingBox BoundingBox { get; set; }

		internal ObservableCollection<MapSegment> Segments { get; set; }

		internal Dictionary<int, MapBubble> MapBubbleCollection { get; set; }

		internal LayoutType LayoutType { get; set; }

		/// <summary>
		/// A lazily evaluated query over the DBF rows: one entry per row, holding the
		/// ShapeDataField value or null. A position in this sequence is used directly as a segment
		/// index. Each Contains, Any or ToList call runs the query again. It is null until
		/// AssignDataToSegments runs, and GenerateLayer uses that null to decide whether data still
		/// needs matching.
		/// </summary>
		internal IEnumerable<string> DbfPrimaryValues { get; set; }

		internal MapSegment CurrentClickedShapeSegment { get; set; }

		/// <summary>
		/// The last segment passed to SelectSegment as selected. In Multiple mode SelectedSegments
		/// also lists every selected segment, while Single mode keeps track of the selection only
		/// here.
		/// </summary>
		internal MapSegment CurrentSelectedSegment { get; set; }

		internal MapSegment PreviousSelectedSegment { get; set; }

		internal MapSegment CurrentHoveredSegment { get; set; }

		internal MapSegment PreviousHoveredSegment { get; set; }

		internal MapBubble CurrentHoveredBubble { get; set; }

		internal MapBubble PreviousHoveredBubble { get; set; }

		internal MapBubble CurrentClickedBubble { get; set; }

		internal ObservableCollection<MapSegment> SelectedSegments { get; set; }

		internal bool isInternallyUpdate{ get; set; } 
		#endregion

		#region Internal Methods

		/// <summary>
		/// Draws each segment's trimmed DataLabelText centred horizontally on its MidPoint, with
		/// MidPoint.Y used as the y position unchanged. For example, a label 40 wide at MidPoint
		/// (100, 50) is drawn from x 80. The whole layer is skipped when labels are off, no label
		/// path is set, or the style's font size is zero or less. A single segment is skipped when
		/// it has empty text, no style, or is flagged outside the view.
		/// </summary>
		internal void DrawLabels(ICanvas canvas, IShapeLayer shapeLayer)
		{
			if (!shapeLayer.ShowDataLabels || shapeLayer.DataLabelSettings == null || string.IsNullOrEmpty(shapeLayer.DataLabelSettings.DataLabelPath) || (shapeLayer.DataLabelSettings.DataLabelStyle != null && shapeLayer.DataLabelSettings.DataLabelStyle.FontSize <= 0))
			{
				return;
			}

			// Brackets the label drawing so the canvas state is restored afterwards for later
			// drawing code.
			canvas.SaveState();

			foreach (var item in this.Segments)
			{
				if (!string.IsNullOrEmpty(item.DataLabelText) && item.DataLabelStyle != null && item.IsInsideView)
				{
					Size textSize = item.DataLabelText.Measure(item.DataLabelStyle);
					PointF position = new PointF((float)(item.MidPoint.X - (textSize.Width / 2)), (float)(item.MidPoint.Y));
					canvas.DrawText(item.DataLabelText, position.X, position.Y, item.DataLabelStyle);
				}
			}

			canvas.RestoreState();
		}

		/// <summary>
		/// Fills a circle of diameter BubbleWidth centred on MidPoint. It then strokes a circle
		/// whose radius is larger by half the stroke thickness, so the stroke sits just outside the
		/// fill. Example: width 20 with stroke 2 gives fill radius 10 and stroke radius 11, so the
		/// stroke covers 10 to 12. A NaN width, which GetBubbleSize returns when the sizes are not
		/// positive, skips the bubble. The canvas Alpha stays at the given opacity after the method
		/// returns.
		/// </summary>
		internal static void DrawBubble(MapBubble bubble, ICanvas canvas, Color strokeColor, float strokeThickness, float opacity)
		{
			if (float.IsNaN(bubble.BubbleWidth) || !bubble.IsInsideView)
			{
				return;
			}

			canvas.StrokeColor = strokeColor;
			canvas.StrokeSize = strokeThickness;

			canvas.Alpha = opacity;
			// The fill paint is given the bubble's bounding square, so a gradient brush spans the
			// whole circle.
			canvas.SetFillPaint(bubble.BubbleFill, new RectF((float)(bubble.MidPoint.X - (bubble.BubbleWidth / 2)), (float)(bubble.MidPoint.Y - (bubble.BubbleWidth / 2)), bubble.BubbleWidth, bubble.BubbleWidth));

			canvas.FillCircle((float)bubble.MidPoint.X, (float)bubble.MidPoint.Y, bubble.BubbleWidth / 2);
			canvas.DrawCircle((float)bubble.MidPoint.X, (float)bubble.MidPoint.Y, (bubble.BubbleWidth / 2) + (strokeThickness / 2));
		}

		/// <summary>
		/// Segments are built first because data matching, labels and bubbles all index into
		/// Segments and read its MidPoints. Data is matched only while DbfPrimaryValues is null.
		/// After that, a call only retrims labels for the new geometry. Appearance is reapplied
		/// next, and bubble sizes and fills are recomputed last when bubbles are shown.
		/// </summary>
		internal void GenerateLayer(IShapeLayer shapeLayer)
		{
			if (this.Maps != null)
			{
				CreateMapSegments();

				if (shapeLayer.DataSource != null)
				{
					if (this.DbfPrimaryValues == null)
					{
						AssignDataToSegments(shapeLayer);
					}
					else if (shapeLayer.ShowDataLabels)
					{
						// Label trimming depends on SegmentSize, which CreateMapSegments has just
						// recomputed, so the text is retrimmed even though the data has not
						// changed.
						for (int i = 0; i < this.Segments.Count; i++)
						{
							UpdateDataLabel(this.Segments[i], shapeLayer);
						}
					}
				}

				CustomizeSegmentsAppearance(shapeLayer);

				if (this.ItemsSource != null && shapeLayer.BubbleSettings != null && shapeLayer.ShowBubbles)
				{
					CalculateSizeRatio(shapeLayer);
					CreateBubbles(shapeLayer);
				}
			}
		}

		/// <summary>
		/// Redraws the sublayer views. Any view that is null is skipped.
		/// </summary>
		internal void InvalidateMapSublayer()
		{
			if (this.Maps != null && this.Maps.PlotArea!=null)
			{
				this.Maps.PlotArea.SubShapeLayerRendererView?.InvalidateDrawable();
				this.Maps.PlotArea.SubVectorLayerRendererView?.InvalidateDrawable();
				this.Maps.PlotArea.SublayerElementRendererView?.InvalidateDrawable();
				this.Maps.PlotArea.SublayerBubbleRendererView?.InvalidateDrawable();
			}
		}

		/// <summary>
		/// The pointer handlers call this before hit testing bubbles, so no bubble work is done
		/// when bubbles are hidden, have no size path, or none exist.
		/// </summary>
		internal bool CheckShapeHasBubble(IShapeLayer shapeLayer)
		{
			if (shapeLayer.ShowBubbles && shapeLayer.BubbleSettings != null && !string.IsNullOrEmpty(shapeLayer.BubbleSettings.SizeValuePath) && this.MapBubbleCollection.Count > 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// New readers are created each time, so records from an earlier source are dropped.
		/// Absolute URIs are dispatched on their exact extension: .json is downloaded and parsed,
		/// and .shp is read from the web along with a sibling .dbf. Relative URIs and other
		/// extensions read nothing. The bounding box is copied from the shape header whichever
		/// branch ran.
		/// </summary>
		internal void ReadSourceData(MapSource source)
		{
			this.shapeReader = new ShapeReader();
			this.dataReader = new DBFReader();

			if (source is UriMapSource uriSource)
			{
				if (uriSource.Uri.IsAbsoluteUri)
				{
					if (System.IO.Path.GetExtension(uriSource.Uri.AbsolutePath) == ".json")
					{
						// Reading Result blocks until the download finishes. ReadJsonFromWeb
						// returns null when the request throws, and a null stream leaves both
						// readers empty.
						var stream = ReadJsonFromWeb(uriSource.Uri)?.Result;

						if (stream != null)
						{
							this.shapeReader.ReadJsonFile(stream, this.dataReader);
						}
					}
					else if (System.IO.Path.GetExtension(uriSource.Uri.AbsolutePath) == ".shp")
					{
						this.shapeReader.ReadFromWeb(uriSource.Uri);

						// The .dbf address is made by text replacement on the whole URL. For
						// example, a path ending in world.shp becomes world.dbf.
						var dataUrl = uriSource.Uri.AbsoluteUri.Replace(".shp", ".dbf");
						var dataUri = new Uri(dataUrl);

						if (dataUri.IsAbsoluteUri)
							this.dataReader.ReadFromWeb(dataUri);
					}
				}
			}
			else if(source is JsonStreamMapSource jsonSource)
			{
				if (jsonSource.JsonStream != null)
					this.shapeReader.ReadJsonFile(jsonSource.JsonStream, this.dataReader);
			}
			else if (source is ShapeStreamMapSource streamSource)
			{
				if (streamSource.ShapeStream != null)
					this.shapeReader.ReadFromStream(streamSource.ShapeStream);

				if (streamSource.DbfStream != null)
					this.dataReader.ReadFromStream(streamSource.DbfStream);
			}
			else if (source is FileMapSource fileSource)
			{
				// This blocks on the read, which runs on a worker so that its continuations do not
				// need the blocked calling context.
				Task.Run(() => ReadFileSource(shapeReader, fileSource.File, dataReader)).Wait();
			}

			CalculateBoundingBox();
		}

		/// <summary>
		/// Projects a point through Maps.Layer.GetPoint, then computes screen = point × ScaleFactor
		/// + TransTransform. Example: a layer point of (100, 50) with ScaleFactor 2 and
		/// TransTransform (10, 20) gives (210, 120). Maps must be set before this is called.
		/// </summary>
		internal PointF ScreenPointFromLatLng(double latitude, double longitude)
		{
			var point = this.Maps.Layer.GetPoint(latitude, longitude);
			point.X *= this.ScaleFactor;
			point.Y *= this.ScaleFactor;
			point.X += this.TransTransform.X;
			point.Y += this.TransTransform.Y;
			return (PointF)point;
		}

		/// <summary>
		/// The fill is computed before the label colour because CustomizeLabelsForeground picks
		/// black or white text from the new fill.
		/// </summary>
		internal void FillMapSegments(IShapeLayer shapeLayer)
		{
			foreach (MapSegment segment in this.Segments)
			{
				segment.ShapeFill = shapeLayer.GetSegmentFill(segment);
				this.CustomizeLabelsForeground(segment, shapeLayer);
			}
		}

		/// <summary>
		/// The property accessor is set up from the first item and then applied to every item. Only
		/// items that ItemSourceIndexKeyValues maps to a real segment are touched, and items mapped
		/// to -1 are skipped. A do/while is used because the first MoveNext has already moved onto
		/// the first item.
		/// </summary>
		internal void AssignDataLabelTextToSegment(IShapeLayer shapeLayer)
		{
			if (this.ItemsSource != null && this.Segments != null && this.Segments.Count != 0 && shapeLayer.ShowDataLabels)
			{
				if (shapeLayer.DataLabelSettings == null || string.IsNullOrEmpty(shapeLayer.DataLabelSettings.DataLabelPath))
				{
					return;
				}

				if(this.ItemSourceIndexKeyValues!=null)
				{
					var enumerator = this.ItemsSource.GetEnumerator();
					if (enumerator != null && enumerator.MoveNext())
					{
						var itemSource = enumerator.Current;
						FastReflection propertyAccessor = new FastReflection();
						propertyAccessor.SetPropertyName(shapeLayer.DataLabelSettings.DataLabelPath, itemSource);

						do
						{
							if (this.ItemSourceIndexKeyValues.TryGetValue(enumerator.Current, out var index) && index != -1)
							  {
							    this.Segments[index].SourceDataLabelText = propertyAccessor.GetValue(enumerator.Current)?.ToString();
							    this.UpdateDataLabel(this.Segments[index], shapeLayer);
							  }
						} while (enumerator.MoveNext());
					}
				}
			}
		}

		/// <summary>
		/// Retrims the label text of every matched item without reading the data again, for example
		/// after segment sizes change.
		/// </summary>
		internal void UpdateDataLabels(IShapeLayer shapeLayer)
		{
			if (this.ItemSourceIndexKeyValues != null && this.ItemsSource != null)
			{
				foreach (var obj in this.ItemsSource)
				{
					if (this.ItemSourceIndexKeyValues.TryGetValue(obj, out var index) && index != -1)
					{
						this.UpdateDataLabel(this.Segments[index], shapeLayer);
					}
				}
			}
		}

		/// <summary>
		/// For a matched item, updates the colour value of the bubble at that segment index, or
		/// creates a bubble at the segment's MidPoint when none exists. The fill is recomputed
		/// straight away in both cases.
		/// </summary>
		internal void AssignBubbleColorValue(IShapeLayer shapeLayer)
		{
			if (this.ItemsSource != null && this.Segments != null && this.Segments.Count != 0)
			{
				if (shapeLayer.BubbleSettings == null || string.IsNullOrEmpty(shapeLayer.BubbleSettings.ColorValuePath))
				{
					return;
				}

				if (this.ItemSourceIndexKeyValues!=null)
				{
					var enumerator = this.ItemsSource.GetEnumerator();
					if (enumerator != null && enumerator.MoveNext())
					{
						var itemSource = enumerator.Current;
						FastReflection propertyAccessor = new FastReflection();
						propertyAccessor.SetPropertyName(shapeLayer.BubbleSettings.ColorValuePath, itemSource);
						do
						{
							if (this.ItemSourceIndexKeyValues.TryGetValue(enumerator.Current, out var index) && index != -1)
							{
								if (this.MapBubbleCollection.ContainsKey(index))
								{
									this.MapBubbleCollection[index].BubbleColorValue = propertyAccessor.GetValue(enumerator.Current);
								}
								else
								{
									this.MapBubbleCollection.Add(index, new MapBubble() { Index = index, BubbleColorValue = propertyAccessor.GetValue(enumerator.Current), MidPoint = this.Segments[index].MidPoint });
								}
								this.MapBubbleCollection[index].BubbleFill = this.GetBubbleFill(this.MapBubbleCollection[index], shapeLayer);
							}
						}
						while (enumerator.MoveNext());
					}
				}
			}
		}

		internal void AssignBubbleSize(IShapeLayer shapeLayer)
		{
			if (this.ItemsSource != null && this.Segments != null && this.Segments.Count != 0)
			{
				if (shapeLayer.BubbleSettings == null || string.IsNullOrEmpty(shapeLayer.BubbleSettings.SizeValuePath))
				{
					return;
				}

				if (this.ItemSourceIndexKeyValues != null)
				{
					var enumerator = this.ItemsSource.GetEnumerator();
					if (enumerator != null && enumerator.MoveNext())
					{
						var itemSource = enumerator.Current;
						FastReflection propertyAccessor = new FastReflection();
						propertyAccessor.SetPropertyName(shapeLayer.BubbleSettings.SizeValuePath, itemSource);
						do
						{
							if (this.ItemSourceIndexKeyValues.TryGetValue(enumerator.Current, out var index) && index != -1)
							{
								if (this.MapBubbleCollection.ContainsKey(index))
								{
									this.MapBubbleCollection[index].BubbleSize = Convert.ToDouble(propertyAccessor.GetValue(enumerator.Current));
								}
								else
								{
									this.MapBubbleCollection.Add(index, new MapBubble() { Index = index, BubbleSize = Convert.ToDouble(propertyAccessor.GetValue(enumerator.Current)), MidPoint = this.Segments[index].MidPoint });
								}
							}
						} while (enumerator.MoveNext());
					}
					this.CalculateSizeRatio(shapeLayer);
				}
			}
		}

		/// <summary>
		/// Anchors the tooltip on a 1×1 rect at the touch point, or at a bubble's centre raised by
		/// a quarter of its width. Example: a bubble at (200, 100) with width 40 gives the anchor
		/// (200, 90). The content, background and duration are rebuilt only when the element
		/// changed. Otherwise the tooltip is just shown again at the new rect.
		/// </summary>
		internal void ShowTooltip(ActiveElement activeElement, Point touchPoint, bool isSameElement, IShapeLayer shapeLayer, MapSegment? segment = null, MapBubble? bubble = null)
		{
			if (this.Maps != null)
			{
				MapTooltipInfo tooltipInfo =  GetTooltipInfo(activeElement, shapeLayer, segment, bubble);
				this.Maps.Layer.CreateMapTooltip();
				var rect = new Rect(touchPoint.X, touchPoint.Y, 1, 1);
				if (activeElement == ActiveElement.Bubble && bubble != null)
				{
					rect = new Rect(bubble.MidPoint.X, bubble.MidPoint.Y - (bubble.BubbleWidth / 4), 1, 1);
				}

				if (this.Maps.Layer.MapTooltip != null)
				{
					// A rebuild is needed when the element is new, or when it is the same element
					// but the kind of element differs from PreviousActiveElement.
					if (!isSameElement || (isSameElement && (this.Maps.Layer.PreviousActiveElement != activeElement)))
					{
						this.Maps.Layer.MapTooltip.BindingContext = tooltipInfo;
						this.Maps.Layer.PreviousActiveElement = activeElement;
						this.Maps.Layer.MapTooltip.Content = GetTooltipView(activeElement, tooltipInfo, shapeLayer, segment, bubble);
						// With no background from the tooltip settings, the tooltip falls back to
						// black. The duration is the matching tooltip settings' Duration in
						// seconds.
						this.Maps.Layer.MapTooltip.Background = tooltipInfo.Background == null ? Brush.Black : tooltipInfo.Background;
						this.Maps.Layer.MapTooltip.Duration = activeElement == ActiveElement.Bubble ? shapeLayer.BubbleTooltipSettings.Duration.TotalSeconds : shapeLayer.ShapeTooltipSettings.Duration.TotalSeconds;
						this.Maps.Layer.MapTooltip.Show(this.Maps.PlotAreaBounds, rect, true);
					}
					else if (isSameElement)
					{
						this.Maps.Layer.MapTooltip.Show(this.Maps.PlotAreaBounds, rect);
					}
				}
			}
		}

		/// <summary>
		/// A DataTemplateSelector is asked for a template using the segment's data item and the
		/// layer as the container. A bubble uses the data of the segment at bubble.Index. A plain
		/// DataTemplate is used as it is. Returns null when Maps is null. Otherwise the layer
		/// builds the view, receiving a null template when none is set.
		/// </summary>
		internal Microsoft.Maui.Controls.View GetTooltipView(ActiveElement activeElement, MapTooltipInfo tooltipInfo, IShapeLayer shapeLayer, MapSegment? segment = null, MapBubble? bubble = null)
		{
			DataTemplateSelector? templateSelector;
			DataTemplate? dataTemplate = null;
			View? consumerView = null;

			switch (activeElement)
			{
				case ActiveElement.Shape:
					if (shapeLayer.ShapeTooltipTemplate != null && segment != null)
					{
						templateSelector = shapeLayer.ShapeTooltipTemplate as DataTemplateSelector;
						dataTemplate = shapeLayer.ShapeTooltipTemplate;

						if (templateSelector != null)
						{
							if (shapeLayer is MapShapeLayer layer)
							{
								dataTemplate = templateSelector.SelectTemplate(segment.Data, layer);
							}
							else if (shapeLayer is MapShapeSublayer subLayer)
							{
								dataTemplate = templateSelector.SelectTemplate(segment.Data, subLayer);
							}
						}
					}

					break;

				case ActiveElement.Bubble:
					if (shapeLayer.BubbleTooltipTemplate != null && bubble != null)
					{
						templateSelector = shapeLayer.BubbleTooltipTemplate as DataTemplateSelector;
						dataTemplate = shapeLayer.BubbleTooltipTemplate;

						if (templateSelector != null)
						{
							if (shapeLayer is MapShapeLayer layer)
							{
								dataTemplate = templateSelector.SelectTemplate(this.Segments[bubble.Index].Data, layer);
							}
							else if (shapeLayer is MapShapeSublayer subLayer)
							{
								dataTemplate = templateSelector.SelectTemplate(this.Segments[bubble.Index].Data, subLayer);
							}
						}
					}

					break;
			}

			if (this.Maps != null)
			{
				consumerView = this.Maps.Layer.GetTemplateView(tooltipInfo, activeElement, dataTemplate, shapeLayer, segment?.DataLabelText);
			}
			return consumerView;
		}

		/// <summary>
		/// Recolours every segment's label to match its current fill.
		/// </summary>
		internal void CustomizeLabelsForeground(IShapeLayer shapeLayer)
		{
			if (this.Segments != null)
			{
				foreach (var segment in this.Segments)
				{
					this.CustomizeLabelsForeground(segment, shapeLayer);
				}
			}
		}

		internal void UpdateBubbleFill(IShapeLayer shapeLayer)
		{
			foreach (var bubble in this.MapBubbleCollection.Values)
			{
				this.UpdateBubbleFill(bubble, shapeLayer);
			}
		}

		/// <summary>
		/// Relies on MinValue and MaxValue from CalculateSizeRatio, so that method must run first
		/// for widths to reflect the current data.
		/// </summary>
		internal void UpdateBubbleWidth(IShapeLayer shapeLayer)
		{
			foreach (var bubble in this.MapBubbleCollection.Values)
			{
				bubble.BubbleWidth = this.GetBubbleSize(bubble.BubbleSize, shapeLayer);
			}
		}

		/// <summary>
		/// Hands each segment to the layer's own appearance method, not to this class's overload.
		/// </summary>
		internal void CustomizeSegmentsAppearance(IShapeLayer shapeLayer)
		{
			foreach (var segment in this.Segments)
			{
				shapeLayer.CustomizeSegmentAppearance(segment);
			}
		}

		/// <summary>
		/// Matching needs PrimaryValuePath and ShapeDataField. Previous matches and bubbles are
		/// cleared first so the Add calls that follow do not meet existing keys. Without DBF rows
		/// nothing is matched and the segments stay reset. Each optional accessor is set up once
		/// from the first item. Each item is then matched, and a matched segment receives its data
		/// item, colour value, label and bubble.
		/// </summary>
		internal void AssignDataToSegments(IShapeLayer shapeLayer)
		{
			if (this.ItemsSource == null || string.IsNullOrEmpty(shapeLayer.PrimaryValuePath) || string.IsNullOrEmpty(shapeLayer.ShapeDataField))
			{
				return;
			}

			this.ResetMapSegments();

			if (this.dataReader != null && this.dataReader.DBFFields != null && this.dataReader.DBFFields.Count > 0)
			{
				// Example: rows {NAME: A} and {NAME: B} with ShapeDataField NAME give the sequence
				// A, B. A row without the key gives null at its position, so the positions still
				// match the rows.
				this.DbfPrimaryValues = this.dataReader.DBFFields.Select(data => data.Where(item => item.Key == shapeLayer.ShapeDataField)).Select(val => val.Any() ? val.First().Value : null);

				var enumerator = this.ItemsSource?.GetEnumerator();

				if (enumerator != null && enumerator.MoveNext())
				{
					var itemSource = enumerator.Current;

					FastReflection? primaryPropertyAccessor = null;

					if (!string.IsNullOrEmpty(shapeLayer.PrimaryValuePath))
					{
						primaryPropertyAccessor = new FastReflection();
						primaryPropertyAccessor.SetPropertyName(shapeLayer.PrimaryValuePath, itemSource);
					}

					FastReflection? shapeColorPropertyAccessor = null;
					if (!string.IsNullOrEmpty(shapeLayer.ShapeColorValuePath))
					{
						shapeColorPropertyAccessor = new FastReflection();
						shapeColorPropertyAccessor.SetPropertyName(shapeLayer.ShapeColorValuePath, itemSource);
					}

					FastReflection? dataLabelPropertyAccessor = null;

					if (shapeLayer.DataLabelSettings != null && !string.IsNullOrEmpty(shapeLayer.DataLabelSettings.DataLabelPath))
					{
						dataLabelPropertyAccessor = new FastReflection();
						dataLabelPropertyAccessor.SetPropertyName(shapeLayer.DataLabelSettings.DataLabelPath, itemSource);
					}

					FastReflection? bubbleSizePropertyAccessor = null;
					if (shapeLayer.BubbleSettings != null && !string.IsNullOrEmpty(shapeLayer.BubbleSettings.SizeValuePath))
					{
						bubbleSizePropertyAccessor = new FastReflection();
						bubbleSizePropertyAccessor.SetPropertyName(shapeLayer.BubbleSettings.SizeValuePath, itemSource);
					}

					FastReflection? bubbleColorPropertyAccessor = null;
					if (shapeLayer.BubbleSettings != null && !string.IsNullOrEmpty(shapeLayer.BubbleSettings.ColorValuePath))
					{
						bubbleColorPropertyAccessor = new FastReflection();
						bubbleColorPropertyAccessor.SetPropertyName(shapeLayer.BubbleSettings.ColorValuePath, itemSource);
					}

					do
					{
						var index = this.AssignDataToSegments(enumerator.Current, primaryPropertyAccessor);
						// The bounds check skips matches whose DBF row has no segment, for example
						// when there are more DBF rows than shape records.
						if (index != -1 && this.Segments.Count > index)
						{
							var segment = Segments[index];
							segment.Data = enumerator.Current;
							segment.ShapeColorValue = shapeColorPropertyAccessor?.GetValue(enumerator.Current);

							if (shapeLayer.ShowDataLabels)
							{
								segment.SourceDataLabelText = dataLabelPropertyAccessor?.GetValue(enumerator.Current)?.ToString();
								UpdateDataLabel(segment, shapeLayer);
							}

							if (shapeLayer.ShowBubbles)
							{
								MapBubbleCollection.Add(index, new MapBubble() { Index = index, BubbleSize = Convert.ToDouble(bubbleSizePropertyAccessor?.GetValue(enumerator.Current)), BubbleColorValue = bubbleColorPropertyAccessor?.GetValue(enumerator.Current), MidPoint = segment.MidPoint });
							}
						}
					} while (enumerator.MoveNext());
				}
			}
		}

		/// <summary>
		/// Handles one new item. Its index is recorded even when it is -1. Adding a bubble
		/// recomputes the size range and every bubble's width, because the new value can move the
		/// minimum or the maximum, but only the new bubble's fill is recomputed.
		/// </summary>
		internal void AssignDataToSegment(object item, IShapeLayer shapeLayer)
		{ 
			var index = this.GetIndex(item, shapeLayer);
			this.ItemSourceIndexKeyValues.Add(item, index);

			if (index != -1 && this.Segments.Count > index)
			{
				var segment = Segments[index];
				segment.Data = item;
				segment.ShapeColorValue = this.GetShapeColor(item, shapeLayer);

				if (shapeLayer.ShowDataLabels)
				{
					segment.SourceDataLabelText = this.GetLabelText(item, shapeLayer);
					this.UpdateDataLabel(segment, shapeLayer);
				}

				if (shapeLayer.ShowBubbles)
				{
					this.MapBubbleCollection.Add(index, new MapBubble() { Index = index, BubbleSize = this.GetBubbleSize(item,shapeLayer), BubbleColorValue = this.GetBubbleColor(item,shapeLayer), MidPoint = segment.MidPoint });
					this.CalculateSizeRatio(shapeLayer);
					this.UpdateBubbleWidth(shapeLayer);
					this.UpdateBubbleFill(this.MapBubbleCollection[index], shapeLayer);
				}
			}
		}

		/// <summary>
		/// The new index comes from the item's current values. The reset and refill use the index
		/// still stored for the item before that mapping is replaced, so the segment the item used
		/// to occupy is cleared first.
		/// </summary>
		internal void UpdateDataToSegment(object item, IShapeLayer shapeLayer)
		{
			var index = this.GetIndex(item, shapeLayer);
			this.ResetMapSegment(item);
			this.FillMapSegment(item, shapeLayer);

			// A missing key removes no bubble.
			this.MapBubbleCollection.Remove(this.ItemSourceIndexKeyValues.TryGetValue(item, out int previousItem) ? previousItem : -1);
			this.ItemSourceIndexKeyValues.Remove(item);
			this.ItemSourceIndexKeyValues.Add(item, index);

			if (index != -1 && this.Segments.Count > index)
			{
				var segment = Segments[index];
				segment.Data = item;
				segment.ShapeColorValue = this.GetShapeColor(item, shapeLayer);

				if (shapeLayer.ShowDataLabels)
				{
					segment.SourceDataLabelText = this.GetLabelText(item, shapeLayer);
					this.UpdateDataLabel(segment, shapeLayer);
				}

				if (shapeLayer.ShowBubbles)
				{
					this.MapBubbleCollection.Add(index, new MapBubble() { Index = index, BubbleSize = this.GetBubbleSize(item, shapeLayer), BubbleColorValue = this.GetBubbleColor(item, shapeLayer), MidPoint = segment.MidPoint });
					this.CalculateSizeRatio(shapeLayer);
					this.UpdateBubbleWidth(shapeLayer);
					this.UpdateBubbleFill(this.MapBubbleCollection[index], shapeLayer);
				}
			}
		}

		/// <summary>
		/// Existing segment objects are reused and only missing ones are created, so references
		/// held in the selection and hover state still point at live segments. Surplus segments are
		/// removed first. Every path and midpoint is rebuilt from the current projection, so this
		/// runs again after the scale or translation changes. Bubbles with the same index follow
		/// their segment's new MidPoint.
		/// </summary>
		internal void CreateMapSegments()
		{
			if (this.shapeReader != null && this.Maps != null)
			{
				this.ClearUnUsedSegments(this.shapeReader.Records.Count);

				for (int i = 0; i < this.shapeReader.Records.Count; i++)
				{
					if (i < this.Segments.Count)
					{
						this.Segments[i].Path = this.CreateShapePath(this.shapeReader.Records[i]);
						this.Segments[i].MidPoint = this.FindMidPointOfPolygon(i, this.Segments[i]);
						this.Segments[i].IsInsideView = true;
					}
					else
					{
						MapSegment segment = new MapSegment();
						segment.Path = this.CreateShapePath(this.shapeReader.Records[i]);
						segment.MidPoint = this.FindMidPointOfPolygon(i, segment);
						segment.IsInsideView = true;
						this.Segments.Add(segment);
					}

					if (this.MapBubbleCollection.ContainsKey(i))
					{
						this.MapBubbleCollection[i].MidPoint = this.Segments[i].MidPoint;
						this.MapBubbleCollection[i].IsInsideView = true;
					}
				}
			}
		}

		/// <summary>
		/// Converts the centre of the plot area back to map coordinates, returned with X as
		/// longitude and Y as latitude.
		/// </summary>
		internal Point CalculateCenter()
		{
			Point center = new Point(this.Maps.PlotAreaBounds.Width / 2, this.Maps.PlotAreaBounds.Height / 2);
			return this.GetLatitudeLongitudeFromPoint(center);
		}

		/// <summary>
		/// First recentres the map: TransTransform becomes (plot size − (max + min) × scale) / 2,
		/// which puts the middle of the bounding box at the middle of the plot area. It then
		/// projects latLonPoint with that offset and shifts the result so the point lands on
		/// (currentX, currentY). Example: a point projecting to x 400 with currentX 300 gives an
		/// offset of 100, so the returned X is TransTransform.X − 100. The recentred TransTransform
		/// is stored, but the shifted result is only returned.
		/// </summary>
		internal Point CalculateTranslate(double currentX, double currentY, Point latLonPoint)
		{
			Point minPoint = this.GetMercatorPoint(this.BoundingBox.MinX, this.BoundingBox.MinY);
			Point maxPoint = this.GetMercatorPoint(this.BoundingBox.MaxX, this.BoundingBox.MaxY);
			this.TransTransform.X = (this.Maps.PlotAreaBounds.Width - ((maxPoint.X + minPoint.X) * this.ScaleFactor)) / 2;
			this.TransTransform.Y = (this.Maps.PlotAreaBounds.Height - ((maxPoint.Y + minPoint.Y) * this.ScaleFactor)) / 2;
			// The lat/long point is passed as X then Y, the same order ScreenPointFromLatLng
			// receives for record points.
			Point screenPoint = (Point)this.ScreenPointFromLatLng(latLonPoint.X, latLonPoint.Y);
			Point offset = new Point(screenPoint.X - currentX, screenPoint.Y - currentY);
			return new Point(this.TransTransform.X - offset.X, this.TransTransform.Y - offset.Y);
		}

		/// <summary>
		/// Maps is assigned even when it is null. The fit is chosen by aspect ratio: a shape
		/// relatively taller than the plot area fits its height, otherwise it fits its width.
		/// Example: a 200×100 shape in a 400×400 area has ratio 2, which is not below 1, so
		/// ScaleFactor = 400 / 200 = 2.
		/// </summary>
		internal void GetScaleFactor(IMaps maps, BoundingBox boundingBox)
		{
			this.Maps = maps;
			if (maps != null && maps.PlotArea != null)
			{
				Point minPoint = this.GetMercatorPoint(boundingBox.MinX, boundingBox.MinY);
				Point maxPoint = this.GetMercatorPoint(boundingBox.MaxX, boundingBox.MaxY);
				double shapeWidth = Math.Abs(maxPoint.X - minPoint.X);
				double shapeHeight = Math.Abs(maxPoint.Y - minPoint.Y);
				double shapeAspectRatio = shapeWidth / shapeHeight;
				double plotAreaAspectRatio = maps.PlotAreaBounds.Width / maps.PlotAreaBounds.Height;
				this.ScaleFactor = shapeAspectRatio < plotAreaAspectRatio ? maps.PlotAreaBounds.Height / shapeHeight : maps.PlotAreaBounds.Width / shapeWidth;
			}
		}

		internal IEnumerable? GetSource(IShapeLayer shapeLayer)
		{
			if (shapeLayer.DataSource is IEnumerable source)
			{
				return source;
			}

			return null;
		}

		/// <summary>
		/// Clears the item matches and all bubbles, then blanks the data fields of every segment.
		/// No index is passed, because the bubbles are already gone.
		/// </summary>
		internal void ResetMapSegments()
		{
			this.ItemSourceIndexKeyValues.Clear();
			this.MapBubbleCollection.Clear();
			foreach (var segment in this.Segments)
			{
				this.ResetMapSegment(segment);
			}
		}

		/// <summary>
		/// Uses the index stored for the item to blank that segment and to zero the bubble at the
		/// same index. The mapping itself is kept.
		/// </summary>
		internal void ResetMapSegment(object item)
		{
			this.ItemSourceIndexKeyValues.TryGetValue(item, out int index);
			if (index != -1)
			{
				this.ResetMapSegment(this.Segments[index], index);
			}
		}

		/// <summary>
		/// Recomputes the fill and label colour only for the segment stored for the item.
		/// </summary>
		internal void FillMapSegment(object item, IShapeLayer shapeLayer)
		{
			this.ItemSourceIndexKeyValues.TryGetValue(item, out int index);
			if (index != -1)
			{
				this.Segments[index].ShapeFill = shapeLayer.GetSegmentFill(this.Segments[index]);
				this.CustomizeLabelsForeground(this.Segments[index], shapeLayer);
			}
		}

		/// <summary>
		/// Re-reads colour values only for items already matched to a segment. Fills are not
		/// recomputed here, so callers follow with FillMapSegments.
		/// </summary>
		internal void AssignShapeColorValueToSegment(IShapeLayer shapeLayer)
		{
			if (this.ItemsSource == null || string.IsNullOrEmpty(shapeLayer.ShapeColorValuePath))
			{
				return;
			}

			if (this.ItemSourceIndexKeyValues != null)
			{
				var enumerator = this.ItemsSource.GetEnumerator();
				if (enumerator != null && enumerator.MoveNext())
				{
					var itemSource = enumerator.Current;
					FastReflection propertyAccessor = new FastReflection();
					propertyAccessor.SetPropertyName(shapeLayer.ShapeColorValuePath, itemSource);
					do
					{
						if (this.ItemSourceIndexKeyValues.TryGetValue(enumerator.Current, out var index) && index != -1)
						{
							this.Segments[index].ShapeColorValue = propertyAccessor.GetValue(enumerator.Current);
						}
					} while (enumerator.MoveNext());
				}
			}
		}

		/// <summary>
		/// Expects BubbleSettings to be set. The configured sizes are normalised into ActualMinSize
		/// and ActualMaxSize. The scan skips NaN sizes, which come from resets and failed parses.
		/// Example: sizes 10, NaN and 50 give MinValue 10 and MaxValue 50. With no valid size,
		/// MinValue stays double.MaxValue and MaxValue stays double.MinValue.
		/// </summary>
		internal void CalculateSizeRatio(IShapeLayer shapeLayer)
		{
			double minSize = shapeLayer.BubbleSettings.MinSize;
			double maxSize = shapeLayer.BubbleSettings.MaxSize;
			Utility.ValidateMinimumMaximumValue(ref minSize, ref maxSize);
			shapeLayer.BubbleSettings.ActualMinSize = minSize;
			shapeLayer.BubbleSettings.ActualMaxSize = maxSize;

			double maxValue = double.MinValue;
			double minValue = double.MaxValue;
			foreach (var bubble in this.MapBubbleCollection.Values)
			{
				if (!double.IsNaN(bubble.BubbleSize))
				{
					minValue = Math.Min(minValue, bubble.BubbleSize);
					maxValue = Math.Max(maxValue, bubble.BubbleSize);
				}
			}

			shapeLayer.BubbleSettings.MinValue = minValue;
			shapeLayer.BubbleSettings.MaxValue = maxValue;
		}

		/// <summary>
		/// Redraws only the main shape view. Sublayer views are handled separately by
		/// InvalidateMapSublayer.
		/// </summary>
		internal void InvalidateMapShape()
		{
			if (this.Maps != null && this.Maps.PlotArea != null)
			{
				this.Maps.PlotArea.MapRendererView?.InvalidateDrawable();
			}
		}

		internal void InvalidateMapBubbles()
		{
			if (this.Maps != null && this.Maps.PlotArea != null)
			{
				this.Maps.PlotArea.BubbleRendererView?.InvalidateDrawable();
			}
		}

		/// <summary>
		/// Refines the caller's flags for a tap. isCurrentSegment stays true only while the touch
		/// is still inside the last clicked segment and a segment is selected. A clicked segment or
		/// bubble the touch has left is forgotten. The bubble hit test uses a radius of half the
		/// bubble's width.
		/// </summary>
		internal void CheckCurrentElement(ref bool isCurrentSegment, ref bool isCurrentBubble, Syncfusion.Maui.Core.Internals.PointerEventArgs e)
		{
			if (this.CurrentClickedShapeSegment != null && this.CurrentClickedShapeSegment.Path != null)
			{
				isCurrentSegment = PathExtension.Contains(this.CurrentClickedShapeSegment.Path, (PointF)e.TouchPoint);
				if (!isCurrentSegment)
				{
					this.CurrentClickedShapeSegment = null;
				}

				if (isCurrentSegment && this.CurrentSelectedSegment == null)
				{
					isCurrentSegment = false;
				}
			}

			if (this.CurrentClickedBubble != null)
			{
				isCurrentBubble = this.IsPointInsideBubble((Point)this.CurrentClickedBubble.MidPoint, this.CurrentClickedBubble.BubbleWidth / 2, e.TouchPoint);
				if (!isCurrentBubble)
				{
					this.CurrentClickedBubble = null;
				}
			}
		}

		/// <summary>
		/// Handles a tap or click with selection enabled. Tapping the last selected segment again
		/// toggles its selection. Otherwise the segment under the point is selected, or toggled in
		/// Multiple mode. isInternallyUpdate is raised around each SelectedItems edit so the
		/// collection-change handler can tell these edits apart from user code.
		/// </summary>
		internal bool SelectionEnable(ref bool isCurrentSegment, IShapeLayer shapeLayer, Syncfusion.Maui.Core.Internals.PointerEventArgs e)
		{
			bool isSelectionChanged = false;
			if (this.CurrentSelectedSegment != null && this.CurrentSelectedSegment.Path != null)
			{
				// The last selected segment is toggled. The selection event is raised before
				// SelectedItems is edited.
				isCurrentSegment = PathExtension.Contains(this.CurrentSelectedSegment.Path, (PointF)e.TouchPoint);
				if (isCurrentSegment)
				{
					bool isSelected = !this.CurrentSelectedSegment.IsSelected;
					isSelectionChanged = this.SelectSegment(this.CurrentSelectedSegment, isSelected, shapeLayer, e.PointerDeviceType);
					this.RaiseOnShapeSelectionChanged(this.CurrentSelectedSegment, isSelected, shapeLayer);
					this.CurrentClickedShapeSegment = this.CurrentSelectedSegment;
					this.isInternallyUpdate = true;
					if (isSelected)
					{
						shapeLayer.SelectedItems.Add(this.CurrentSelectedSegment.Data);
						// Single mode does not use SelectedSegments, because
						// CurrentSelectedSegment alone tracks its selection.
						if (shapeLayer.SelectionMode == MapSelectionMode.Multiple)
						{
							this.SelectedSegments.Add(this.CurrentSelectedSegment);
						}
					}
					else
					{
						shapeLayer.SelectedItems.Remove(this.CurrentSelectedSegment.Data);
						this.SelectedSegments.Remove(this.CurrentSelectedSegment);
					}

					this.isInternallyUpdate = false;
				}
			}

			if (!isCurrentSegment)
			{
				// Only reached when the tap missed the current selected segment. Single mode stops
				// at the first hit, while Multiple mode keeps scanning the rest of the segments.
				foreach (var segment in this.Segments)
				{
					if (segment.Path != null && PathExtension.Contains(segment.Path, (PointF)e.TouchPoint) && this.CurrentSelectedSegment != segment)
					{
						this.CurrentClickedShapeSegment = segment;
						if (shapeLayer.SelectionMode == MapSelectionMode.Multiple)
						{
							bool isAlreadySelected = false;
							// In Multiple mode, tapping a segment that is already selected
							// deselects it and removes it from both SelectedSegments and
							// SelectedItems.
							foreach (var selectedSegment in this.SelectedSegments)
							{
								if (this.CurrentClickedShapeSegment == selectedSegment)
								{
									this.CurrentSelectedSegment = selectedSegment;
									isSelectionChanged = this.SelectSegment(this.CurrentSelectedSegment, false, shapeLayer, e.PointerDeviceType);
									this.RaiseOnShapeSelectionChanged(this.CurrentSelectedSegment, false, shapeLayer);
									this.SelectedSegments.Remove(selectedSegment);
									this.isInternallyUpdate = true;
									shapeLayer.SelectedItems.Remove(selectedSegment.Data);
									this.isInternallyUpdate = false;
									isAlreadySelected = true;
									break;
								}
							}

							if (!isAlreadySelected)
							{
								isSelectionChanged = this.SelectSegment(segment, true, shapeLayer, e.PointerDeviceType);
								this.RaiseOnShapeSelectionChanged(segment, true, shapeLayer);
								if (!this.SelectedSegments.Contains(segment))
								{
									this.SelectedSegments.Add(segment);
									this.isInternallyUpdate = true;
									shapeLayer.SelectedItems.Add(segment.Data);
									this.isInternallyUpdate = false;
								}
							}
						}
						else
						{
							// Single mode deselects the previous segment without raising an event
							// for it. Only the newly selected segment raises ShapeSelected.
							if (this.CurrentSelectedSegment != null)
							{
								isSelectionChanged = this.SelectSegment(this.CurrentSelectedSegment, false, shapeLayer, e.PointerDeviceType);
								this.isInternallyUpdate = true;
								shapeLayer.SelectedItems.Remove(this.CurrentSelectedSegment.Data);
								this.isInternallyUpdate = false;
							}

							this.isInternallyUpdate = true;
							shapeLayer.SelectedItems.Add(segment.Data);
							this.isInternallyUpdate = false;
							isSelectionChanged = this.SelectSegment(segment, true, shapeLayer, e.PointerDeviceType);
							this.RaiseOnShapeSelectionChanged(segment, true, shapeLayer);
							break;
						}
					}
				}
			}

			if (this.CheckShapeHasBubble(shapeLayer))
			{
				// Bubbles are tested in reverse enumeration order, and the first one hit becomes
				// the clicked bubble.
				for (int i = this.MapBubbleCollection.Count - 1; i >= 0; i--)
				{
					MapBubble bubble = this.MapBubbleCollection.ElementAt(i).Value;
					if (this.IsPointInsideBubble((Point)bubble.MidPoint, bubble.BubbleWidth / 2, e.TouchPoint))
					{
						this.CurrentClickedBubble = bubble;
						break;
					}
				}
			}

			return isSelectionChanged;
		}

		/// <summary>
		/// Without selection, the tap is only recorded. Every segment under the point is visited,
		/// so the last matching segment in Segments becomes the clicked one. Returns true when a
		/// shape was hit or the caller already flagged the current segment.
		/// </summary>
		internal bool SelectionDisable(ref bool isCurrentSegment, IShapeLayer shapeLayer, Syncfusion.Maui.Core.Internals.PointerEventArgs e)
		{
			bool isShapeClicked = false;
			if (!isCurrentSegment)
			{
				foreach (var segment in this.Segments)
				{
					if (segment.Path != null && PathExtension.Contains(segment.Path, (PointF)e.TouchPoint))
					{
						this.CurrentClickedShapeSegment = segment;
						isShapeClicked = true;
					}
				}
			}
			else
			{
				isShapeClicked = true;
			}

			if (this.CheckShapeHasBubble(shapeLayer))
			{
				for (int i = this.MapBubbleCollection.Count - 1; i >= 0; i--)
				{
					MapBubble bubble = this.MapBubbleCollection.ElementAt(i).Value;
					if (this.IsPointInsideBubble((Point)bubble.MidPoint, bubble.BubbleWidth / 2, e.TouchPoint))
					{
						this.CurrentClickedBubble = bubble;
						break;
					}
				}
			}

			return isShapeClicked;
		}

		/// <summary>
		/// Returns three flags: the pointer is still in the current hovered segment, a segment's
		/// hover state changed, and the pointer is inside a bubble that is already hovered. When
		/// the pointer is still in the current hovered segment, no other segment is scanned.
		/// Otherwise segments are scanned only when a hover style or shape tooltips are on, and the
		/// first segment under the pointer that is neither hovered nor selected takes the hover.
		/// </summary>
		internal (bool, bool, bool) OnPointerMoved(Syncfusion.Maui.Core.Internals.PointerEventArgs e, IShapeLayer shapeLayer)
		{
			bool isCurrentSegment = false;
			bool isHovered = false;
			bool isBubbleHovered = false;

			if (this.CurrentHoveredSegment != null && this.CurrentHoveredSegment.Path != null)
			{
				isCurrentSegment = PathExtension.Contains(this.CurrentHoveredSegment.Path, (PointF)e.TouchPoint);
				if (isCurrentSegment && !this.CurrentHoveredSegment.IsHovered)
				{
					isHovered = this.HoverSegment(this.CurrentHoveredSegment, true, shapeLayer);
				}
			}

			bool canHover = this.CheckShapeHasHoverEffect(shapeLayer) && !isCurrentSegment;
			if (canHover)
			{
				foreach (var segment in this.Segments)
				{
					if (segment.Path != null)
					{
						bool isInside = PathExtension.Contains(segment.Path, (PointF)e.TouchPoint);
						if (!segment.IsHovered && !segment.IsSelected && isInside)
						{
							isHovered = this.HoverSegment(segment, true, shapeLayer);
							canHover = false;
							break;
						}
					}
				}

				// The pointer is over no segment that can take the hover, for example empty space
				// or a selected segment, so the current hover is removed.
				if (canHover && this.CurrentHoveredSegment != null)
				{
					isHovered = this.HoverSegment(this.CurrentHoveredSegment, false, shapeLayer);
				}
			}

			if (this.CheckShapeHasBubble(shapeLayer))
			{
				for (int i = this.MapBubbleCollection.Count - 1; i >= 0; i--)
				{
					MapBubble bubble = this.MapBubbleCollection.ElementAt(i).Value;
					bool isInside = this.IsPointInsideBubble((Point)bubble.MidPoint, bubble.BubbleWidth / 2, e.TouchPoint);
					// A bubble that is already hovered and still under the pointer only sets the
					// returned flag.
					if (bubble.IsBubbleHovered && isInside)
					{
						isBubbleHovered = true;
					}

					// A hovered bubble the pointer has left is unhovered and the scan stops there,
					// so entering another bubble in the same move is handled on the next move
					// event.
					if (bubble.IsBubbleHovered && !isInside)
					{
						this.HoverBubble(bubble, false, shapeLayer);
						break;
					}

					if (isInside)
					{
						if (!bubble.IsBubbleHovered)
						{
							this.HoverBubble(bubble, true, shapeLayer);
						}

						break;
					}
				}
			}

			return (isCurrentSegment, isHovered, isBubbleHovered);
		}

		/// <summary>
		/// Clears both the previous and the current hover for bubbles and segments, and restyles
		/// each with its hover flag off. Each view is redrawn only when something in it was reset.
		/// </summary>
		internal void ResetHoveredSegments(IShapeLayer shapeLayer)
		{
			bool isSegmentReset = false;
			bool isBubbleReset = false;

			if (this.PreviousHoveredBubble != null)
			{
				this.PreviousHoveredBubble.IsBubbleHovered = false;
				// OldBubbleFill keeps the fill shown before the reset next to the recomputed one.
				this.PreviousHoveredBubble.OldBubbleFill = this.PreviousHoveredBubble.BubbleFill;
				this.PreviousHoveredBubble.BubbleFill = this.GetBubbleFill(this.PreviousHoveredBubble, shapeLayer);
				this.PreviousHoveredBubble = null;
				isBubbleReset = true;
			}

			if (this.CurrentHoveredBubble != null)
			{
				this.CurrentHoveredBubble.IsBubbleHovered = false;
				this.CurrentHoveredBubble.OldBubbleFill = this.CurrentHoveredBubble.BubbleFill;
				this.CurrentHoveredBubble.BubbleFill = this.GetBubbleFill(this.CurrentHoveredBubble, shapeLayer);
				this.CurrentHoveredBubble = null;
				isBubbleReset = true;
			}

			if (this.PreviousHoveredSegment != null)
			{
				this.PreviousHoveredSegment.IsHovered = false;
				this.CustomizeSegmentAppearance(this.PreviousHoveredSegment, shapeLayer);
				this.PreviousHoveredSegment = null;
				isSegmentReset = true;
			}

			if (this.CurrentHoveredSegment != null)
			{
				this.CurrentHoveredSegment.IsHovered = false;
				this.CustomizeSegmentAppearance(this.CurrentHoveredSegment, shapeLayer);
				this.CurrentHoveredSegment = null;
				isSegmentReset = true;
			}

			if (isSegmentReset)
			{
				this.InvalidateMapShape();
			}

			if (isBubbleReset)
			{
				this.InvalidateMapBubbles();
			}
		}

		/// <summary>
		/// A selected look takes precedence over a hovered look, which takes precedence over the
		/// normal look. Stroke thickness follows the same order and falls back to the normal
		/// thickness when the chosen value is NaN. When no explicit selected or hover brush is set,
		/// the stroke and fill are moved towards black with ColorLerp, using factor 0.5 for
		/// selected and 0.3 for hovered. Labels are recoloured last because their colour depends on
		/// the final fill.
		/// </summary>
		internal void CustomizeSegmentAppearance(MapSegment segment, IShapeLayer shapeLayer)
		{
			segment.ShapeStroke = shapeLayer.ShapeStroke;
			segment.ShapeStrokeThickness = segment.IsSelected ? shapeLayer.SelectedShapeStrokeThickness : segment.IsHovered ? shapeLayer.ShapeHoverStrokeThickness : shapeLayer.ShapeStrokeThickness;
			if (double.IsNaN(segment.ShapeStrokeThickness))
			{
				segment.ShapeStrokeThickness = shapeLayer.ShapeStrokeThickness;
			}

			segment.ShapeFill = shapeLayer.GetSegmentFill(segment);
			Color strokeColor = segment.ShapeStroke.ToColor();
			Color fillColor = segment.ShapeFill.ToColor();

			if (segment.IsSelected)
			{
				if (shapeLayer.SelectedShapeStroke == null)
				{
					segment.ShapeStroke = (Brush)Utility.ColorLerp(strokeColor, Colors.Black, 0.5f);
				}
				else
				{
					segment.ShapeStroke = shapeLayer.SelectedShapeStroke;
				}

				if (shapeLayer.SelectedShapeFill == null)
				{
					segment.ShapeFill = (Brush)Utility.ColorLerp(fillColor, Colors.Black, 0.5f);
				}
			}
			else if (segment.IsHovered)
			{
				if (shapeLayer.ShapeHoverStroke == null)
				{
					segment.ShapeStroke = (Brush)Utility.ColorLerp(strokeColor, Colors.Black, 0.3f);
				}
				else
				{
					segment.ShapeStroke = shapeLayer.ShapeHoverStroke;
				}

				if (shapeLayer.ShapeHoverFill == null)
				{
					segment.ShapeFill = (Brush)Utility.ColorLerp(fillColor, Colors.Black, 0.3f);
				}
			}

			// A transparent fill or stroke falls back to the layer's base brush, so the segment is
			// not left invisible.
			if (Colors.Transparent == segment.ShapeFill.ToColor())
			{
				segment.ShapeFill = shapeLayer.ShapeFill;
			}

			if (Colors.Transparent == segment.ShapeStroke.ToColor())
			{
				segment.ShapeStroke = shapeLayer.ShapeStroke;
			}

			if (shapeLayer.ShowDataLabels)
			{
				this.CustomizeLabelsForeground(segment, shapeLayer);
			}
		}

		/// <summary>
		/// Both tooltip kinds need PrimaryValuePath and ShapeDataField, because their content comes
		/// from the data item matched to the segment.
		/// </summary>
		internal bool CanShowTooltip(ActiveElement activeElement, IShapeLayer shapeLayer)
		{
			switch (activeElement)
			{
				case ActiveElement.Shape:
					return shapeLayer.ShowShapeTooltip && !string.IsNullOrEmpty(shapeLayer.PrimaryValuePath) && !string.IsNullOrEmpty(shapeLayer.ShapeDataField);
				case ActiveElement.Bubble:
					return shapeLayer.ShowBubbleTooltip && !string.IsNullOrEmpty(shapeLayer.PrimaryValuePath) && !string.IsNullOrEmpty(shapeLayer.ShapeDataField);
				default:
					return false;
			}
		}

		/// <summary>
		/// A bubble takes its data item from the segment at its index. The layer then fills in the
		/// rest of the tooltip details from the chosen settings.
		/// </summary>
		internal MapTooltipInfo GetTooltipInfo(ActiveElement activeElement, IShapeLayer shapeLayer, MapSegment? segment = null, MapBubble? bubble = null)
		{
			MapTooltipInfo tooltipInfo = new MapTooltipInfo();
			MapTooltipSettings? tooltipSettings = null;

			switch (activeElement)
			{
				case ActiveElement.Shape:
					if (segment != null)
					{
						tooltipInfo.DataItem = segment.Data;
					}

					tooltipSettings = shapeLayer.ShapeTooltipSettings;
					break;

				case ActiveElement.Bubble:
					if (bubble != null)
					{
						tooltipInfo.DataItem = this.Segments[bubble.Index].Data;
					}

					tooltipSettings = shapeLayer.BubbleTooltipSettings;
					break;
			}

			if (this.Maps != null)
			{
				tooltipInfo = this.Maps.Layer.SetTooltipInfo(tooltipInfo, tooltipSettings);
			}

			return tooltipInfo;
		}

		/// <summary>
		/// Clears IsSelected on every selected segment and restyles it. The Single-mode selection
		/// lives only in CurrentSelectedSegment, so it is handled separately. SelectedItems is not
		/// touched and no event is raised.
		/// </summary>
		internal void ResetMapSelectedShapes(IShapeLayer shapeLayer)
		{
			if (this.SelectedSegments != null)
			{
				foreach (var segment in this.SelectedSegments)
				{
					segment.IsSelected = false;
					this.CustomizeSegmentAppearance(segment, shapeLayer);
					this.CurrentSelectedSegment = null;
				}

				this.SelectedSegments.Clear();
			}

			if (this.CurrentSelectedSegment != null)
			{
				this.CurrentSelectedSegment.IsSelected = false;
				this.CustomizeSegmentAppearance(this.CurrentSelectedSegment, shapeLayer);
				this.CurrentSelectedSegment = null;
			}
		}

		/// <summary>
		/// Selects or deselects a segment by its data item. Items without a matched segment are
		/// ignored. A segment already in SelectedSegments is deselected. Otherwise Single mode
		/// first deselects the current segment, and Multiple mode adds the new one to
		/// SelectedSegments. The segment is marked selected only while SelectedItems is not empty.
		/// </summary>
		internal void SelectShape(object obj, IShapeLayer shapeLayer)
		{
			if (shapeLayer.EnableSelection)
			{
				int index = 0;
				bool hasIndex = obj != null && this.ItemSourceIndexKeyValues.TryGetValue(obj, out index);
				if (hasIndex && index != -1 && this.Segments.Count > index)
				{
					MapSegment segment = this.Segments[index];
					if (this.SelectedSegments.Contains(segment) && segment.IsSelected)
					{
						this.SelectSegment(segment, false, shapeLayer);
						this.RaiseOnShapeSelectionChanged(segment, false, shapeLayer);
						this.SelectedSegments.Remove(segment);
					}
					else
					{
						if (shapeLayer.SelectionMode == MapSelectionMode.Single && this.CurrentSelectedSegment != null)
						{
							this.SelectSegment(this.CurrentSelectedSegment, false, shapeLayer);
							this.RaiseOnShapeSelectionChanged(this.CurrentSelectedSegment, false, shapeLayer);
						}
						else if (shapeLayer.SelectionMode == MapSelectionMode.Multiple)
						{
							this.SelectedSegments.Add(segment);
						}

						if (shapeLayer.SelectedItems.Count > 0)
						{
							this.SelectSegment(segment, true, shapeLayer);
							this.RaiseOnShapeSelectionChanged(segment, true, shapeLayer);
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops all data-derived state. Setting DbfPrimaryValues to null makes the next
		/// GenerateLayer match the data again. The readers and the bounding box are kept.
		/// </summary>
		internal void Reset()
		{
			this.DbfPrimaryValues = null;
			this.ItemSourceIndexKeyValues.Clear();
			this.MapBubbleCollection.Clear();
			this.Segments.Clear();
			this.ResetSelectedAndHoveredItems();
		}

		/// <summary>
		/// Only a MapSource is read. Any other value, including null, keeps the current readers.
		/// </summary>
		internal void OnShapesSourcePropertyChanged(object newValue)
		{
			if (newValue is MapSource source)
			{
				this.ReadSourceData(source);
			}
		}

		/// <summary>
		/// Returns false when the plot area has no size yet, which tells the caller nothing was
		/// updated.
		/// </summary>
		internal bool OnShapeCustomizePropertiesChanged(IShapeLayer shapeLayer)
		{
			if (shapeLayer != null && shapeLayer.Maps != null && !shapeLayer.Maps.PlotAreaBounds.IsEmpty)
			{
				this.CustomizeSegmentsAppearance(shapeLayer);
				return true;
			}

			return false;
		}

		/// <summary>
		/// ItemsSource is updated before the size check, so a later GenerateLayer sees the new
		/// source. A null value clears the matches. Otherwise the data is matched again only when
		/// segments already exist. Returns false only when Maps is set and the plot area has no
		/// size yet.
		/// </summary>
		internal bool OnDataSourcePropertyChanged(IShapeLayer shapeLayer, object newValue)
		{
			this.ItemsSource = this.GetSource(shapeLayer);
			if (shapeLayer.Maps != null && shapeLayer.Maps.PlotAreaBounds.IsEmpty)
			{
				return false;
			}

			if (newValue == null)
			{
				this.ResetMapSegments();
			}
			else if (this.Segments.Count > 0)
			{
				this.AssignDataToSegments(shapeLayer);
			}

			this.FillMapSegments(shapeLayer);
			if (shapeLayer.BubbleSettings != null && shapeLayer.ShowBubbles)
			{
				this.CalculateSizeRatio(shapeLayer);
				this.CreateBubbles(shapeLayer);
			}

			return true;
		}

		/// <summary>
		/// An empty or null path clears every colour value. Otherwise the values are read again.
		/// Fills and appearance are then recomputed to match.
		/// </summary>
		internal bool OnShapeColorValuePathPropertyChanged(IShapeLayer shapeLayer, object newValue)
		{
			if (shapeLayer == null || shapeLayer.Maps == null || shapeLayer.Maps.PlotAreaBounds.IsEmpty)
			{
				return false;
			}

			if (newValue == null || string.IsNullOrEmpty(newValue.ToString()))
			{
				foreach (var segment in this.Segments)
				{
					segment.ShapeColorValue = null;
				}
			}
			else
			{
				this.AssignShapeColorValueToSegment(shapeLayer);
			}

			this.FillMapSegments(shapeLayer);
			this.CustomizeSegmentsAppearance(shapeLayer);
			return true;
		}

		/// <summary>
		/// Returns false while no segments exist, leaving the matching to GenerateLayer. An empty
		/// or null path clears the matches, and any other path matches the data again.
		/// </summary>
		internal bool OnPrimaryValuePathPropertyChanged(IShapeLayer shapeLayer, object newValue)
		{
			if (shapeLayer != null && shapeLayer.Maps != null && !shapeLayer.Maps.PlotAreaBounds.IsEmpty)
			{
				if (this.Segments.Count == 0)
				{
					return false;
				}

				if (newValue == null || string.IsNullOrEmpty(newValue.ToString()))
				{
					this.ResetMapSegments();
				}
				else
				{
					this.AssignDataToSegments(shapeLayer);
				}

				this.FillMapSegments(shapeLayer);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Turning labels on fills in and colours the text. Turning them off leaves the text in
		/// place, and DrawLabels checks ShowDataLabels before drawing.
		/// </summary>
		internal bool OnShowDataLabelsPropertyChanged(IShapeLayer shapeLayer, object newValue)
		{
			if (shapeLayer != null && shapeLayer.Maps != null && !shapeLayer.Maps.PlotAreaBounds.IsEmpty)
			{
				if ((bool)newValue)
				{
					this.AssignDataLabelTextToSegment(shapeLayer);
					this.CustomizeLabelsForeground(shapeLayer);
				}

				return true;
			}

			return false;
		}

		internal bool OnShowBubblesPropertyChanged(IShapeLayer shapeLayer, object newValue)
		{
			if (shapeLayer != null && shapeLayer.Maps != null && !shapeLayer.Maps.PlotAreaBounds.IsEmpty)
			{
				if (shapeLayer.BubbleSettings != null)
				{
					// Zero for both MinValue and MaxValue is taken to mean the bubble data has
					// never been gathered, so colours and sizes are read from the items first.
					// The fills are refreshed either way.
					if ((bool)newValue && shapeLayer.BubbleSettings.MaxValue == 0 && shapeLayer.BubbleSettings.MinValue == 0)
					{
						this.AssignBubbleColorValue(shapeLayer);
						this.AssignBubbleSize(shapeLayer);
					}

					// Fills and widths are recomputed whether bubbles were turned on or off.
					this.UpdateBubbleFill(shapeLayer);

					this.UpdateBubbleWidth(shapeLayer);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Any exception gives a null stream. Because the return awaits inside the using block, the
		/// HttpClient is disposed only after the stream request completes.
		/// </summary>
		private  async Task<Stream> ReadJsonFromWeb(Uri uri)
		{
			Stream? responseBody = null;
			try
			{
				using (var httpClient = new HttpClient())
				{
					// Get stream from URL
					return await StreamExt.GetURIStream(uri, httpClient: httpClient).ConfigureAwait(false);
				}
			}
			catch
			{
				return responseBody;
			}
		}

		/// <summary>
		/// Copies the header box field by field into the existing BoundingBox object, so references
		/// to that object stay valid.
		/// </summary>
		private void CalculateBoundingBox()
		{
			if (this.shapeReader != null)
			{
				this.BoundingBox.MinX = this.shapeReader.Header.BoundingBox.MinX;
				this.BoundingBox.MaxX = this.shapeReader.Header.BoundingBox.MaxX;
				this.BoundingBox.MinY = this.shapeReader.Header.BoundingBox.MinY;
				this.BoundingBox.MaxY = this.shapeReader.Header.BoundingBox.MaxY;
			}
		}

		/// <summary>
		/// Each segment gets its own copy of the label style, so a per-segment text colour does not
		/// change the layer's shared style. When no text colour is configured, black or white is
		/// chosen from the segment's fill.
		/// </summary>
		internal void CustomizeLabelsForeground(MapSegment segment, IShapeLayer shapeLayer)
		{
			if (shapeLayer.DataLabelSettings != null && shapeLayer.ShowDataLabels && !string.IsNullOrEmpty(shapeLayer.DataLabelSettings.DataLabelPath))
			{
				if (shapeLayer.DataLabelSettings?.DataLabelStyle != null)
				{
					segment.DataLabelStyle = new MapLabelStyle()
					{
						FontAttributes = shapeLayer.DataLabelSettings.DataLabelStyle.FontAttributes,
						FontFamily = shapeLayer.DataLabelSettings.DataLabelStyle.FontFamily,
						FontSize = shapeLayer.DataLabelSettings.DataLabelStyle.FontSize,
						TextColor = shapeLayer.DataLabelSettings.DataLabelStyle.TextColor
					};
				}
				else
				{
					segment.DataLabelStyle = new MapLabelStyle();
				}

				if (shapeLayer.DataLabelSettings?.DataLabelStyle == null || shapeLayer.DataLabelSettings.DataLabelStyle.TextColor == null)
				{
					segment.DataLabelStyle.TextColor = this.GetLuminanceColor(segment.ShapeFill);
				}
			}
		}
		
		/// <summary>
		/// Removes at the fixed index recordsCount, once for each surplus segment, because each
		/// removal shifts the later segments down. Example: with 10 segments and 7 records, index 7
		/// is removed three times.
		/// </summary>
		private void ClearUnUsedSegments(int recordsCount)
		{
			if(this.Segments.Count > recordsCount)
			{
				for (int i = this.Segments.Count, j = recordsCount; j < i; j++)
				{
					this.Segments.RemoveAt(recordsCount);
				}
			}
		}

		/// <summary>
		/// Trimming always starts from SourceDataLabelText, so retrimming never works on text that
		/// is already cut.
		/// </summary>
		private void UpdateDataLabel(MapSegment segment, IShapeLayer shapeLayer)
		{
			segment.DataLabelText = GetTrimmedLabelValue(segment.SourceDataLabelText, segment, shapeLayer);
		}

		/// <summary>
		/// Without a size path the bubbles keep their current width and fill.
		/// </summary>
		private void CreateBubbles(IShapeLayer shapeLayer)
		{
			if (shapeLayer.BubbleSettings == null || string.IsNullOrEmpty(shapeLayer.BubbleSettings.SizeValuePath))
			{
				return;
			}

			foreach (var bubble in this.MapBubbleCollection.Values)
			{
				CreateBubble(bubble, shapeLayer);
			}
		}

		private void UpdateBubbleFill(MapBubble bubble, IShapeLayer shapeLayer)
		{
			bubble.BubbleFill = this.GetBubbleFill(bubble, shapeLayer);
		}

		/// <summary>
		/// Parts holds the point indexes where each part starts. Those points begin a new subpath
		/// with MoveTo, and all other points use LineTo. Example: 8 points with Parts 0 and 4 give
		/// subpaths 0–3 and 4–7. Close is called once after the last point, and not for a PolyLine.
		/// </summary>
		private PathF CreateShapePath(ShapeRecord record)
		{
			PathF path = new PathF();
			for (int i = 0; i < record.Points.Count; i++)
			{
				PointF screenPointF = ScreenPointFromLatLng(record.Points[i].X, record.Points[i].Y);
				if (record.Parts.Contains(i))
				{
					path.MoveTo(screenPointF.X, screenPointF.Y);
				}
				else
				{
					path.LineTo(screenPointF.X, screenPointF.Y);
				}
			}

			if (record.Points.Count > 0 && record.ShapeType != MapShapeType.PolyLine)
			{
				path.Close();
			}
			return path;
		}

		/// <summary>
		/// Returns (0, 0) when Maps is null. Otherwise applies Web Mercator normalised to 0..1,
		/// scales by 512 for tile layout or by the smaller side of the plot area, and clamps.
		/// Example: longitude 0 and latitude 0 with size 400 give (200, 200). Latitude 90 makes the
		/// log infinite, so y is clamped to 0.
		/// </summary>
		internal Point GetMercatorPoint(double latitude, double longitude)
		{
			Point mercatorPoint = new();
			if (this.Maps != null)
			{
				// Swaps the two arguments, so the first argument is used as longitude and the
				// second as latitude. Callers pass bounding-box X then Y.
				var temp_LON = latitude;
				latitude = longitude;
				longitude = temp_LON;

				mercatorPoint.X = (longitude + 180) / 360;
				double sinLatitude = Math.Sin(latitude * Math.PI / 180);
				mercatorPoint.Y = 0.5 - (Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI));
				double size = this.LayoutType == LayoutType.Tile ? 512 : Math.Min(this.Maps.PlotAreaBounds.Width, this.Maps.PlotAreaBounds.Height);
				mercatorPoint.X = Math.Clamp(mercatorPoint.X * size, 0, size);
				mercatorPoint.Y = Math.Clamp(mercatorPoint.Y * size, 0, size);
			}
			return mercatorPoint;
		}

		/// <summary>
		/// Measures from the box's MinX and from its MaxY, so the top-left of the box maps to (0,
		/// 0) and y grows downwards. Example: MinX 10 and MaxY 50 turn (15, 40) into (5, 10).
		/// </summary>
		internal Point GetCartesianPoint(double latitude, double longitude)
		{
			float x = (float)Math.Abs(latitude - this.BoundingBox.MinX);
			float y = (float)Math.Abs(this.BoundingBox.MaxY - longitude);
			return new Point(x, y);
		}

		/// <summary>
		/// Mappings are checked in collection order and the first match wins, while mappings with a
		/// null Color are skipped. An equal mapping compares string forms exactly. A range mapping
		/// parses the value with double.TryParse in the current culture and includes both ends.
		/// Example: 42 against a range of 0 to 50 matches. No match returns a transparent brush,
		/// which callers treat as unmapped. The value must not be null, and both callers check it.
		/// </summary>
		internal Brush GetMappingColor(object value, ObservableCollection<ColorMapping> colorMappings)
		{
			foreach (ColorMapping item in colorMappings)
			{
				if (item.Color != null)
				{
					if (item is EqualColorMapping mapping && (mapping.Value == value.ToString()))
					{
						return new SolidColorBrush(item.Color);
					}
					else if (item is RangeColorMapping colorMap && double.TryParse(value.ToString(), out double val) && colorMap.From <= val && colorMap.To >= val)
					{
						return new SolidColorBrush(item.Color);
					}
				}
			}
			return new SolidColorBrush(Colors.Transparent);
		}

		/// <summary>
		/// Blanks the data-derived fields of the segment. When an index is given, the bubble there
		/// is kept but gets width 0, no colour value and a NaN size, which CalculateSizeRatio then
		/// ignores.
		/// </summary>
		private void ResetMapSegment(MapSegment segment, int? index = default)
		{
			if (segment != null)
			{
				segment.Data = null;
				segment.ShapeColorValue = null;
				segment.DataLabelStyle = null;
				segment.DataLabelText = string.Empty;
				segment.SourceDataLabelText = string.Empty;

				if (index.HasValue && this.MapBubbleCollection.ContainsKey(index.Value))
				{
					var bubble = this.MapBubbleCollection[index.Value];
					bubble.BubbleWidth = 0;
					bubble.BubbleColorValue = null;
					bubble.BubbleSize = double.NaN;
				}
			}
		}

		/// <summary>
		/// Sets up a fresh accessor for this one item and returns the position of the first DBF
		/// value equal to the string form of its primary value. Example: DBF values A, B, C and a
		/// primary value of B give 1. With no DBF values, or no match, it returns -1.
		/// </summary>
		private int GetIndex(object item, IShapeLayer shapeLayer)
		{
			if (this.DbfPrimaryValues != null && this.DbfPrimaryValues.Any())
			{
				FastReflection primaryPropertyAccessor = new FastReflection();
				primaryPropertyAccessor.SetPropertyName(shapeLayer.PrimaryValuePath, item);
				var primaryValue = primaryPropertyAccessor.GetValue(item);

				if (primaryValue != null && this.DbfPrimaryValues.Contains(primaryValue.ToString()))
				{
					return this.DbfPrimaryValues.ToList().IndexOf(primaryValue.ToString());
				}
			}

			return -1;
		}

		private object? GetShapeColor(object item, IShapeLayer shapeLayer)
		{
			if (!string.IsNullOrEmpty(shapeLayer.ShapeColorValuePath))
			{
				var shapeColorPropertyAccessor = new FastReflection();
				shapeColorPropertyAccessor.SetPropertyName(shapeLayer.ShapeColorValuePath, item);
				return shapeColorPropertyAccessor.GetValue(item);
			}

			return null;
		}

		/// <summary>
		/// Trim and Hide both go through TrimmedLabel using the segment's width, and None returns
		/// the full label. With no label settings, or any other mode, the result is an empty
		/// string, so nothing is drawn.
		/// </summary>
		private string? GetTrimmedLabelValue(string? label, MapSegment segment, IShapeLayer shapeLayer)
		{
			if (shapeLayer.DataLabelSettings != null)
			{
				if (shapeLayer.DataLabelSettings.OverflowMode == MapLabelOverflowMode.Trim || shapeLayer.DataLabelSettings.OverflowMode == MapLabelOverflowMode.Hide)
				{
					return TrimmedLabel(label, (float)(segment.SegmentSize.Width), shapeLayer);
				}
				else if (shapeLayer.DataLabelSettings.OverflowMode == MapLabelOverflowMode.None)
				{
					return label;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns an empty string, not null, when no label path is set.
		/// </summary>
		private string? GetLabelText(object item, IShapeLayer shapeLayer)
		{
			if (shapeLayer.DataLabelSettings != null && !string.IsNullOrEmpty(shapeLayer.DataLabelSettings.DataLabelPath))
			{
				FastReflection dataLabelPropertyAccessor = new FastReflection();
				dataLabelPropertyAccessor.SetPropertyName(shapeLayer.DataLabelSettings.DataLabelPath, item);
				return dataLabelPropertyAccessor.GetValue(item)?.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// For a record with several parts, only the part with the largest absolute area is used,
		/// so the label point sits on the biggest piece. The centroid is computed with the
		/// signed-area formula on projected screen points: Cx = Σ(xᵢ + xᵢ₊₁)·crossᵢ / 6A. Example:
		/// the square (0,0), (10,0), (10,10), (0,10) has A = 100 and centroid (5, 5). SegmentSize
		/// is derived from the same part.
		/// </summary>
		private PointF FindMidPointOfPolygon(int index, MapSegment segment)
		{
			double sum = 0;
			double area = 0d;
			double totalArea = 0d;
			if (this.shapeReader != null)
			{
				int min = 0, max = shapeReader.Records[index].Points.Count;
				if (shapeReader.Records[index].Parts.Count > 1)
				{
					var parts = shapeReader.Records[index].Parts;
					var points = shapeReader.Records[index].Points;

					List<object> values = new List<object>();
					for (int i = 0; i <= parts.Count - 1; i++)
					{
						List<Point> polygon;
						if (i == parts.Count - 1)
						{
							// The last part's range stops one point short of the end of the
							// points.
							polygon = points.GetRange(parts[i], points.Count - 1 - parts[i]);
						}
						else
						{
							polygon = points.GetRange(parts[i], parts[i + 1] - parts[i]);
						}

						values.Add(this.PolygonArea(polygon));
					}
					// Ties in area go to the earliest part.
					var maxIndex = values.IndexOf(values.Max());
					if ((maxIndex + 1) == parts.Count)
					{
						min = parts[maxIndex];
						max = points.Count;
					}
					else
					{
						min = parts[maxIndex];
						max = parts[maxIndex + 1];
					}
				}

				// The final edge wraps from the last point of the range back to its first, which
				// closes the ring.
				for (int i = min; i <= max - 1; i++)
				{
					Point startPoint = (Point)ScreenPointFromLatLng(shapeReader.Records[index].Points[i].X, shapeReader.Records[index].Points[i].Y);
					Point endPoint;
					if (i == max - 1)
					{
						endPoint = (Point)ScreenPointFromLatLng(shapeReader.Records[index].Points[min].X, shapeReader.Records[index].Points[min].Y);
					}
					else
					{
						endPoint = (Point)ScreenPointFromLatLng(shapeReader.Records[index].Points[i + 1].X, shapeReader.Records[index].Points[i + 1].Y);
					}
					sum += (startPoint.X * endPoint.Y) - (endPoint.X * startPoint.Y);
					totalArea += (startPoint.X + endPoint.X) * ((startPoint.X * endPoint.Y) - (endPoint.X * startPoint.Y));
					area += (startPoint.Y + endPoint.Y) * ((startPoint.X * endPoint.Y) - (endPoint.X * startPoint.Y));
				}
				// Halving gives the signed area, and both centroid sums are divided by 6A. A part
				// with zero area makes these divisions give infinity or NaN.
				sum = sum / 2;
				totalArea = (1.0 / (6.0 * sum)) * totalArea;
				area = (1.0 / (6.0 * sum)) * area;
				this.FindShapeBounds(totalArea, area, min, max, shapeReader.Records[index], segment);
			}
			return new PointF((float)totalArea,(float)area);
		}

		/// <summary>
		/// Uses the shoelace formula with wraparound and returns the absolute value. Example: the
		/// triangle (0,0), (4,0), (0,3) gives 6. The result is boxed to fit the list that collects
		/// part areas.
		/// </summary>
		private object PolygonArea(List<Point> polygon)
		{
			int i, j;
			double area = 0;
			for (i = 0; i < polygon.Count; i++)
			{
				j = (i + 1) % polygon.Count;

				area += polygon[i].X * polygon[j].Y;
				area -= polygon[i].Y * polygon[j].X;
			}

			area /= 2;
			return (area < 0 ? -area : area);
		}

		/// <summary>
		/// Sorts the part's projected points into the regions around the centroid (x, y). Each of
		/// the eight candidates starts at (0, 0) and is replaced by a point in its region that lies
		/// nearer the centroid along one axis. The width is northPoint.X − eastPoint.X. The height
		/// is neSidePoint.Y − seSidePoint.Y plus a quarter of that. TrimmedLabel fits labels into
		/// this width.
		/// </summary>
		private void FindShapeBounds(double x, double y, int min, int max, ShapeRecord record, MapSegment segment)
		{
			Point northPoint = new Point(0, 0);
			Point southPoint = new Point(0, 0);
			Point westPoint = new Point(0, 0);
			Point eastPoint = new Point(0, 0);
			Point nwSidePoint = new Point(0, 0);
			Point neSidePoint = new Point(0, 0);
			Point swSidePoint = new Point(0, 0);
			Point seSidePoint = new Point(0, 0);
			for (int i = min; i <= max - 1; i++)
			{
				Point currPoint = (Point)ScreenPointFromLatLng(record.Points[i].X, record.Points[i].Y);
				if (currPoint.Y > y)
				{
					if (currPoint.X < x)
					{
						if (x - currPoint.X < x - nwSidePoint.X)
						{
							nwSidePoint = currPoint;
						}
					}
					else if (currPoint.X > x)
					{
						if (neSidePoint.X == 0 || currPoint.X - x < neSidePoint.X - x)
						{
							neSidePoint = currPoint;
						}
					}
				}
				else
				{
					if (currPoint.X < x)
					{
						if (x - currPoint.X < x - swSidePoint.X)
						{
							swSidePoint = currPoint;
						}
					}
					else if (currPoint.X > x)
					{
						if (seSidePoint.X == 0 || currPoint.X - x < seSidePoint.X - x)
						{
							seSidePoint = currPoint;
						}
					}
				}

				if (currPoint.X > x)
				{
					if (currPoint.Y < y)
					{
						if (y - currPoint.Y < y - northPoint.Y)
						{
							northPoint = currPoint;
						}
					}
					else if (currPoint.Y > y)
					{
						if (southPoint.Y == 0 || currPoint.Y - y < southPoint.Y - y)
						{
							southPoint = currPoint;
						}
					}
				}
				else
				{
					if (currPoint.Y < y)
					{
						if (y - currPoint.Y < y - westPoint.Y)
						{
							westPoint = currPoint;
						}
					}
					else if (currPoint.Y > y)
					{
						if (eastPoint.Y == 0 || currPoint.Y - y < eastPoint.Y - y)
						{
							eastPoint = currPoint;
						}
					}
				}
			}
			segment.SegmentSize = new Size(northPoint.X - eastPoint.X ,neSidePoint.Y-seSidePoint.Y + ((neSidePoint.Y - seSidePoint.Y) / 4));
		}

		/// <summary>
		/// A label narrower than the shape is kept. In Trim mode, each pass drops the last
		/// character while the text plus "..." is too wide. Once it fits, the shortened text plus
		/// "..." is recorded, and later passes record the same value. Example: 9 characters 10 wide
		/// each, "..." 15 wide, and a shape 50 wide give 3 characters plus "..." (30 + 15 ≤ 50). If
		/// nothing fits, the result is empty. Hide mode returns an empty string when the label does
		/// not fit.
		/// </summary>
		private string? TrimmedLabel(string label, float shapeWidth, IShapeLayer shapeLayer)
		{
			Size EstimatedWidth = label.Measure(shapeLayer.DataLabelSettings.DataLabelStyle);
			string trimmedText = string.Empty;

			if (EstimatedWidth.Width < shapeWidth)
			{
				trimmedText = label;
			}
			else if (shapeLayer.DataLabelSettings.OverflowMode == MapLabelOverflowMode.Trim)
			{
				var virtualText = label;
				for (int j = label.Length; j > 0; j--)
				{
					var virtualSymbol = "...";
					var virtualSize = virtualSymbol.Measure(shapeLayer.DataLabelSettings.DataLabelStyle);
					if (EstimatedWidth.Width + virtualSize.Width > shapeWidth)
					{
						virtualText = label.Remove(j - 1);
						EstimatedWidth = virtualText.Measure(shapeLayer.DataLabelSettings.DataLabelStyle);
					}
					else
					{
						trimmedText = virtualText + virtualSymbol;
					}
				}
			}
			else
			{
				return string.Empty;
			}

			return trimmedText;
		}

		/// <summary>
		/// Computes 0.299R + 0.587G + 0.114B on 0..1 components and rounds it. A result of 1 gives
		/// black text and 0 gives white. Example: yellow (1, 1, 0) gives 0.886, which rounds to 1,
		/// so black. Blue gives 0.114, which rounds to 0, so white. Decimal Math.Round rounds
		/// exactly 0.5 to the even number 0, giving white. A null brush or colour gives black.
		/// </summary>
		private Color GetLuminanceColor(Brush? interior)
		{
			if (interior == null)
			{
				return Colors.Black;
			}

			Color color = interior.ToColor();
			if (color != null)
			{
				decimal luminance = (Math.Round((decimal)(color.Red * 299 + color.Green * 587 + color.Blue * 114) / 1000));
				return luminance >= 1 ? Colors.Black : Colors.White;
			}

			return Colors.Black;
		}

		/// <summary>
		/// Parses the string form of the value in the current culture. No size path or an
		/// unparsable value gives NaN, which CalculateSizeRatio skips.
		/// </summary>
		private double GetBubbleSize(object item, IShapeLayer shapeLayer)
		{
			if (shapeLayer.BubbleSettings != null && !string.IsNullOrEmpty(shapeLayer.BubbleSettings.SizeValuePath))
			{
				FastReflection bubbleSizePropertyAccessor = new FastReflection();
				bubbleSizePropertyAccessor.SetPropertyName(shapeLayer.BubbleSettings.SizeValuePath, item);
				bool result = double.TryParse(bubbleSizePropertyAccessor.GetValue(item)?.ToString(), out double bubbleSize);
				if (result)
				{
					return bubbleSize;
				}
			}

			return double.NaN;
		}

		private object? GetBubbleColor(object item, IShapeLayer shapeLayer)
		{
			if (shapeLayer.BubbleSettings != null && !string.IsNullOrEmpty(shapeLayer.BubbleSettings.ColorValuePath))
			{
				FastReflection bubbleColorPropertyAccessor = new FastReflection();
				bubbleColorPropertyAccessor.SetPropertyName(shapeLayer.BubbleSettings.ColorValuePath, item);
				return bubbleColorPropertyAccessor.GetValue(item);
			}

			return null;
		}

		/// <summary>
		/// A bubble that is not hovered, has a colour value and belongs to a segment with data uses
		/// that value. A Color becomes a solid brush, and a SolidColorBrush is used as it is. Any
		/// other value goes through the colour mappings, where a transparent result counts as no
		/// match. A hovered bubble uses HoverFill, or else its current fill moved 30% towards
		/// black. Everything else gets the settings' Fill. bubble.Index must be a valid index into
		/// Segments.
		/// </summary>
		internal Brush? GetBubbleFill(MapBubble bubble, IShapeLayer shapeLayer)
		{
			if (Segments[bubble.Index].Data != null && bubble.BubbleColorValue != null && !bubble.IsBubbleHovered)
			{
				var valueType = bubble.BubbleColorValue;

				if (valueType.GetType() == typeof(Color))
				{
					return new SolidColorBrush((Color)valueType);
				}
				else if (valueType.GetType() == typeof(SolidColorBrush))
				{
					return (SolidColorBrush)valueType;
				}
				else if (shapeLayer.BubbleSettings.ColorMappings != null && valueType != null)
				{
					var color = this.GetMappingColor(valueType, shapeLayer.BubbleSettings.ColorMappings);
					if (color != null)
					{
						if (!color.Equals(new SolidColorBrush(Colors.Transparent)))
						{
							return color;
						}
					}
				}
			}
			else if (bubble.IsBubbleHovered)
			{
				return shapeLayer.BubbleSettings.HoverFill ?? (Brush?)Utility.ColorLerp(bubble.BubbleFill.ToColor(), Color.FromArgb("#000"), 0.3f);
			}

			return shapeLayer.BubbleSettings.Fill;
		}

		/// <summary>
		/// Maps a data value linearly from [MinValue, MaxValue] onto [ActualMinSize,
		/// ActualMaxSize]. Example: values 10..50 with sizes 3..10 give a value of 30 the ratio 0.5
		/// and a width of 6.5; equal values (one bubble, or all of one size) take ActualMaxSize.
		/// NaN is returned when either configured size is not positive, and DrawBubble then skips
		/// the bubble.
		/// </summary>
		private float GetBubbleSize(double bubbleSize, IShapeLayer shapeLayer)
		{
			if (shapeLayer.BubbleSettings != null && shapeLayer.BubbleSettings.MinSize > 0 && shapeLayer.BubbleSettings.MaxSize > 0)
			{
				double ratio = shapeLayer.BubbleSettings.MaxValue == shapeLayer.BubbleSettings.MinValue ? 1 : (bubbleSize - shapeLayer.BubbleSettings.MinValue) / (shapeLayer.BubbleSettings.MaxValue - shapeLayer.BubbleSettings.MinValue);
				return (float)((ratio * (shapeLayer.BubbleSettings.ActualMaxSize - shapeLayer.BubbleSettings.ActualMinSize)) + shapeLayer.BubbleSettings.ActualMinSize);
			}

			return float.NaN;
		}

		/// <summary>
		/// Compares squared distances and includes the edge. Example: centre (0, 0) with radius 5
		/// counts (3, 4) as inside, since 25 ≤ 25. A NaN radius gives false.
		/// </summary>
		internal bool IsPointInsideBubble(Point center, float radius, Point point)
		{
			if (Math.Pow((point.X - center.X), 2) + Math.Pow((point.Y - center.Y), 2) <= Math.Pow(radius, 2))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The width is set before the fill.
		/// </summary>
		private void CreateBubble(MapBubble bubble, IShapeLayer shapeLayer)
		{
			bubble.BubbleWidth = this.GetBubbleSize(bubble.BubbleSize, shapeLayer);
			bubble.BubbleFill = this.GetBubbleFill(bubble, shapeLayer);
		}

		/// <summary>
		/// Reads only files packaged with the app, and a missing file reads nothing. A JSON file
		/// fills both readers through ReadJsonFile. A .shp file is read, and then the .dbf name
		/// made by text replacement is opened if that file exists too. Extensions are compared
		/// exactly, so a different case matches neither branch.
		/// </summary>
		private async Task ReadFileSource(ShapeReader shapeReader, string fileName, DBFReader dBFReader)
		{
			if (System.IO.Path.GetExtension(fileName) == ".json")
			{
				if (await FileSystem.AppPackageFileExistsAsync(fileName))
				{
					using Stream fileStream = await FileSystem.OpenAppPackageFileAsync(fileName);
					if (fileStream != null)
					{
						shapeReader.ReadJsonFile(fileStream, dBFReader);
					}
				}
			}
			else if (System.IO.Path.GetExtension(fileName) == ".shp")
			{
				if (await FileSystem.AppPackageFileExistsAsync(fileName))
				{
					using (Stream fileStream = await FileSystem.OpenAppPackageFileAsync(fileName))
					{
						if (fileStream != null)
						{
							shapeReader.ReadFromStream(fileStream);
						}

						fileName = fileName.Replace(".shp", ".dbf");
						if (await FileSystem.AppPackageFileExistsAsync(fileName))
						{
							using Stream dataFileStream = await FileSystem.OpenAppPackageFileAsync(fileName);
							if (dataFileStream != null)
							{
								dBFReader.ReadFromStream(dataFileStream);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The item's index is recorded only when DBF values exist, and -1 is recorded when nothing
		/// matched. Without DBF values it returns -1 and records nothing. An item already present
		/// makes the Add throw.
		/// </summary>
		private int AssignDataToSegments(object item, FastReflection? primaryPropertyAccessor)
		{
			var the_index = -1;
			var primaryValue = primaryPropertyAccessor?.GetValue(item);
			if (this.DbfPrimaryValues != null && this.DbfPrimaryValues.Any())
			{
				if (primaryValue != null && DbfPrimaryValues.Contains(primaryValue.ToString()))
				{
					the_index = this.DbfPrimaryValues.ToList().IndexOf(primaryValue.ToString());
				}

				this.ItemSourceIndexKeyValues.Add(item, the_index);
			}

			return the_index;
		}

		/// <summary>
		/// Tests the record's raw points against a rectangle whose start corner has the smallest X
		/// and the largest Y. Returns true at the first point inside. Example: start (0, 10) and
		/// end (10, 0) accept (5, 5).
		/// </summary>
		private bool IsInsideView(Point startPoint, Point endPoint, ShapeRecord record)
		{
			if (record.Points.Count > 0)
			{
				for (int j = 0; j < record.Points.Count; j++)
				{
					Point point = record.Points[j];
					if (point.X >= startPoint.X && point.Y <= startPoint.Y && point.X <= endPoint.X && point.Y >= endPoint.Y)
					{
						return true;
					}
				}
			}

			return false;
		}

		internal Point GetLatitudeLongitudeFromPoint(Point point)
		{
			Point latlng = new();
			// The map's side length is multiplied by ScaleFactor so it matches the scaled map on
			// screen. The offset is removed and the point is clamped to that area before being
			// normalised. Example: a size of 400, scale 1, no offset and point (200, 200) give x =
			// 0 and y = 0, which is latitude 0 and longitude 0. The result holds longitude in X
			// and latitude in Y.
			double size = this.LayoutType == LayoutType.Tile ? 512 : Math.Min(this.Maps.PlotAreaBounds.Width, this.Maps.PlotAreaBounds.Height);
			size *= this.ScaleFactor;
			double x = MinMax(point.X - this.TransTransform.X, 0.0, size - 1) / size - 0.5;
			double y = 0.5 - (MinMax(point.Y - this.TransTransform.Y, 0.0, size - 1) / size);
			// Inverse Mercator: a normalised y of 0 maps to latitude 0, and positive values map
			// to the north.
			double latitude = 90.0 - 360.0 * Math.Atan(Math.Exp(-y * 2.0 * Math.PI)) / Math.PI;
			// x runs from -0.5 to 0.5, so longitude spans -180 to 180. Example: the horizontal
			// middle of the map gives longitude 0.
			double longitude = 360.0 * x;
			latlng.X = (float)longitude;
			latlng.Y = (float)latitude;
			return latlng;
		}

		private static double MinMax(double value, double minValue, double maxValue)
		{
			return Math.Min(Math.Max(value, minValue), maxValue);
		}

		/// <summary>
		/// Follows the same rules as the bubble fill without the hover case. A Color or
		/// SolidColorBrush value is used directly, and other values go through the colour mappings.
		/// A transparent mapping result, or no data, falls back to ShapeFill.
		/// </summary>
		internal Brush GetSegmentFill(MapSegment segment, IShapeLayer shapeLayer)
		{
			if (segment.Data != null && segment.ShapeColorValue != null)
			{
				var value = segment.ShapeColorValue;
				if (value.GetType() == typeof(Color))
				{
					return new SolidColorBrush((Color)value);
				}
				else if (value.GetType() == typeof(SolidColorBrush))
				{
					return (SolidColorBrush)value;
				}
				else if (shapeLayer.ColorMappings != null && value != null)
				{
					var color = this.GetMappingColor(value, shapeLayer.ColorMappings);
					if (color != null)
					{
						if (color.Equals(new SolidColorBrush(Colors.Transparent)))
						{
							return shapeLayer.ShapeFill;
						}
						return color;
					}
				}
			}

			return shapeLayer.ShapeFill;
		}

		/// <summary>
		/// Always reports a change. The old fill and stroke are saved before restyling. Selecting
		/// with a mouse clears both hover states, so the selected look is not mixed with a hover
		/// look. Deselecting with a mouse makes the segment the current hovered segment, since the
		/// pointer is still over it. When a selected fill or stroke is set, a "shape" animation
		/// runs from 0 to 1 over 150 ms in 16 ms steps, and it is not started again while it is
		/// already running. Otherwise both views are redrawn straight away.
		/// </summary>
		private bool SelectSegment(MapSegment segment, bool isSelected, IShapeLayer shapeLayer, PointerDeviceType? pointerDeviceType = null)
		{ 
			bool isSelectionChanged = false;
			segment.IsSelected = isSelected;
			segment.IsHovered = false;
			segment.OldShapeFill = segment.ShapeFill;
			segment.OldShapeStroke = segment.ShapeStroke;
			if (isSelected)
			{
				isSelectionChanged = true;
				this.CurrentSelectedSegment = segment;
				if (pointerDeviceType == PointerDeviceType.Mouse)
				{
					if (this.PreviousHoveredSegment != null)
					{
						this.PreviousHoveredSegment.IsHovered = false;
						this.CustomizeSegmentAppearance(this.PreviousHoveredSegment, shapeLayer);
						this.PreviousHoveredSegment = null;
					}
					if (this.CurrentHoveredSegment != null)
					{
						this.CurrentHoveredSegment.IsHovered = false;
						this.CustomizeSegmentAppearance(this.CurrentHoveredSegment, shapeLayer);
						this.CurrentHoveredSegment = null;
					}
				}
			}
			else
			{
				isSelectionChanged = true;
				PreviousSelectedSegment = segment;

				if (pointerDeviceType == PointerDeviceType.Mouse)
				{
					this.CurrentHoveredSegment = segment;
					this.CurrentHoveredSegment.IsHovered = true;
				}
			}
			this.CustomizeSegmentAppearance(segment, shapeLayer);
			if (Colors.Transparent != shapeLayer.SelectedShapeFill.ToColor() || Colors.Transparent != shapeLayer.SelectedShapeStroke.ToColor())
			{
				MapRenderer mapView = this.Maps.PlotArea.MapRendererView;
				if (!mapView.AnimationIsRunning("shape"))
				{
					mapView.Animate(
						"shape",
						new System.Action<double>(this.OnAnimationUpdate),
						0,
						1,
						16,
						150,
						Easing.SinInOut,
						this.OnSelectionAnimationFinished);
				}
			}
			else
			{
				this.InvalidateMapShape();
				this.Maps?.PlotArea?.SubShapeLayerRendererView?.InvalidateDrawable();
			}

			return isSelectionChanged;
		}

		/// <summary>
		/// The event is raised with this helper as the sender.
		/// </summary>
		private void RaiseOnShapeSelectionChanged(MapSegment segment, bool isSelected, IShapeLayer shapeLayer)
		{
			shapeLayer.ShapeSelected?.Invoke(this, new ShapeSelectedEventArgs()
			{
				SelectedStatus = isSelected,
				SelectedItem = segment.Data
			});
		}

		/// <summary>
		/// Selected segments are left alone and return false. On entering, the old current hover
		/// becomes the previous hover and is restyled unhovered. On leaving, the segment becomes
		/// the previous hover and the current hover is cleared. A "HoverShape" animation runs over
		/// 250 ms when a hover fill or stroke is set. Returns true only when a hover starts.
		/// </summary>
		private bool HoverSegment(MapSegment segment, bool isSegmentHovers, IShapeLayer shapeLayer)
		{
			bool isHovered=false;
			if (!segment.IsSelected)
			{
				segment.IsHovered = isSegmentHovers;
				segment.OldShapeStroke = segment.ShapeStroke;
				segment.OldShapeFill = segment.ShapeFill;
				this.CustomizeSegmentAppearance(segment, shapeLayer);
				if (isSegmentHovers)
				{
					isHovered = true;
					if (this.CurrentHoveredSegment != null)
					{
						this.PreviousHoveredSegment = CurrentHoveredSegment;
						this.PreviousHoveredSegment.IsHovered = false;
						this.PreviousHoveredSegment.OldShapeStroke = this.PreviousHoveredSegment.ShapeStroke;
						this.PreviousHoveredSegment.OldShapeFill = this.PreviousHoveredSegment.ShapeFill;
						this.CustomizeSegmentAppearance(this.PreviousHoveredSegment, shapeLayer);
						this.PreviousSelectedSegment = null;
					}
					this.CurrentHoveredSegment = segment;
				}
				else
				{
					this.PreviousHoveredSegment = segment;
					if (this.CurrentHoveredSegment != null)
					{
						CurrentHoveredSegment.IsHovered = false;
						this.CurrentHoveredSegment.OldShapeStroke = this.CurrentHoveredSegment.ShapeStroke;
						this.CurrentHoveredSegment.OldShapeFill = this.CurrentHoveredSegment.ShapeFill;
						this.CustomizeSegmentAppearance(this.CurrentHoveredSegment, shapeLayer);
						this.CurrentHoveredSegment = null;
					}
				}
				if (Colors.Transparent != shapeLayer.ShapeHoverFill.ToColor() || Colors.Transparent != shapeLayer.ShapeHoverStroke.ToColor())
				{
					MapRenderer mapView = this.Maps.PlotArea.MapRendererView;
					if (!mapView.AnimationIsRunning("HoverShape"))
					{
						mapView.Animate(
							"HoverShape",
							new System.Action<double>(this.OnAnimationUpdate),
							0,
							1,
							16,
							250,
							Easing.SinInOut,
							this.OnHoverAnimationFinished);
					}
				}
				else
				{
					this.InvalidateMapShape();
					this.Maps?.PlotArea?.SubShapeLayerRendererView?.InvalidateDrawable();
				} 
			}

			return isHovered;
		}

		/// <summary>
		/// Starting a hover first clears the earlier hover flags. The "HoverBubble" animation then
		/// runs from BubbleSettings.Opacity, or 1 when that is NaN, down to 0.3. Ending a hover
		/// runs "StopHoverBubble" from 0.3 back to that opacity, but only when BubbleSettings is
		/// set. Each animation is started only when it is not already running.
		/// </summary>
		private void HoverBubble(MapBubble bubble, bool isBubbleHovers, IShapeLayer shapeLayer)
		{
			if (isBubbleHovers)
			{
				if (this.PreviousHoveredBubble != null)
				{
					PreviousHoveredBubble.IsBubbleHovered = false;
				}

				if (this.CurrentHoveredBubble != null)
				{
					this.CurrentHoveredBubble.IsBubbleHovered = false;
					this.CurrentHoveredBubble.BubbleFill = this.GetBubbleFill(CurrentHoveredBubble, shapeLayer);
				}
			}

			bubble.IsBubbleHovered = isBubbleHovers;
			bubble.OldBubbleFill = bubble.BubbleFill;
			bubble.BubbleFill = this.GetBubbleFill(bubble, shapeLayer);

			double from = 1;
			double to = 0.3;

			var mapBubbleView = this.Maps.PlotArea.BubbleRendererView;

			if (isBubbleHovers)
			{
				this.CurrentHoveredBubble = bubble;

				if (shapeLayer.BubbleSettings != null)
				{
					if (!double.IsNaN(shapeLayer.BubbleSettings.Opacity))
					{
						from = shapeLayer.BubbleSettings.Opacity;
					}
				}

				if (!mapBubbleView.AnimationIsRunning("HoverBubble"))
				{
					mapBubbleView.Animate(
						"HoverBubble",
						new System.Action<double>(this.OnAnimationBubbleUpdate),
						from,
						to,
						16,
						250,
						Easing.SinInOut,
						this.OnHoverBubbleAnimationFinished);
				}
			}
			else
			{
				if (this.CurrentHoveredBubble != null)
				{
					this.CurrentHoveredBubble.IsBubbleHovered = false;
					this.CurrentHoveredBubble.BubbleFill = this.GetBubbleFill(this.CurrentHoveredBubble, shapeLayer);
					this.CurrentHoveredBubble = null;
				}

				this.PreviousHoveredBubble = bubble;

				if (shapeLayer.BubbleSettings != null)
				{
					if (!double.IsNaN(shapeLayer.BubbleSettings.Opacity))
					{
						to = shapeLayer.BubbleSettings.Opacity;
					}

					from = 0.3;
					if (!mapBubbleView.AnimationIsRunning("StopHoverBubble"))
					{
						mapBubbleView.Animate(
							"StopHoverBubble",
							new System.Action<double>(this.OnAnimationBubbleResetUpdate),
							from,
							to,
							16,
							250,
							Easing.SinInOut,
							this.OnHoverBubbleResetAnimationFinished);
					}
				}
			}
		}

		/// <summary>
		/// Stores the progress boxed as float and redraws the main and sublayer shape views on each
		/// tick.
		/// </summary>
		private void OnAnimationUpdate(double value)
		{
			this.AnimationValue = (float)value;
			
			this.InvalidateMapShape();
			this.Maps?.PlotArea?.SubShapeLayerRendererView?.InvalidateDrawable();
		}

		private void OnAnimationBubbleUpdate(double value)
		{
			this.AnimationBubbleValue = (float)value;
			this.InvalidateMapBubbles();
			this.Maps?.PlotArea?.SublayerBubbleRendererView?.InvalidateDrawable();
		}

		/// <summary>
		/// Redraws only the main bubble view, not the sublayer bubble view.
		/// </summary>
		private void OnAnimationBubbleResetUpdate(double value)
		{
			this.AnimationBubbleResetValue = (float)value;
			this.InvalidateMapBubbles();
		}

		/// <summary>
		/// Stops the named animation, clears the progress value, and forgets the segment that was
		/// deselected.
		/// </summary>
		private void OnSelectionAnimationFinished(double value, bool isCompleted)
		{
			if (this.Maps != null && (this.Maps.PlotArea != null))
			{
				this.Maps.PlotArea.MapRendererView.AbortAnimation("shape");
				this.AnimationValue = null;
				this.PreviousSelectedSegment = null;
			}
		}

		/// <summary>
		/// Stops the hover animation, clears the progress value, and forgets the segment whose
		/// hover ended.
		/// </summary>
		private void OnHoverAnimationFinished(double value, bool isCompleted)
		{
			if (this.Maps != null && (this.Maps.PlotArea != null))
			{
				this.Maps.PlotArea.MapRendererView.AbortAnimation("HoverShape");
				this.AnimationValue = null;
				this.PreviousHoveredSegment = null;
			}
		}

		private void OnHoverBubbleAnimationFinished(double value, bool isCompleted)
		{
			if (this.Maps != null && (this.Maps.PlotArea != null))
			{
				this.Maps.PlotArea.BubbleRendererView.AbortAnimation("HoverBubble");
			}
		}

		private void OnHoverBubbleResetAnimationFinished(double value, bool isCompleted)
		{
			if (this.Maps != null && (this.Maps.PlotArea != null))
			{
				this.Maps.PlotArea.BubbleRendererView.AbortAnimation("StopHoverBubble");
				this.PreviousHoveredBubble = null;
			}
		}

		/// <summary>
		/// Hover tracking is needed when any hover fill, stroke or positive thickness is set. With
		/// none of these it is needed only when shape tooltips are on. The test !(thickness &gt; 0)
		/// also treats a NaN thickness as unset.
		/// </summary>
		private bool CheckShapeHasHoverEffect(IShapeLayer shapeLayer)
		{
			if (shapeLayer.ShapeHoverFill.ToColor() == Colors.Transparent && shapeLayer.ShapeHoverStroke.ToColor() == Colors.Transparent && !(shapeLayer.ShapeHoverStrokeThickness > 0))
			{
				return shapeLayer.ShowShapeTooltip;
			}

			return true;
		}

		/// <summary>
		/// Clears hover and selection tracking. CurrentClickedShapeSegment and CurrentClickedBubble
		/// are left as they are.
		/// </summary>
		private void ResetSelectedAndHoveredItems()
		{
			this.PreviousHoveredSegment = null;
			this.CurrentHoveredSegment = null;
			this.PreviousSelectedSegment = null;
			this.CurrentSelectedSegment = null;
			this.PreviousHoveredBubble = null;
			this.CurrentHoveredBubble = null;
			this.SelectedSegments.Clear();
		}
		#endregion
	}
}
