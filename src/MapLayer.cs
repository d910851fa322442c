#nullable disable

using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Graphics.Internals;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the look and feel of the map visual object.
    /// </summary>
    public abstract class MapLayer : Element, IThemeElement
    {
        #region BindableProperties - Public

        /// <summary>
        /// Identifies the <see cref="MarkerTooltipSettings"/> bindable property.
        /// </summary>
        /// <value>
        /// It represents the <see cref="BindableProperty"/> instance using which the <see cref="MarkerTooltipSettings"/> can be set
        /// to the <see cref="MarkerTooltipSettings"/> property of <see cref="MapLayer"/>.
        /// </value>
        public static readonly BindableProperty MarkerTooltipSettingsProperty = BindableProperty.Create(
            nameof(MarkerTooltipSettings),
            typeof(MapTooltipSettings),
            typeof(MapLayer),
            default,
            BindingMode.OneWay,
            propertyChanged: OnMarkerTooltipSettingsChanged,
            defaultValueCreator: _ => new MapTooltipSettings());

        /// <summary>
        /// Identifies the <see cref="MarkersProperty"/> bindable property.
        /// </summary>
        /// <value>
        /// It represents the <see cref="BindableProperty"/> instance using which the <see cref="Markers"/> can be set
        /// to the <see cref="Markers"/> property of <see cref="MapLayer"/>.
        /// </value>
        public static readonly BindableProperty MarkersProperty = BindableProperty.Create(
            nameof(Markers),
            typeof(IEnumerable<MapMarker>),
            typeof(MapLayer),
            propertyChanged: OnMarkersPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="MarkerTemplateProperty"/> bindable property.
        /// </summary>
        /// <value>
        /// It represents the <see cref="BindableProperty"/> instance using which the <see cref="MarkerTemplate"/> can be set
        /// to the <see cref="MarkerTemplate"/> property of <see cref="MapLayer"/>.
        /// </value>
        public static readonly BindableProperty MarkerTemplateProperty = BindableProperty.Create(
            nameof(MarkerTemplate),
            typeof(DataTemplate),
            typeof(MapLayer),
            propertyChanged: OnMarkerTemplatePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ShowMarkerTooltipProperty"/> bindable property.
        /// </summary>
        /// <value>
        /// It represents the <see cref="BindableProperty"/> instance using which the <see cref="ShowMarkerTooltipProperty"/> can be set
        /// to the <see cref="ShowMarkerTooltip"/> property of <see cref="MapLayer"/>.
        /// </value>
        public static readonly BindableProperty ShowMarkerTooltipProperty = BindableProperty.Create(
            nameof(ShowMarkerTooltip),
            typeof(bool),
            typeof(MapLayer),
            false,
            propertyChanged: OnShowTooltipPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="MarkerTooltipTemplateProperty"/> bindable property.
        /// </summary>
        /// <value>
        /// It represents the <see cref="BindableProperty"/> instance using which the <see cref="MarkerTooltipTemplateProperty"/> can be set
        /// to the <see cref="MarkerTooltipTemplate"/> property of <see cref="MapLayer"/>.
        /// </value>
        public static readonly BindableProperty MarkerTooltipTemplateProperty = BindableProperty.Create(
            nameof(MarkerTooltipTemplate),
            typeof(DataTemplate),
            typeof(MapLayer),
            propertyChanged: OnTooltipTemplatePropertyChanged);

        /// <summary>
        /// Identifies the <see cref="SublayersProperty"/> bindable property.
        /// </summary>
        /// <value>
        /// It represents the <see cref="BindableProperty"/> instance using which the <see cref="Sublayers"/> can be set
        /// to the <see cref="Sublayers"/> property of <see cref="MapLayer"/>.
        /// </value>
        public static readonly BindableProperty SublayersProperty = BindableProperty.Create(
            nameof(Sublayers),
            typeof(ObservableCollection<MapSublayer>),
            typeof(MapLayer),
            propertyChanged: OnSublayerPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="ZoomPanBehavior"/> bindable property.
        /// </summary>
        /// <value>
        /// It represents the <see cref="BindableProperty"/> instance using which the <see cref="ZoomPanBehavior"/> can be set
        /// to the <see cref="ZoomPanBehavior"/> property of <see cref="MapLayer"/>.
        /// </value>
        public static readonly BindableProperty ZoomPanBehaviorProperty = BindableProperty.Create(
            nameof(ZoomPanBehavior),
            typeof(MapZoomPanBehavior),
            typeof(MapLayer),
            propertyChanged: OnZoomPanBehaviorPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="EnableZoomingAnimation"/> bindable property.
        /// </summary>
        /// <value>
        /// It represents the <see cref="BindableProperty"/> instance using which the <see cref="EnableZoomingAnimation"/> can be set
        /// to the <see cref="EnableZoomingAnimation"/> property of <see cref="MapLayer"/>.
        /// </value>
        public static readonly BindableProperty EnableZoomingAnimationProperty = BindableProperty.Create(
            nameof(EnableZoomingAnimation),
            typeof(bool),
            typeof(MapLayer),
            true);

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a marker is selected on the <see cref="SfMaps"/>.
        /// </summary>
        public event EventHandler<MarkerSelectedEventArgs> MarkerSelected;

        /// <summary>
        /// Occurs when zoom level is changing.
        /// </summary>
        public event EventHandler<ZoomLevelChangingEventArgs> ZoomLevelChanging;

        /// <summary>
        /// Occurs when panning is started, when it is completed, or while panning is in progress.
        /// </summary>
        public event EventHandler<PanningEventArgs> Panning;

        /// <summary>
        /// Occurs when tap gesture is performed in this map layer.
        /// </summary>
        public event EventHandler<TappedEventArgs> Tapped;

        /// <summary>
        /// Occurs when a zoom or a pan moves what the centre of the map shows.
        /// </summary>
        public event EventHandler<CenterChangedEventArgs> CenterChanged;

        #endregion

        #region Internals

        internal IMaps? Maps { get; set; }
        internal AbsoluteLayout? MapTooltipLayout { get; set; }
        internal SfTooltip? MapTooltip { get; set; }
        internal ActiveElement PreviousActiveElement { get; set; }
        internal MapMarker? currentInteractedMarker;
        internal ShapeHelper ShapeHelper { get; set; }
        internal bool IsZoomLevelChangedInternally { get; set; }
        internal bool PivotIsLatLng { get; set; }
        internal bool IsDoubleTapped { get; set; }
        internal AbsoluteLayout? ElementLayout { get; set; }

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Gets or sets the collection of markers that should be rendered in this map layer.
        /// </summary>
        public IEnumerable<MapMarker>? Markers
        {
            get => (IEnumerable<MapMarker>?)GetValue(MarkersProperty);
            set => SetValue(MarkersProperty, value);
        }

        /// <summary>
        /// Gets or sets the template for the marker. You can also use <see cref="DataTemplateSelector"/>
        /// to customize the marker view based on its data.
        /// </summary>
        public DataTemplate? MarkerTemplate
        {
            get => (DataTemplate?)GetValue(MarkerTemplateProperty);
            set => SetValue(MarkerTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether tooltip can be displayed for marker.
        ///  The default value is <c>false</c>.
        /// </summary>
        public bool ShowMarkerTooltip
        {
            get => (bool)GetValue(ShowMarkerTooltipProperty);
            set => SetValue(ShowMarkerTooltipProperty, value);
        }

        /// <summary>
        /// Gets or sets the template to customize the marker tooltip view. You can also use <see cref="DataTemplateSelector"/>
        /// to customize the marker tooltip view based on its data.
        /// </summary>
        public DataTemplate? MarkerTooltipTemplate
        {
            get => (DataTemplate?)GetValue(MarkerTooltipTemplateProperty);
            set => SetValue(MarkerTooltipTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets the customization options for the marker tooltips.
        /// </summary>
        public MapTooltipSettings MarkerTooltipSettings
        {
            get => (MapTooltipSettings)GetValue(MarkerTooltipSettingsProperty);
            set => SetValue(MarkerTooltipSettingsProperty, value);
        }

        /// <summary>
        /// Gets or sets the sublayers for the map.
        /// </summary>
        public ObservableCollection<MapSublayer> Sublayers
        {
            get { return (ObservableCollection<MapSublayer>)GetValue(SublayersProperty); }
            set { SetValue(SublayersProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable the zoom in and zoom out animation in the maps control.
        /// This property is true by default.
        /// </summary>
        /// <value>
        /// True if animate on zoom; otherwise, false.
        /// </value>
        public bool EnableZoomingAnimation
        {
            get { return (bool)GetValue(EnableZoomingAnimationProperty); }
            set { SetValue(EnableZoomingAnimationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="MapZoomPanBehavior"/> to perform programmatic panning and zooming operations.
        /// </summary>
        public MapZoomPanBehavior ZoomPanBehavior
        {
            get { return (MapZoomPanBehavior)GetValue(ZoomPanBehaviorProperty); }
            set { SetValue(ZoomPanBehaviorProperty, value); }
        }

        #endregion

        #endregion

        #region Constructor

        public MapLayer()
        {
            // Theme resources are loaded first, so the default property values created below can
            // resolve theme keys.
            this.InitializeThemeResources("SfMapsTheme");
            Markers = new ObservableCollection<MapMarker>();
            Sublayers = new ObservableCollection<MapSublayer>();
            // ZIndex 5 keeps the tooltip layout above the marker and element layouts in the plot
            // area.
            MapTooltipLayout = new AbsoluteLayout() { ZIndex = 5 };
            this.ShapeHelper = new ShapeHelper();
            this.ElementLayout = new AbsoluteLayout();
        }

        #endregion

        #region Methods

        #region Internals

        /// <summary>
        /// Updates the sublayers of the given layer.
        /// </summary>
        /// <param name="layer">Accept the layer whose sublayers need to be updated.</param>
        internal abstract void UpdateSublayers(MapLayer layer);

        /// <summary>
        /// Invalidates the sublayers.
        /// </summary>
        internal abstract void InvalidateMapSublayer();

        /// <summary>
        /// Generates the given sublayer.
        /// </summary>
        /// <param name="sublayer">Accept the sublayer to generate.</param>
        internal abstract void GenerateSublayer(MapSublayer sublayer);

        /// <summary>
        /// Converts the latitude and longitude to a screen point.
        /// </summary>
        /// <param name="latitude">Accept the latitude value.</param>
        /// <param name="longitude">Accept the longitude value.</param>
        /// <returns>Returns the screen point.</returns>
        internal abstract PointF ScreenPointFromLatLng(double latitude, double longitude);

        /// <summary>
        /// Updates the position of the given marker.
        /// </summary>
        /// <param name="marker">Accept the marker to update.</param>
        internal abstract void UpdateMarkerPosition(MapMarker marker);

        /// <summary>
        /// Gets the scaled position of the given point.
        /// </summary>
        /// <param name="point">Accept the point to scale.</param>
        /// <returns>Returns the scaled point.</returns>
        internal abstract PointF GetScalePosition(PointF point);

        internal virtual bool CanRemoveTooltipLayout()
        {
            return false;
        }

        internal virtual bool CanAddTooltipLayout()
        {
            return false;
        }
        /// <summary>
        /// Triggers when touch listener triggered in <see cref="MapLayer"/>.
        /// </summary>
        /// <param name="e">Accept the values of <see cref="PointerEventArgs"/>.</param>
        /// <param name="isTouchHandled">Accept the value whether touch actions needs to be handled in this method.</param>
        internal virtual void OnTouchListener(PointerEventArgs e, ref bool isTouchHandled)
        {
            // Touch listener called in MapLayer.
        }

        internal virtual Point GetPoint(double latitude, double longitude)
        {
            return new Point(0, 0);
        }

        internal virtual void ShowTooltip(ActiveElement activeElement, Point touchPoint, bool isSameElement, MapSegment? segment = null, MapBubble? bubble = null)
        {
            // ShowTooltip called in MapLayer.
        }

        #region Tooltip

        internal virtual View? GetTooltipView(ActiveElement activeElement, MapTooltipInfo tooltipInfo, MapSegment? segment = null, MapBubble? bubble = null)
        {
            return null;
        }

        internal virtual MapTooltipInfo GetTooltipInfo(ActiveElement activeElement, MapSegment? segment = null, MapBubble? bubble = null)
        {
            return null;
        }

        internal void OnShowTooltipChanged(bool newValue)
        {
            if (Maps != null && Maps.PlotArea != null && !Maps.PlotAreaBounds.IsEmpty)
            {
                // Resetting the previous element forces the next tooltip to rebuild its content
                // instead of only moving.
                PreviousActiveElement = ActiveElement.None;
                if (newValue)
                {
                    AddTooltipLayout();
                }
                else if (!CanRemoveTooltipLayout() && MapTooltipLayout!.Parent != null)
                {
                    // The tooltip layout is removed only when a derived layer does not need it for
                    // other elements. This base layer always allows removal.
                    Maps.PlotArea.Remove(MapTooltipLayout);
                }
            }
        }

        internal void OnTooltipTemplateChanged()
        {
            PreviousActiveElement = ActiveElement.None;
        }

        internal void AddTooltipLayout()
        {
            // The tooltip layout is added only once, and only after the plot area has been
            // measured.
            if (Maps != null && Maps.PlotArea != null && !Maps.PlotAreaBounds.IsEmpty && CanAddTooltipLayout() && MapTooltipLayout!.Parent == null)
            {
                Maps.PlotArea.Add(MapTooltipLayout);
            }
        }

        internal void InvalidateMapElements()
        {
            if (Maps != null && Maps.PlotArea != null)
            {
                Maps.PlotArea.ElementRendererView?.InvalidateDrawable();
            }
        }

        /// <summary>
        /// Draws the marker icons when no marker template is set.
        /// </summary>
        /// <param name="canvas">Accept the canvas to draw on.</param>
        internal void DrawMarkers(ICanvas canvas)
        {
            canvas.SaveState();
            // Icons are drawn only when there is no MarkerTemplate. Templated markers render
            // through the element layout views instead.
            if (Markers != null && MarkerTemplate == null)
            {
                foreach (var marker in Markers)
                {
                    if (marker.Path != null && marker.IsInsideView)
                    {
                        canvas.StrokeColor = Utility.ToColor(marker.IconStroke);
                        canvas.StrokeSize = (float)marker.IconStrokeThickness;
                        // The fill brush is sized to the path bounds, so gradients stretch across
                        // each icon.
                        canvas.SetFillPaint((Paint)marker.IconFill, marker.Path.Bounds);
                        canvas.FillPath(marker.Path);
                        canvas.DrawPath(marker.Path);
                    }
                }
            }

            canvas.RestoreState();
        }

        internal void GenerateMarkers()
        {
            if (Markers != null)
            {
                if (Markers.Any() && ElementLayout!.Parent == null)
                {
                    if (Maps != null && Maps.PlotArea != null)
                    {
                        Maps.PlotArea.Add(ElementLayout);
                    }
                }

                foreach (var marker in Markers)
                {
                    UpdateMarkerPosition(marker);
                }
            }
        }

        /// <summary>
        /// Gets the path of the marker icon based on its icon type.
        /// </summary>
        /// <param name="point">Accept the center point of the icon.</param>
        /// <param name="marker">Accept the marker.</param>
        /// <param name="width">Accept the icon width.</param>
        /// <param name="height">Accept the icon height.</param>
        /// <returns>Returns the icon path.</returns>
        internal static PathF GetMarkerIconPath(PointF point, MapMarker marker, float width, float height)
        {
            PathF path = new PathF();
            float halfWidth = width / 2;
            float halfHeight = height / 2;
            if (marker.IconType == MapIconType.Circle)
            {
                // Equal sides use a circle with a radius of half the width, and unequal sides use
                // a bounding ellipse. The path is left empty for any other icon type.
                if (width == height)
                {
                    path.AppendCircle(point.X, point.Y, halfWidth);
                }
                else
                {
                    path.AppendEllipse(point.X - halfWidth, point.Y - halfHeight, width, height);
                }
            }
            else if (marker.IconType == MapIconType.Square)
            {
                path.AppendRectangle(point.X - halfWidth, point.Y - halfHeight, width, height);
            }
            else if (marker.IconType == MapIconType.Diamond)
            {
                // The diamond joins the midpoints of the top, right, bottom and left edges of the
                // width-by-height box centered on the point.
                path.MoveTo(point.X, point.Y - halfHeight);
                path.LineTo(point.X + halfWidth, point.Y);
                path.LineTo(point.X, point.Y + halfHeight);
                path.LineTo(point.X - halfWidth, point.Y);
                path.LineTo(point.X, point.Y - halfHeight);
                path.Close();
            }
            else if (marker.IconType == MapIconType.Triangle)
            {
                path.MoveTo(point.X, point.Y - halfHeight);
                path.LineTo(point.X + halfWidth, point.Y + halfHeight);
                path.LineTo(point.X - halfWidth, point.Y + halfHeight);
                path.LineTo(point.X, point.Y - halfHeight);
                path.Close();
            }

            return path;
        }

        internal void RemoveMarker(MapMarker marker)
        {
            if (marker.CustomView != null && ElementLayout!.Contains(marker.CustomView))
            {
                ElementLayout.Remove(marker.CustomView);
            }

            marker.BindingContext = null;
            marker.CustomView = null;
        }

        /// <summary>
        /// Updates the bounds and the icon path or templated view of the marker.
        /// </summary>
        /// <param name="marker">Accept the marker to update.</param>
        /// <param name="isMarkerTemplateUpdated">Accept the value whether the marker template was changed.</param>
        internal void UpdateMarkerPath(MapMarker marker, bool isMarkerTemplateUpdated = false)
        {
            Size desiredSize = new Size(0, 0);
            if (!isMarkerTemplateUpdated)
            {
                // Only a real position change rescales Position. When the template changes, the
                // existing Position is already scaled, and scaling it again would shift the
                // marker.
                marker.Position = GetScalePosition(marker.Position);
            }

            // This first pass uses the full icon size as the "half" sizes, only to test
            // visibility. The final position is computed again once the actual width and height
            // are known.
            PointF position = GetMarkerPosition(marker, (float)marker.IconWidth, (float)marker.IconHeight);
            // Markers more than 50 units outside the plot area are treated as hidden. Their
            // templated view is detached from the layout and DrawMarkers skips their icon.
            if (position.X >= -50 && position.Y >= -50 && position.X <= Maps!.PlotAreaBounds.Width + 50 && position.Y <= Maps.PlotAreaBounds.Height + 50)
            {
                marker.IsInsideView = true;
                if (MarkerTemplate != null)
                {
                    if (Maps != null)
                    {
                        if (marker.CustomView == null)
                        {
                            DataTemplate dataTemplate = MarkerTemplate;
                            if (MarkerTemplate is DataTemplateSelector selector)
                            {
                                dataTemplate = selector.SelectTemplate(marker, this);
                            }

                            object content = dataTemplate.CreateContent();
                            if (content is ViewCell viewCell)
                            {
                                marker.CustomView = viewCell.View;
                            }
                            else
                            {
                                marker.CustomView = content as View;
                            }
                        }

                        if (marker.CustomView != null)
                        {
                            marker.CustomView.BindingContext = marker;
                            if (!ElementLayout!.Contains(marker.CustomView))
                            {
                                ElementLayout.Add(marker.CustomView);
                            }

                            // The desired size is measured against the plot area, so the view's
                            // bounds reflect its real content size.
                            desiredSize = marker.CustomView.ComputeDesiredSize(Maps.PlotAreaBounds.Width, Maps.PlotAreaBounds.Height);
                        }
                    }
                }

                float width = MarkerTemplate != null ? (float)desiredSize.Width : (float)marker.IconWidth;
                float height = MarkerTemplate != null ? (float)desiredSize.Height : (float)marker.IconHeight;
                float halfWidth = width / 2;
                float halfHeight = height / 2;
                // Here the position is computed with the real half sizes. For example, a marker at
                // X=100 with Start alignment and width 20 is centered at X=90.
                position = GetMarkerPosition(marker, halfWidth, halfHeight);
                marker.Bounds = new RectF(position.X - halfWidth, position.Y - halfHeight, width, height);
                // With no template, any leftover custom view is detached and the icon is drawn
                // from Path instead.
                if (MarkerTemplate == null)
                {
                    if (marker.CustomView != null)
                    {
                        RemoveMarker(marker);
                    }

                    marker.Path = GetMarkerIconPath(position, marker, width, height);
                }
                else
                {
                    // The templated view is placed so its center matches the computed position,
                    // using the size from ComputeDesiredSize.
                    AbsoluteLayout.SetLayoutBounds(marker.CustomView, new Rect(position.X - halfWidth, position.Y - halfHeight, width, height));
                }
            }
            else
            {
                marker.IsInsideView = false;
                if (ElementLayout!.Contains(marker.CustomView))
                {
                    ElementLayout.Remove(marker.CustomView);
                }
            }
        }

        internal void RaiseOnMarkerSelectionChanged(MapMarker marker)
        {
            var args = new MarkerSelectedEventArgs()
            {
                SelectedItem = marker
            };
            MarkerSelected?.Invoke(this, args);
        }

        /// <summary>
        /// Raises MarkerSelected for the topmost marker at the touch point and shows its tooltip.
        /// </summary>
        /// <returns>Returns whether a marker was tapped.</returns>
        internal bool TapMarker(PointerEventArgs e)
        {
            // The marker drawn on top at the tap raises MarkerSelected and shows its tooltip.
            MapMarker marker = Markers?.LastOrDefault(item => item.IsInsideView && item.Bounds.Contains((PointF)e.TouchPoint));
            if (marker != null)
            {
                SelectMarker(e);
                RaiseOnMarkerSelectionChanged(marker);
            }

            return marker != null;
        }

        /// <summary>
        /// Shows the tooltip for the topmost marker at the touch point.
        /// </summary>
        /// <param name="e">Accept the values of <see cref="PointerEventArgs"/>.</param>
        /// <returns>Returns whether a tooltip was shown.</returns>
        internal bool SelectMarker(PointerEventArgs e)
        {
            if (Markers != null && Markers.Any())
            {
                bool isTooltipShown = false;
                // Markers are hit-tested from last to first, so the one drawn on top wins when
                // markers overlap. The method returns on the first hit even when tooltips are off,
                // so markers underneath never receive the touch.
                for (int index = Markers.Count() - 1; index >= 0; index--)
                {
                    MapMarker marker = Markers.ElementAt(index);
                    if (marker.Bounds.Contains((PointF)e.TouchPoint))
                    {
                        if (ShowMarkerTooltip)
                        {
                            // The isSameElement flag compares with the previously tapped marker.
                            // For the same marker, the tooltip only moves instead of rebuilding
                            // its content.
                            ShowTooltip(ActiveElement.Marker, e.TouchPoint, currentInteractedMarker == marker, marker);
                            currentInteractedMarker = marker;
                            isTooltipShown = true;
                        }

                        return isTooltipShown;
                    }
                }
            }

            return false;
        }

        private void ShowTooltip(ActiveElement activeElement, Point touchPoint, bool isSameElement, MapMarker marker)
        {
            MapTooltipInfo tooltipInfo = GetTooltipInfo(marker);
            CreateMapTooltip();

            Rect targetRect = new Rect(touchPoint.X, touchPoint.Y, 1, 1);

            // While rendering tooltip at marker, we are getting tooltip position based on the provided point and marker size(IconWidth, IconHeight)
            // But we are not providing the marker width and height, to position the tooltip perfectly in the marker's center with respect to templated view or icon view.
            // So, we got marker's width and height by calculating desired height and width.
            float height = (float)((marker.CustomView != null) ? marker.CustomView.DesiredSize.Height / 2 : marker.IconHeight / 2);
            float width = (float)((marker.CustomView != null) ? marker.CustomView.DesiredSize.Width / 2 : marker.IconWidth / 2);

            // This method calculates the final rectangle which is used for tooltip positioning, based on the marker's position, child's alignment and offset.
            targetRect = GetMarkerTooltipPosition(marker, width, height, targetRect);
            SetTooltipContent(activeElement, isSameElement, tooltipInfo, targetRect, marker);
        }

        /// <summary>
        /// Creates the map tooltip and tooltip layout elements.
        /// </summary>
        internal void CreateMapTooltip()
        {
            if (MapTooltip == null)
            {
                MapTooltip = new SfTooltip() { InputTransparent = false, Position = TooltipPosition.Auto };
                if (!MapTooltipLayout!.Contains(MapTooltip))
                {
                    MapTooltipLayout.Add(MapTooltip);
                }
            }
        }

        /// <summary>
        /// Sets the tooltip content based on the active element like Layer, Bubble, Segment, Maker etc.
        /// </summary>
        /// <param name="activeElement">Enum object which represents the active map element.</param>
        /// <param name="isSameElement">Accept the value whether current interacted element is the same as previously interacted one.</param>
        /// <param name="tooltipInfo">Accepts the <see cref="MapTooltipInfo"/>.</param>
        /// <param name="targetRect">Accept the value of targetRect to position the tooltip.</param>
        /// <param name="marker">Accept the marker object which is used to form the content. This applies only when a marker is on the <see cref="SfMaps"/>.</param>
        internal void SetTooltipContent(ActiveElement activeElement, bool isSameElement, MapTooltipInfo tooltipInfo, Rect targetRect, MapMarker marker)
        {
            if (MapTooltip != null)
            {
                // Content is rebuilt when the element differs, or when it is the same element but
                // the active kind changed since the last show, for example after
                // PreviousActiveElement was reset by a tooltip setting change.
                if (!isSameElement || (isSameElement && PreviousActiveElement != activeElement))
                {
                    MapTooltip.BindingContext = tooltipInfo;
                    PreviousActiveElement = activeElement;
                    MapTooltip.Content = GetTooltipView(tooltipInfo, marker);
                    // The tooltip background falls back to black when the settings give no
                    // background.
                    MapTooltip.Background = tooltipInfo.Background ?? Brush.Black;
                    MapTooltip.Duration = Maps!.Layer!.MarkerTooltipSettings.Duration.TotalSeconds;
                    MapTooltip.Show(Maps.PlotAreaBounds, targetRect, true);
                }
                else if (isSameElement)
                {
                    MapTooltip.Show(Maps!.PlotAreaBounds, targetRect, false);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="MapTooltipInfo"/> to pass the data needs to be displayed in the <see cref="SfTooltip"/>.
        /// </summary>
        /// <param name="marker">Accept the value of marker.</param>
        /// <returns>Return a <see cref="MapTooltipInfo"/>.</returns>
        private MapTooltipInfo GetTooltipInfo(MapMarker marker)
        {
            var tooltipInfo = new MapTooltipInfo();
            if (marker != null)
            {
                tooltipInfo.DataItem = marker;
            }

            return SetTooltipInfo(tooltipInfo, MarkerTooltipSettings);
        }

        #endregion
        /// <summary>
        /// Gets a <see cref="View"/> to show the <see cref="SfTooltip"/> content according to <see cref="DataTemplate"/> or <see cref="DefaultTooltipView"/>.
        /// </summary>
        /// <param name="tooltipInfo">Accept the <see cref="MapTooltipInfo"/> which contain all relevant details to form the tooltip view.</param>
        /// <param name="marker">Accept the marker object.</param>
        /// <returns>Return a <see cref="View"/>.</returns>
        private View GetTooltipView(MapTooltipInfo tooltipInfo, MapMarker marker)
        {
            DataTemplate? dataTemplate = null;
            if (MarkerTooltipTemplate != null)
            {
                DataTemplateSelector? selector = MarkerTooltipTemplate as DataTemplateSelector;
                dataTemplate = MarkerTooltipTemplate;
                if (selector != null)
                {
                    dataTemplate = selector.SelectTemplate(marker, this);
                }
            }

            return GetTemplateView(tooltipInfo, ActiveElement.Marker, dataTemplate);
        }

        /// <summary>
        /// Used to set specific values for data members of the <see cref="MapTooltipInfo"/> class.
        /// </summary>
        /// <param name="tooltipInfo">Accept the value of <see cref="MapTooltipInfo"/>.</param>
        /// <param name="tooltipSettings">Accept the value of <see cref="MapTooltipSettings"/>.</param>
        /// <returns>Return a <see cref="MapTooltipInfo"/>.</returns>
        internal MapTooltipInfo SetTooltipInfo(MapTooltipInfo tooltipInfo, MapTooltipSettings? tooltipSettings = null)
        {
            if (tooltipSettings != null)
            {
                tooltipInfo.Background = tooltipSettings.Background;
                tooltipInfo.Padding = tooltipSettings.Padding;
                tooltipInfo.TextStyle.TextColor = tooltipSettings.TextStyle.TextColor;
                tooltipInfo.TextStyle.FontFamily = tooltipSettings.TextStyle.FontFamily;
                tooltipInfo.TextStyle.FontSize = tooltipSettings.TextStyle.FontSize;
                tooltipInfo.TextStyle.FontAttributes = tooltipSettings.TextStyle.FontAttributes;
            }

            return tooltipInfo;
        }

        internal View GetTemplateView(MapTooltipInfo tooltipInfo, ActiveElement activeElement, DataTemplate? dataTemplate = null, IShapeLayer? shapeLayer = null, string? text = null)
        {
            View? tooltipContent = null;

            object? content = null;
            if (dataTemplate != null)
            {
                content = dataTemplate.CreateContent();
            }

            if (content is ViewCell view)
            {
                tooltipContent = view.View;
            }
            else
            {
                tooltipContent = content as View;
            }

            if (tooltipContent == null)
                tooltipContent = GetDefaultTooltipView(activeElement, tooltipInfo, text, shapeLayer);

            return tooltipContent;
        }

        internal bool RaiseOnZoomLevelChanging(double previousZoomLevel, double nextZoomLevel)
        {
            ZoomLevelChangingEventArgs args = new()
            {
                PreviousZoomLevel = previousZoomLevel,
                NextZoomLevel = nextZoomLevel,
            };
            ZoomLevelChanging?.Invoke(this, args);
            // Returns true when a handler set Cancel. Callers skip the zoom in that case.
            return args.Cancel;
        }

        internal void RaiseOnPanning(bool isStarted, bool isCompleted, Point position)
        {
            var args = new PanningEventArgs()
            {
                IsStarted = isStarted,
                IsCompleted = isCompleted,
                Touchposition = position
            };
            Panning?.Invoke(this, args);
        }

        internal void RaiseOnTapped(Point position)
        {
            var args = new TappedEventArgs()
            {
                Touchposition = position
            };
            Tapped?.Invoke(this, args);
        }

        internal void RaiseOnCenterChanged()
        {
            if (CenterChanged != null && Maps != null)
            {
                Rect bounds = Maps.PlotAreaBounds;
                MapLatLng ToLatLng(Point latLng) => new MapLatLng(latLng.Y, latLng.X);
                MapLatLng PointToLatLng(double x, double y) => ToLatLng(this.ShapeHelper.GetLatitudeLongitudeFromPoint(new Point(x, y)));
                CenterChanged.Invoke(this, new CenterChangedEventArgs()
                {
                    CenterPosition = ToLatLng(this.ShapeHelper.CalculateCenter()),
                    TopLeftPosition = PointToLatLng(bounds.Left, bounds.Top),
                    TopRightPosition = PointToLatLng(bounds.Right, bounds.Top),
                    BottomLeftPosition = PointToLatLng(bounds.Left, bounds.Bottom),
                    BottomRightPosition = PointToLatLng(bounds.Right, bounds.Bottom),
                });
            }
        }

        #endregion

        #endregion

        #region BindableProperties - Delegates

        private static void OnMarkerTooltipSettingsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layer = bindable as MapLayer;

            if (layer != null)
            {
                if (oldValue is MapTooltipSettings oldTooltipSettings)
                {
                    // Parent follows the settings object: old settings are detached and new ones
                    // are parented to this layer.
                    oldTooltipSettings.Parent = null;
                }

                if (newValue is MapTooltipSettings tooltipSettings)
                {
                    tooltipSettings.Parent = layer;
                }
            }
        }

        private static void OnMarkersPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layer = bindable as MapLayer;

            if (layer != null)
            {
                if (oldValue is INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= layer.Markers_CollectionChanged;

                    if (oldValue is IEnumerable<MapMarker> oldMarkers)
                    {
                        foreach (var marker in oldMarkers)
                        {
                            marker.PropertyChanged -= layer.Marker_PropertyChanged;
                            marker.Parent = null;
                        }
                    }
                }

                if (newValue is INotifyCollectionChanged collection)
                {
                    collection.CollectionChanged += layer.Markers_CollectionChanged;

                    if (newValue is IEnumerable<MapMarker> markers)
                    {
                        foreach (var marker in markers)
                        {
                            marker.Parent = layer;
                            // Each marker inherits the layer's binding context, so its bindings
                            // resolve against the layer's data.
                            SetInheritedBindingContext(marker, layer.BindingContext);
                            marker.PropertyChanged += layer.Marker_PropertyChanged;
                        }
                    }
                }

                // Markers are only placed once the plot area has a size. Before that, the first
                // layout is expected to generate them.
                if (layer.Maps != null && !layer.Maps.PlotAreaBounds.IsEmpty)
                {
                    layer.GenerateMarkers();
                    layer.InvalidateMapElements();
                }
            }
        }

        private static void OnMarkerTemplatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layer = bindable as MapLayer;

            if (layer != null)
            {
                if (layer.Markers != null)
                {
                    if (layer.Maps != null && layer.Maps.PlotArea != null)
                    {
                        // The element layout is removed when a template is cleared and added back
                        // when a new template is set and markers exist. This keeps the templated
                        // views layer present only when needed.
                        if (oldValue != null)
                        {
                            if (layer.ElementLayout!.Parent != null)
                            {
                                layer.Maps.PlotArea!.Remove(layer.ElementLayout);
                            }
                        }

                        if (newValue != null)
                        {
                            if (layer.Markers!.Any() && layer.ElementLayout!.Parent == null)
                            {
                                layer.Maps.PlotArea!.Add(layer.ElementLayout);
                            }
                        }
                    }

                    if (layer.Maps != null && !layer.Maps.PlotAreaBounds.IsEmpty)
                    {
                        foreach (var marker in layer.Markers)
                        {
                            // Need to re-set the bounds of marker for template.
                            layer.RemoveMarker(marker);
                            layer.UpdateMarkerPath(marker, true);
                        }

                        layer.InvalidateMapElements();
                    }
                }
            }
        }

        // Marker's properties changed is handled here.
        private void Marker_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (Maps != null && !Maps.PlotAreaBounds.IsEmpty)
            {
                var marker = sender as MapMarker;
                if (marker != null)
                {
                    // Changes to shape, size, offset or alignment only recompute bounds and path.
                    // A latitude or longitude change goes through the subclass's projection first.
                    // Any change redraws.
                    if (e.PropertyName == MapMarker.IconTypeProperty.PropertyName ||
                    e.PropertyName == MapMarker.OffsetProperty.PropertyName ||
                    e.PropertyName == MapMarker.IconWidthProperty.PropertyName ||
                    e.PropertyName == MapMarker.IconHeightProperty.PropertyName ||
                    e.PropertyName == MapMarker.HorizontalAlignmentProperty.PropertyName ||
                    e.PropertyName == MapMarker.VerticalAlignmentProperty.PropertyName)
                    {
                        UpdateMarkerPath(marker);
                    }
                    else if (e.PropertyName == MapMarker.LatitudeProperty.PropertyName ||
                     e.PropertyName == MapMarker.LongitudeProperty.PropertyName)
                    {
                        UpdateMarkerPosition(marker);
                    }

                    InvalidateMapElements();
                }
            }
        }

        private static void OnShowTooltipPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layer = bindable as MapLayer;
            if (layer != null)
            {
                layer.OnShowTooltipChanged((bool)newValue);
            }
        }

        private static void OnTooltipTemplatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            MapLayer? layer = bindable as MapLayer;
            if (layer != null)
            {
                layer.OnTooltipTemplateChanged();
            }
        }

        private static void OnZoomPanBehaviorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layer = bindable as MapLayer;

            if (layer != null)
            {
                if (oldValue is MapZoomPanBehavior oldZoomPanBehavior)
                {
                    oldZoomPanBehavior.PropertyChanged -= layer.ZoomPanBehavior_PropertyChanged;
                }

                if (newValue is MapZoomPanBehavior zoomPanBehavior)
                {
                    zoomPanBehavior.PropertyChanged += layer.ZoomPanBehavior_PropertyChanged;

                    // The requested zoom level is clamped into [MinZoomLevel, MaxZoomLevel] before
                    // use. For example, a ZoomLevel of 12 with a max of 10 zooms to 10.
                    double zoomLevel = Math.Clamp(zoomPanBehavior.ZoomLevel, zoomPanBehavior.MinZoomLevel, zoomPanBehavior.MaxZoomLevel);
                    if (layer.Maps != null && layer.Maps.PlotArea != null && layer.Maps.PlotArea.MapPanZoomListener != null)
                    {
                        layer.Maps.PlotArea.MapPanZoomListener.AllowDoubleTapZoom = zoomPanBehavior.EnableDoubleTapZooming;
                        layer.Maps.PlotArea.MapPanZoomListener.MinZoomFactor = zoomPanBehavior.MinZoomLevel;
                        layer.Maps.PlotArea.MapPanZoomListener.MaxZoomFactor = zoomPanBehavior.MaxZoomLevel;
                        layer.PivotIsLatLng = true;
#pragma warning disable CS0618 // Type or member is obsolete
                        layer.Maps.PlotArea.MapPanZoomListener.ZoomTo(zoomLevel);
#pragma warning restore CS0618 // Type or member is obsolete
                        layer.PivotIsLatLng = false;
                    }
                    else
                    {
                        // If no pan-zoom listener exists yet, only levels above 1 are stored, as
                        // the tile scale or the shape scale factor. A handler can cancel this
                        // through ZoomLevelChanging. The tile scale drops the fraction, so 3.7
                        // becomes 3.
                        if (zoomLevel > 1)
                        {
                            if (layer is MapTileLayer tileLayer)
                            {
                                if (!layer.RaiseOnZoomLevelChanging(tileLayer.Scale, zoomLevel))
                                {
                                    tileLayer.Scale = (int)zoomLevel;
                                }
                            }
                            else if (layer is MapShapeLayer shapeLayer)
                            {
                                if (!layer.RaiseOnZoomLevelChanging(shapeLayer.ShapeHelper.ScaleFactor, zoomLevel))
                                {
                                    shapeLayer.ShapeHelper.ScaleFactor = zoomLevel;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ZoomPanBehavior_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var zoomPan = sender as MapZoomPanBehavior;

            if (zoomPan != null)
            {
                if (Maps != null && Maps.PlotArea != null && Maps.PlotArea.MapPanZoomListener != null)
                {
                    if (e.PropertyName == MapZoomPanBehavior.ZoomLevelProperty.PropertyName)
                    {
                        // This guard blocks re-entry. While the animation is running, each update
                        // sets IsZoomLevelChangedInternally, so ZoomLevel changes made during the
                        // zoom do not start a new animation.
                        if (!IsZoomLevelChangedInternally)
                        {
                            if (EnableZoomingAnimation)
                            {
                                double endValue = 1;

                                if (this is MapTileLayer tileLayer)
                                {
                                    // For tile layers the start value keeps the fractional part of
                                    // the current layout scale. For example, with Scale 3 and a
                                    // layout scale of 3.4, the animation starts at 3.4 rather than
                                    // snapping back to 3.
                                    double remainder = Maps.PlotArea.MapTileLayerLayout!.Scale % 1;
                                    endValue = tileLayer.Scale + remainder;
                                }
                                else if (this is MapShapeLayer shapeLayer)
                                {
                                    // For shape layers the start value is the zoom factor relative
                                    // to the base scale. For example, a ScaleFactor of 6 with an
                                    // ActualScale of 2 starts the animation at 3.
                                    endValue = shapeLayer.ShapeHelper.ScaleFactor / shapeLayer.ShapeHelper.ActualScale;
                                }

                                if (Maps.PlotArea.AnimationIsRunning("ZoomingAnimation"))
                                {
                                    Maps.PlotArea.AbortAnimation("ZoomingAnimation");
                                }

                                uint length = IsDoubleTapped ? 200u : 600u;
                                // Animates from the current scale to the requested zoom level in
                                // 16 ms frames. A double tap runs for 200 ms and other changes for
                                // 600 ms. Any running "ZoomingAnimation" is aborted first, so only
                                // one zoom animation drives the listener at a time.
                                Maps.PlotArea.Animate("ZoomingAnimation", OnZoomLevelAnimationUpdate, endValue, ZoomPanBehavior.ZoomLevel, 16, length, Easing.SinInOut, OnZoomLevelAnimationFinished);
                            }
                            else
                            {
                                // Without animation, the zoom pivots on the latitude and longitude
                                // unless it came from a double tap. The flags are reset right
                                // after, so the next zoom starts clean.
                                PivotIsLatLng = !IsDoubleTapped;
#pragma warning disable CS0618 // Type or member is obsolete
                                Maps.PlotArea.MapPanZoomListener.ZoomTo(zoomPan.ZoomLevel);
#pragma warning restore CS0618 // Type or member is obsolete
                                PivotIsLatLng = false;
                                IsDoubleTapped = false;
                            }
                        }
                    }
                    else if (e.PropertyName == MapZoomPanBehavior.MinZoomLevelProperty.PropertyName)
                    {
                        Maps.PlotArea.MapPanZoomListener.MinZoomFactor = zoomPan.MinZoomLevel;
                    }
                    else if (e.PropertyName == MapZoomPanBehavior.MaxZoomLevelProperty.PropertyName)
                    {
                        Maps.PlotArea.MapPanZoomListener.MaxZoomFactor = zoomPan.MaxZoomLevel;
                    }
                    else if (e.PropertyName == MapZoomPanBehavior.EnableDoubleTapZoomingProperty.PropertyName)
                    {
                        Maps.PlotArea.MapPanZoomListener.AllowDoubleTapZoom = zoomPan.EnableDoubleTapZooming;
                    }
                }
            }
        }

        private static void OnSublayerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layer = bindable as MapLayer;

            if (layer != null)
            {
                if (oldValue is INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= layer.Sublayers_CollectionChanged;

                    if (oldValue is ObservableCollection<MapSublayer> oldSublayers)
                    {
                        foreach (var sublayer in oldSublayers)
                        {
                            sublayer.Parent = null;
                        }
                    }
                }

                if (newValue is ObservableCollection<MapSublayer> collection)
                {
                    collection.CollectionChanged += layer.Sublayers_CollectionChanged;

                    foreach (var sublayer in collection)
                    {
                        sublayer.Parent = layer;
                        SetInheritedBindingContext(sublayer, layer.BindingContext);
                    }
                }

                // Sublayers are rebuilt only once the plot area has a size.
                if (layer.Maps != null && !layer.Maps.PlotAreaBounds.IsEmpty)
                {
                    layer.UpdateSublayers(layer);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the DefaultTooltipView when no markers data pass as parameter.
        /// </summary>
        /// <param name="activeElement">Enum object which represents the active map element.</param>
        /// <param name="tooltipInfo">Accepts the <see cref="MapTooltipInfo"/>.</param>
        /// <param name="text">Accepts the tooltip text.</param>
        /// <param name="shapeLayer">Accept the <see cref="IShapeLayer"/>. This is not applicable for Marker.</param>
        /// <returns>Returns the defaultTooltipView object.</returns>
        internal View GetDefaultTooltipView(ActiveElement activeElement, MapTooltipInfo tooltipInfo, string? text, IShapeLayer? shapeLayer = null)
        {
            Style style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill });
            style.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            style.Setters.Add(new Setter { Property = View.MarginProperty, Value = tooltipInfo.Padding });
            style.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            style.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = tooltipInfo.TextStyle.FontSize });
            // If no text color is set, the default tooltip text is white.
            style.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = tooltipInfo.TextStyle.TextColor ?? Colors.White });
            style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = tooltipInfo.TextStyle.FontAttributes });
            style.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = tooltipInfo.TextStyle.FontFamily });
            style.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = tooltipInfo.Background });

            var toolTipValue = new Label { Style = style };

            // An explicit text is measured with the tooltip font so the label gets a fixed size.
            if (!string.IsNullOrEmpty(text))
            {
                Size size = text.Measure((float)tooltipInfo.TextStyle.FontSize, tooltipInfo.TextStyle.FontAttributes, tooltipInfo.TextStyle.FontFamily);
                toolTipValue.WidthRequest = size.Width;
                toolTipValue.HeightRequest = size.Height;
            }

            // Marker tooltips use latitude and longitude bindings. Elements other than markers
            // bind to the shape layer's primary value path on the data item.
            if (activeElement is not (ActiveElement.Marker or ActiveElement.None) && shapeLayer != null)
            {
                toolTipValue.SetBinding(Label.TextProperty, "DataItem." + shapeLayer.PrimaryValuePath);
            }

            if (activeElement == ActiveElement.Marker)
            {
                var stackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
                stackLayout.Children.Add(toolTipValue);
                var infoLabel = new Label { Style = style, Margin = new Thickness(5, 0, 0, 0) };
                toolTipValue.SetBinding(Label.TextProperty, "DataItem.Latitude");
                infoLabel.SetBinding(Label.TextProperty, "DataItem.Longitude");
                stackLayout.Children.Add(infoLabel);
                return stackLayout;
            }

            return toolTipValue;
        }

        /// <summary>
        /// It applies the marker collection changes to the child elements.
        /// </summary>
        /// <param name="sender">Specifies the sender which raises the collection changed event.</param>
        /// <param name="e">Specifies the value of <see cref="NotifyCollectionChangedEventArgs"/>.</param>
        private void Markers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            e.ApplyCollectionChanges(
                (obj, index, _) => AddMarkers(obj),
                (obj, index) => RemoveMarkers(obj),
                ResetMarkers
                );
        }

        private void AddMarkers(object marker)
        {
            var element = marker as MapMarker;

            if (element != null)
            {
                SetInheritedBindingContext(element, BindingContext);

                if (Maps != null && !Maps.PlotAreaBounds.IsEmpty)
                {
                    // The element layout is attached to the plot area lazily, only once there is
                    // at least one marker, and never twice.
                    if (Markers!.Any() && ElementLayout!.Parent == null)
                    {
                        if (Maps != null && Maps.PlotArea != null)
                        {
                            Maps.PlotArea.Add(ElementLayout);
                        }
                    }

                    UpdateMarkerPosition(element);
                    InvalidateMapElements();
                }

                // The handler is unsubscribed before subscribing, so a marker added twice is still
                // handled only once per property change.
                element.PropertyChanged -= Marker_PropertyChanged;
                element.PropertyChanged += Marker_PropertyChanged;
                element.Parent = this;
            }
        }

        private void RemoveMarkers(object marker)
        {
            var element = marker as MapMarker;

            if (element != null)
            {
                element.PropertyChanged -= Marker_PropertyChanged;
                RemoveMarker(element);
                InvalidateMapElements();
            }
        }

        private void ResetMarkers()
        {
            // On reset the whole element layout is cleared, removing every templated marker view
            // at once. Old markers keep their handlers and parents.
            this.ElementLayout!.Clear();
            InvalidateMapElements();
        }

        private void Sublayers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Removing or resetting sublayers does nothing beyond a full invalidate. Only
            // additions generate a sublayer.
            e.ApplyCollectionChanges(
                (obj, index, _) => AddSublayers(obj),
                (obj, index) =>
                {
                    // skip
                },
                () =>
                {
                    // reset layers
                });
            InvalidateMapSublayer();
        }

        private void AddSublayers(object sublayer)
        {
            var element = sublayer as MapSublayer;

            if (element != null)
            {
                SetInheritedBindingContext(element, BindingContext);

                // A sublayer is generated immediately only after the plot area is measured. Its
                // parent and binding context are set in either case.
                if (Maps != null && !Maps.PlotAreaBounds.IsEmpty)
                {
                    GenerateSublayer(element);
                }

                element.Parent = this;
            }
        }

        private void OnZoomLevelAnimationFinished(double value, bool isCompleted)
        {
            if (Maps != null && Maps.PlotArea != null)
            {
                // Aborting here and clearing all three flags returns the layer to a neutral state,
                // so the next ZoomLevel change is handled as an external request.
                Maps.PlotArea.AbortAnimation("ZoomingAnimation");
                IsZoomLevelChangedInternally = false;
                PivotIsLatLng = false;
                IsDoubleTapped = false;
            }
        }

        private void OnZoomLevelAnimationUpdate(double value)
        {
            if (Maps != null && Maps.PlotArea != null && Maps.PlotArea.MapPanZoomListener != null)
            {
                // This flag stays true until the animation finishes, which suppresses the
                // ZoomLevel handler for property changes raised while the zoom steps are applied.
                IsZoomLevelChangedInternally = true;
                PivotIsLatLng = !IsDoubleTapped;
#pragma warning disable CS0618 // Type or member is obsolete
                Maps.PlotArea.MapPanZoomListener.ZoomTo(value);
#pragma warning restore CS0618 // Type or member is obsolete
            }
        }

        private static PointF GetMarkerPosition(MapMarker marker, float halfWidth, float halfHeight)
        {
            // Offset is applied before alignment. Start moves the marker left or up by half its
            // size, End moves it right or down, and other values keep it centered on the point.
            PointF position = new Point(marker.Position.X + marker.Offset.X, marker.Position.Y + marker.Offset.Y);
            switch (marker.HorizontalAlignment)
            {
                case MapAlignment.Start:
                    position.X -= halfWidth;
                    break;
                case MapAlignment.End:
                    position.X += halfWidth;
                    break;
            }

            switch (marker.VerticalAlignment)
            {
                case MapAlignment.Start:
                    position.Y -= halfHeight;
                    break;
                case MapAlignment.End:
                    position.Y += halfHeight;
                    break;
            }

            return position;
        }

        private static Rect GetMarkerTooltipPosition(MapMarker marker, float halfWidth, float halfHeight, Rect targetRect)
        {
            if (marker != null)
            {
                PointF position = GetMarkerPosition(marker, halfWidth, halfHeight);

                // Calculated width and height is substracted from the provided point. so, we need to add half of the marker children's width and height to get exact point to position the tooltip in center.
                targetRect = new Rect(position.X, position.Y - halfHeight, 1, 1);
            }

            return targetRect;
        }

        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
        }

        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        #endregion
    }
}
