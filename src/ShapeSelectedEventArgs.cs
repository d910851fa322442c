using System;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the event arguments for shape selection, containing information about the selected shape layer item and its selection status.
    /// </summary>
    /// <example>
    /// The following example demonstrates how to use the ShapeSelected event in MapShapeLayer.
    /// <code>
    /// void OnShapeSelected(object sender, ShapeSelectedEventArgs e)
    /// {
    ///     // Gets the data of selected shape.
    ///     var dataItem = e.DataItem as CountryData;
    ///
    ///     // Gets the selection status of the corresponding shape.
    ///     var isSelected = e.IsSelected;
    /// }
    /// </code>
    /// </example>
    public class ShapeSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the selected shape data item.
        /// </summary>
        /// <value>
        /// An object containing the selected shape data item.
        /// </value>
        public object DataItem => SelectedItem!;

        /// <summary>
        /// Gets a value indicating whether the shape is selected or not.
        /// </summary>
        /// <value>
        /// <see langword="true"/>, if the shape is selected.
        /// Otherwise, <see langword="false"/>.
        /// </value>
        public bool IsSelected => SelectedStatus;

        /// <summary>
        /// Set by the map before raising the event; DataItem suppresses the null warning, so
        /// reading it before this is set gives null.
        /// </summary>
        internal object SelectedItem { get; set; }

        /// <summary>
        /// True when the shape became selected, false when it was deselected.
        /// </summary>
        internal bool SelectedStatus { get; set; }
    }
}
