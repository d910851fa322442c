namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Specifies an available label overflow mode.
    /// </summary>
    /// <remarks>
    /// <para> 
    /// This enum can be used as option for the <see cref="MapDataLabelSettings.OverflowMode"/> property
    /// to specify the overflow mode of the text.
    /// </para>
    /// </remarks>
    public enum MapLabelOverflowMode
    {
        /// <summary>
        /// Specifies that text will be rendered outside the shape with no constraints. This is the default value.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that text will be trimmed to fit within the shape.
        /// </summary>
        Trim,

        /// <summary>
        /// Specifies that text will be hidden if it doesn't fit within the shape.
        /// </summary>
        Hide,
    }
}
