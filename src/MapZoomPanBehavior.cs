namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Sets how a layer zooms and pans.
    /// </summary>
    public class MapZoomPanBehavior : BindableObject
    {
        #region Bindable Properties

        /// <summary>
        /// Identifies the <see cref="ZoomLevel"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ZoomLevelProperty = BindableProperty.Create(nameof(ZoomLevel), typeof(double), typeof(MapZoomPanBehavior), 1d);

        /// <summary>
        /// Identifies the <see cref="MinZoomLevel"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MinZoomLevelProperty = BindableProperty.Create(nameof(MinZoomLevel), typeof(double), typeof(MapZoomPanBehavior), 1d);

        /// <summary>
        /// Identifies the <see cref="MaxZoomLevel"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MaxZoomLevelProperty = BindableProperty.Create(nameof(MaxZoomLevel), typeof(double), typeof(MapZoomPanBehavior), 15d);

        /// <summary>
        /// Identifies the <see cref="EnableDoubleTapZooming"/> bindable property.
        /// </summary>
        public static readonly BindableProperty EnableDoubleTapZoomingProperty = BindableProperty.Create(nameof(EnableDoubleTapZooming), typeof(bool), typeof(MapZoomPanBehavior), false);

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the zoom level; 1 shows the whole layer.
        /// </summary>
        public double ZoomLevel
        {
            get { return (double)this.GetValue(ZoomLevelProperty); }
            set { this.SetValue(ZoomLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the smallest zoom level.
        /// </summary>
        public double MinZoomLevel
        {
            get { return (double)this.GetValue(MinZoomLevelProperty); }
            set { this.SetValue(MinZoomLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the largest zoom level.
        /// </summary>
        public double MaxZoomLevel
        {
            get { return (double)this.GetValue(MaxZoomLevelProperty); }
            set { this.SetValue(MaxZoomLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a double tap zooms in one level.
        /// </summary>
        public bool EnableDoubleTapZooming
        {
            get { return (bool)this.GetValue(EnableDoubleTapZoomingProperty); }
            set { this.SetValue(EnableDoubleTapZoomingProperty, value); }
        }

        #endregion
    }
}
