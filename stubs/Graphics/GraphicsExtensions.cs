// Stand-in for the outside text and collection helpers. There is no font engine here, so text
// is measured by estimate: each character takes 0.6 of the font size (0.66 when bold) and a line
// 1.2 of it.
using System.Collections.Specialized;

namespace Syncfusion.Maui.Graphics.Internals
{
    /// <summary>
    /// Measures and draws text.
    /// </summary>
    public static class TextMeasureExtensions
    {
        /// <summary>
        /// Estimates the size of a text in a text element's font.
        /// </summary>
        public static Size Measure(this string text, ITextElement textElement)
        {
            return text.Measure((float)textElement.FontSize, textElement.FontAttributes, textElement.FontFamily);
        }

        /// <summary>
        /// Estimates the size of a text in a font.
        /// </summary>
        public static Size Measure(this string text, float fontSize, FontAttributes attributes, string fontFamily)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Size.Zero;
            }

            double width = attributes.HasFlag(FontAttributes.Bold) ? 0.66 : 0.6;
            return new Size(text.Length * fontSize * width, fontSize * 1.2);
        }

        /// <summary>
        /// Draws a text with its top left corner at a point, in a text element's font and colour.
        /// </summary>
        public static void DrawText(this ICanvas canvas, string value, float x, float y, ITextElement textElement)
        {
            canvas.FontColor = textElement.TextColor ?? Colors.Black;
            canvas.FontSize = (float)textElement.FontSize;
            canvas.Font = new Microsoft.Maui.Graphics.Font(textElement.FontFamily);
            canvas.DrawString(value, x, y + (float)textElement.FontSize, HorizontalAlignment.Left);
        }
    }

    /// <summary>
    /// Converts a dash collection.
    /// </summary>
    public static class DoubleCollectionExtensions
    {
        /// <summary>
        /// Gives the values as floats, or null for no collection.
        /// </summary>
        public static float[] ToFloatArray(this DoubleCollection collection)
        {
            return collection?.Select(value => (float)value).ToArray();
        }
    }

    /// <summary>
    /// Applies a collection change item by item.
    /// </summary>
    public static class CollectionChangedExtensions
    {
        /// <summary>
        /// Calls insert for each added item, removeAt for each removed one and reset for a reset.
        /// </summary>
        public static void ApplyCollectionChanges(this NotifyCollectionChangedEventArgs e, Action<object, int, bool> insert, Action<object, int> removeAt, Action reset)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                reset();
                return;
            }

            if (e.Action != NotifyCollectionChangedAction.Add && e.OldItems != null)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    removeAt(e.OldItems[i], e.OldStartingIndex + i);
                }
            }

            if (e.Action != NotifyCollectionChangedAction.Remove && e.NewItems != null)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    insert(e.NewItems[i], e.NewStartingIndex + i, false);
                }
            }
        }
    }
}
