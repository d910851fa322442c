/*
 * Gathers map helpers: brush-to-color conversion, color interpolation, min/max normalisation and
 * an even-odd point-in-polygon test used by the path hit test.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Represents the utility class of Syncfusion.Maui.Maps.
    /// </summary>
    internal static class Utility
    {
        #region Internal Methods
        internal static Color ToColor(this Microsoft.Maui.Controls.Brush brush)
        {
            Microsoft.Maui.Graphics.Paint paint = brush;

            return paint.ToColor();
        }

        /// <summary>
        /// Blends the red, green and blue channels linearly. Offset is clamped to 0..1, so 1.5
        /// returns color2's channels; with offset 0.25, a red channel going from 0 to 1 gives 0.25.
        /// </summary>
        internal static Color ColorLerp(Color color1, Color color2, float offset)
        {
            offset = offset > 1 ? 1 : offset;
            offset = offset < 0 ? 0 : offset;

            return new Color(
                (color2.Red * offset) + (color1.Red * (1 - offset)),
                (color2.Green * offset) + (color1.Green * (1 - offset)),
                (color2.Blue * offset) + (color1.Blue * (1 - offset)),
                255f);
        }

        /// <summary>
        /// Treats NaN as 0 and swaps the values if they are reversed, so minimum never exceeds
        /// maximum; (NaN, -5) becomes (-5, 0).
        /// </summary>
        internal static void ValidateMinimumMaximumValue(ref double minimum, ref double maximum)
        {
            double min = double.IsNaN(minimum) ? 0 : minimum;
            double max = double.IsNaN(maximum) ? 0 : maximum;
            minimum = min < max ? min : max;
            maximum = min > max ? min : max;
        }
        /// <summary>
        /// Counts the edges that span the point's X and lie at a larger Y than the point; an odd
        /// count means inside. In the square (0,0),(10,0),(10,10),(0,10), the point (5,5) is
        /// crossed only by the edge at y=10, so the result is true.
        /// </summary>
        internal static bool IsPointInsidePolygon(PointF[] polygonPoints, PointF point)
        {
            PointF vertex1;
            PointF vertex2;
            bool result = false;

            // Fewer than three vertices cannot enclose an area.
            if (polygonPoints.Length < 3)
            {
                return result;
            }

            // Starting from the last vertex closes the polygon back to the first one.
            var oldPoint = new PointF(polygonPoints[polygonPoints.Length - 1].X, polygonPoints[polygonPoints.Length - 1].Y);

            for (int i = 0; i < polygonPoints.Length; i++)
            {
                var newPoint = new PointF(polygonPoints[i].X, polygonPoints[i].Y);

                // Check the current vertex is greater than the old vertex
                if (newPoint.X > oldPoint.X)
                {
                    vertex1 = oldPoint;
                    vertex2 = newPoint;
                }
                else
                {
                    vertex1 = newPoint;
                    vertex2 = oldPoint;
                }

                // The half-open X test leaves out vertical edges and counts a shared vertex once.
                // Cross-multiplying instead of dividing by the edge's X span avoids division by
                // zero.
                if (((newPoint.X < point.X) == (point.X <= oldPoint.X))
                    && ((point.Y - vertex1.Y) * (vertex2.X - vertex1.X)
                    < (vertex2.Y - vertex1.Y) * (point.X - vertex1.X)))
                {
                    result = !result;
                }

                oldPoint = newPoint;
            }

            return result;
        }
        #endregion
    }

    public enum LegendSourceType
    {
        Shape,
        Bubble,
    }
}
