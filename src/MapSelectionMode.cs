namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Specifies options for the <see cref="SelectedItems"/> to alter how selection works. 
    /// </summary>
    public enum MapSelectionMode
    {
        /// <summary>
        /// Specifies that one and only one shape to be select.
        /// </summary>
        Single,

        /// <summary>
        /// Specifies that multiple shapes to be select.
        /// </summary>
        /// <remarks>
        /// You can modify multiple <see cref="SelectedItems"/> with a collection of items.
        /// </remarks>
        Multiple
    }
}
