namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Specifies the alignment of the label text.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This enum can be used as option for the <see cref="MapShape.LabelAlignment"/> property.
    /// </para>
    /// </remarks>
    public enum MapAlignment
    {
        /// <summary>
        /// Specifies that the label text is aligned, such that the text is placed at the start of layout.
        /// </summary>
        Start,

        /// <summary>
        /// Specifies that the label text is aligned, such that the text is placed at center of layout.
        /// </summary>
        Center,

        /// <summary>
        /// Specifies that the label text is aligned, such that the text is placed at the end of layout.
        /// </summary>
        End
    }
}
