/*
 * A map sublayer that projects each MapPolyline's latitude and longitude points to screen
 * positions, stores the result as a PathF on the polyline, and strokes those paths on the shared
 * vector-layer canvas. The Polylines property callback hooks events on each item, and collection
 * adds and removes keep them hooked. Changes to points or to the Points property make
 * UpdateSublayer rebuild the paths. UpdateSublayer either builds every path at once or, while
 * AnimationDuration is positive and canAnimate is set, starts an animation that grows the paths
 * tick by tick. DrawPolylines only strokes whatever paths were last stored.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;
using System.Collections.Specialized;
using System.ComponentModel;
using Syncfusion.Maui.Graphics.Internals;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// MapPolylineLayer is used to layer the multiple polyline for maps.
    /// </summary>
    public class MapPolylineLayer : MapSublayer
    {
        /// <summary>
        /// Identifies the <see cref="Polylines"/> property.
        /// </summary>
        public static readonly BindableProperty PolylinesProperty =
            BindableProperty.Create(nameof(Polylines), typeof(ObservableCollection<MapPolyline>), typeof(MapPolylineLayer), null, propertyChanged: OnPolylinesPropertyChanged);

        /// <summary>
        /// Identifies the <see cref="AnimationEasing"/> property.
        /// </summary>
        public static readonly BindableProperty AnimationEasingProperty =
            BindableProperty.Create(nameof(AnimationEasing), typeof(Easing), typeof(MapPolylineLayer), Easing.Linear, BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="AnimationDuration"/> property.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.Create(nameof(AnimationDuration), typeof(double), typeof(MapPolylineLayer), 0.0, BindingMode.OneWay);

        /// <summary>
        /// Allows one animation start; it is set on construction and whenever points change, and
        /// cleared once UpdateSublayer starts an animation, so later updates build full paths
        /// directly.
        /// </summary>
        private bool canAnimate ;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolylineLayer"/> class.
        /// </summary>
        public MapPolylineLayer()
        {
            // Assigning here runs OnPolylinesPropertyChanged, which subscribes to this empty
            // collection so polylines added later are hooked through Polylines_CollectionChanged.
            Polylines = new ObservableCollection<MapPolyline>();
            this.canAnimate = true;
        }

        /// <summary>
        /// Gets or sets the collection of polylines for the layer.
        /// </summary>
        public ObservableCollection<MapPolyline> Polylines
        {
            get
            {
                return (ObservableCollection<MapPolyline>)GetValue(PolylinesProperty);
            }

            set
            {
                SetValue(PolylinesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Easing function for individual segment animation.
        /// </summary>
        public Easing AnimationEasing
        {
            get
            {
                return (Easing)GetValue(AnimationEasingProperty);
            }

            set
            {
                SetValue(AnimationEasingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the individual segment animation duration.
        /// </summary>
        public double AnimationDuration
        {
            get
            {
                return (double)GetValue(AnimationDurationProperty);
            }

            set
            {
                SetValue(AnimationDurationProperty, value);
            }
        }

        /// <summary>
        /// This method gets invoked when the binding context of the maps changed.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // Polylines can be set to null, so the check guards the loop; each polyline takes the
            // layer's context so its own bindings resolve against it.
            base.OnBindingContextChanged();
            if (this.Polylines != null)
            {
                foreach (MapPolyline item in Polylines)
                {
                    BindableObject.SetInheritedBindingContext(item, BindingContext);
                }
            }
        }

        internal override void DrawSublayers(ICanvas canvas)
        {
            // Drawing uses only the stored paths; geometry is produced earlier by UpdateSublayer
            // or the animation ticks.
            DrawPolylines(canvas);
        }

        internal override void UpdateSublayer()
        {
            // Without a map and plot area nothing is rebuilt and existing paths stay as they are.
            if (Maps != null && Maps.PlotArea != null)
            {
                // The animation runs at most once per canAnimate cycle; it builds the paths itself
                // in OnAnimationUpdate, so the full rebuild below is skipped in that case.
                if (AnimationDuration > 0 && canAnimate)
                {
                    CreatePolyLineAnimation();
                    this.canAnimate = false;
                }
                else
                {
                    // Every polyline gets a complete path built from all its points.
                    foreach (MapPolyline polyline in Polylines)
                    {
                        CreatePolyline(polyline);
                    }
                }
            }
        }

        internal void DrawPolylines(ICanvas canvas)
        {
            // Saving and restoring keeps the stroke color, cap, dash pattern and size set in the
            // loop from staying on the canvas after this method returns.
            canvas.SaveState();
            foreach (var polyline in Polylines)
            {
                // A polyline whose path has not been built yet is skipped.
                if (polyline.PolylinePath != null)
                {
                    canvas.StrokeColor = Utility.ToColor(polyline.Stroke);
                    canvas.StrokeLineCap = polyline.StrokeLineCap;
                    canvas.StrokeDashPattern = polyline.StrokeDashArray.ToFloatArray();
                    canvas.StrokeSize = (float)polyline.StrokeThickness;
                    canvas.DrawPath(polyline.PolylinePath);
                }
            }
            canvas.RestoreState();
        }

        internal void CreatePolyLineAnimation()
        {
            if (Maps != null && this.Maps.PlotArea != null)
            {
                // The view animates from 0 to 1 over AnimationDuration milliseconds, cast to uint
                // so a fraction is dropped, e.g. 250.7 becomes 250. Each tick passes the eased
                // value to OnAnimationUpdate. The name is the handle used again in
                // OnAnimationFinished.
                this.Maps.PlotArea.SubVectorLayerRendererView.Animate("PolylineAnimation", OnAnimationUpdate, 0, 1, length: (uint)AnimationDuration, easing: AnimationEasing, finished: OnAnimationFinished);
            }
        }

        internal void OnAnimationUpdate(double value)
        {
            if (Maps != null && this.Maps.PlotArea != null)
            {
                foreach (MapPolyline polyline in Polylines)
                {
                    // A fresh path each tick keeps points from the previous tick from being
                    // appended twice.
                    polyline.PolylinePath = new PathF();
                    // The number of points drawn grows with the eased value. For example, with 5
                    // points and value 0.5, indexes 0 to 2 are drawn, because 2 < 2.5 but 3 is
                    // not. At value 1, or above it when the easing overshoots, all points are drawn.
                    for (var index = 0; index < polyline.Points.Count * Math.Min(value, 1); index++)
                    {
                        // Each point is projected through Maps.Layer, with longitude passed before
                        // latitude.
                        var position = Maps.Layer.ScreenPointFromLatLng(polyline.Points[index].Longitude, polyline.Points[index].Latitude);
                        // The first point starts the figure; each later point is joined to the
                        // previous one with a straight segment.
                        if (index == 0)
                        {
                            polyline.PolylinePath.MoveTo(position.X, position.Y);
                        }
                        else
                        {
                            polyline.PolylinePath.LineTo(position.X, position.Y);
                        }
                    }

                    // The view is invalidated once per polyline on every tick.
                    this.Maps.PlotArea.SubVectorLayerRendererView?.InvalidateDrawable();
                }
            }
        }

        private void OnAnimationFinished(double value, bool isCompleted)
        {
            if (Maps != null && this.Maps.PlotArea != null)
            {
                // On finish, the animation registered under the same name is removed from the
                // view.
                this.Maps.PlotArea.SubVectorLayerRendererView.AbortAnimation("PolylineAnimation");
            }
        }

        private void Polylines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added items go to AddPolylines and removed items to RemovePolylines; the third
            // callback is empty, so it changes nothing.
            e.ApplyCollectionChanges((obj, index, isGrouping) => AddPolylines(obj), (obj, index) => RemovePolylines(obj), () => { });
            // A redraw follows every collection change, using whatever paths the items now hold.
            if (Maps != null && Maps.PlotArea != null)
            {
                this.Maps.PlotArea.SubVectorLayerRendererView?.InvalidateDrawable();
            }
        }

        private void AddPolylines(object polyline)
        {
            // Items that are not MapPolyline are ignored.
            if (polyline is MapPolyline p)
            {
                BindableObject.SetInheritedBindingContext(p, this.BindingContext);
                // The path is built before handlers are attached; without a map it is empty.
                CreatePolyline(p);
                p.PropertyChanged += MapPolylinePropertyChanged;
                // Here the points are watched only when they are an
                // ObservableCollection<MapLatLng>.
                if (p.Points != null && p.Points is ObservableCollection<MapLatLng> changedPoints)
                {
                    changedPoints.CollectionChanged += MapPolylineLayer_CollectionChanged;
                }

                // The layer becomes the polyline's parent.
                p.Parent = this;
            }
        }

        private void RemovePolylines(object polyline)
        {
            if (polyline is MapPolyline m)
            {
                // Detaching the same handlers AddPolylines attached stops a removed polyline's
                // edits from rebuilding this layer.
                m.PropertyChanged -= MapPolylinePropertyChanged;
                if (m.Points != null && m.Points is INotifyCollectionChanged changedPoints)
                {
                    changedPoints.CollectionChanged -= MapPolylineLayer_CollectionChanged;
                }
            }
        }

        private static void OnPolylinesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is MapPolylineLayer layer)
            {
                // Every item in the replaced collection is unhooked and loses its parent before
                // the new collection is hooked.
                if (oldValue is ObservableCollection<MapPolyline> oldPolyline)
                {
                    oldPolyline.CollectionChanged -= layer.Polylines_CollectionChanged;
                    foreach (MapPolyline p in oldPolyline)
                    {
                        p.PropertyChanged -= layer.MapPolylinePropertyChanged;
                        if (p.Points != null && p.Points is INotifyCollectionChanged changedPoints)
                        {
                            changedPoints.CollectionChanged -= layer.MapPolylineLayer_CollectionChanged;
                        }

                        p.Parent = null;
                    }
                }

                if (newValue is ObservableCollection<MapPolyline> newPolyline)
                {
                    // Polylines already returns the new value here, so hooking it hooks newValue.
                    layer.Polylines.CollectionChanged += layer.Polylines_CollectionChanged;
                    foreach (MapPolyline p in layer.Polylines)
                    {
                        // Existing items of the new collection get the same context, handlers and
                        // parent that AddPolylines gives items added later.
                        BindableObject.SetInheritedBindingContext(p, layer.BindingContext);
                        p.PropertyChanged += layer.MapPolylinePropertyChanged;
                        if (p.Points != null && p.Points is INotifyCollectionChanged changedPoints)
                        {
                            changedPoints.CollectionChanged += layer.MapPolylineLayer_CollectionChanged;
                        }

                        p.Parent = layer;
                    }
                }

                // Paths are rebuilt only once the map has a non-empty plot area.
                if (layer.Maps != null && !layer.Maps.PlotAreaBounds.IsEmpty)
                {
                    layer.UpdateSublayer();
                    if (layer.Maps.PlotArea != null)
                    {
                        layer.Maps.PlotArea.SubVectorLayerRendererView?.InvalidateDrawable();
                    }
                }
            }
        }

        private void MapPolylineLayer_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-enabling animation makes a point edit replay the draw-in animation when
            // AnimationDuration is positive; otherwise the paths are rebuilt in full.
            this.canAnimate = true;
            UpdateSublayer();
            // The polylines' points may change before the layer joins a map.
            this.Maps?.PlotArea?.SubVectorLayerRendererView?.InvalidateDrawable();
        }

        private void MapPolylinePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is MapPolyline p)
            {
                // Changes are ignored until the polyline's layer sits in a map with a laid-out
                // plot area.
                if (Maps != null && Maps.PlotArea != null && !Maps.PlotAreaBounds.IsEmpty)
                {
                    // A replaced Points collection is subscribed so its later edits also reach
                    // MapPolylineLayer_CollectionChanged.
                    if (e.PropertyName == MapPolyline.PointsProperty.PropertyName)
                    {
                        if (p.Points != null && p.Points is INotifyCollectionChanged changedPoints)
                        {
                            changedPoints.CollectionChanged += MapPolylineLayer_CollectionChanged;
                        }

                        this.canAnimate = true;
                        UpdateSublayer();
                        this.Maps.PlotArea.SubVectorLayerRendererView?.InvalidateDrawable();
                    }
                    else if (e.PropertyName == MapPolyline.StrokeProperty.PropertyName
                        || e.PropertyName == MapPolyline.StrokeThicknessProperty.PropertyName
                        || e.PropertyName == MapPolyline.StrokeLineCapProperty.PropertyName
                        || e.PropertyName == MapPolyline.StrokeDashArrayProperty.PropertyName)
                    {
                        // Stroke settings are read from the polyline at draw time, so a redraw is
                        // enough and the path is not rebuilt.
                        this.Maps.PlotArea.SubVectorLayerRendererView?.InvalidateDrawable();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the full path in one pass. With three points it runs MoveTo p0, LineTo p1, LineTo
        /// p2. With no map or no points an empty PathF is stored, so DrawPolylines still finds a
        /// non-null path but strokes nothing visible.
        /// </summary>
        private void CreatePolyline(MapPolyline polyline)
        {
            var path = new PathF();
            if (this.Maps != null && polyline.Points.Count > 0)
            {
                for (var i = 0; i < polyline.Points.Count; i++)
                {
                    var position = Maps.Layer.ScreenPointFromLatLng(polyline.Points[i].Longitude, polyline.Points[i].Latitude);
                    if (i == 0)
                    {
                        path.MoveTo(position.X, position.Y);
                    }
                    else
                    {
                        path.LineTo(position.X, position.Y);
                    }
                }
            }

            polyline.PolylinePath = path;
        }
    }
}
