namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Specifies a value for the active element. 
    /// </summary>
    internal enum ActiveElement
    {
        /// <summary>
        /// Specifies none of the elements is active.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that shape is active.
        /// </summary>
        Shape,

        /// <summary>
        /// Specifies that bubble is active.
        /// </summary>
        Bubble,

        /// <summary>
        /// Specifies that marker is active.
        /// </summary>
        Marker
    }
}
