// Part of the host stand-in (example and tests only): a canvas that writes what is drawn on it
// as SVG elements, so a drawing can be looked at and checked.
using System.Globalization;
using System.Numerics;
using System.Text;
using Microsoft.Maui.Graphics.Text;

namespace Syncfusion.Maui.Core.Hosting
{
    /// <summary>
    /// Writes drawing calls as SVG. Transforms are kept as a matrix; clipping, shadows and blend
    /// modes are ignored.
    /// </summary>
    public sealed class SvgCanvas : ICanvas
    {
        private readonly StringBuilder body = new();

        private readonly Stack<State> states = new();

        private State state = new();

        /// <inheritdoc/>
        public float DisplayScale { get; set; } = 1;

        /// <inheritdoc/>
        public float StrokeSize { set => this.state.StrokeSize = value; }

        /// <inheritdoc/>
        public float MiterLimit { set { } }

        /// <inheritdoc/>
        public Color StrokeColor { set => this.state.StrokeColor = value; }

        /// <inheritdoc/>
        public LineCap StrokeLineCap { set { } }

        /// <inheritdoc/>
        public LineJoin StrokeLineJoin { set { } }

        /// <inheritdoc/>
        public float[] StrokeDashPattern { set => this.state.Dashes = value; }

        /// <inheritdoc/>
        public float StrokeDashOffset { set { } }

        /// <inheritdoc/>
        public Color FillColor { set => this.state.FillColor = value; }

        /// <inheritdoc/>
        public Color FontColor { set => this.state.FontColor = value; }

        /// <inheritdoc/>
        public IFont Font { set { } }

        /// <inheritdoc/>
        public float FontSize { set => this.state.FontSize = value; }

        /// <inheritdoc/>
        public float Alpha { set => this.state.Alpha = value; }

        /// <inheritdoc/>
        public bool Antialias { set { } }

        /// <inheritdoc/>
        public BlendMode BlendMode { set { } }

        /// <summary>
        /// Gives the SVG document of everything drawn so far.
        /// </summary>
        public string ToSvg(double width, double height)
        {
            return $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{F(width)}\" height=\"{F(height)}\">\n{this.body}</svg>\n";
        }

        /// <inheritdoc/>
        public void DrawPath(PathF path) => this.Element("path", $"d=\"{PathData(path)}\"", false);

        /// <inheritdoc/>
        public void FillPath(PathF path, WindingMode windingMode) => this.Element("path", $"d=\"{PathData(path)}\"", true);

        /// <inheritdoc/>
        public void SubtractFromClip(float x, float y, float width, float height)
        {
        }

        /// <inheritdoc/>
        public void ClipPath(PathF path, WindingMode windingMode)
        {
        }

        /// <inheritdoc/>
        public void ClipRectangle(float x, float y, float width, float height)
        {
        }

        /// <inheritdoc/>
        public void DrawLine(float x1, float y1, float x2, float y2) => this.Element("line", $"x1=\"{F(x1)}\" y1=\"{F(y1)}\" x2=\"{F(x2)}\" y2=\"{F(y2)}\"", false);

        /// <inheritdoc/>
        public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, bool clockwise, bool closed)
        {
            var path = new PathF();
            // The closed argument is ignored here, so the arc is always drawn open, unlike MAUI's
            // canvases, which join the arc's ends when closed is true.
            path.AddArc(x, y, x + width, y + height, startAngle, endAngle, clockwise);
            this.DrawPath(path);
        }

        /// <inheritdoc/>
        public void FillArc(float x, float y, float width, float height, float startAngle, float endAngle, bool clockwise)
        {
            var path = new PathF();
            path.AddArc(x, y, x + width, y + height, startAngle, endAngle, clockwise);
            this.FillPath(path, WindingMode.NonZero);
        }

        /// <inheritdoc/>
        public void DrawRectangle(float x, float y, float width, float height) => this.Element("rect", Rect(x, y, width, height), false);

        /// <inheritdoc/>
        public void FillRectangle(float x, float y, float width, float height) => this.Element("rect", Rect(x, y, width, height), true);

        /// <inheritdoc/>
        public void DrawRoundedRectangle(float x, float y, float width, float height, float cornerRadius) => this.Element("rect", Rect(x, y, width, height) + $" rx=\"{F(cornerRadius)}\"", false);

        /// <inheritdoc/>
        public void FillRoundedRectangle(float x, float y, float width, float height, float cornerRadius) => this.Element("rect", Rect(x, y, width, height) + $" rx=\"{F(cornerRadius)}\"", true);

        /// <inheritdoc/>
        public void DrawEllipse(float x, float y, float width, float height) => this.Element("ellipse", Ellipse(x, y, width, height), false);

        /// <inheritdoc/>
        public void FillEllipse(float x, float y, float width, float height) => this.Element("ellipse", Ellipse(x, y, width, height), true);

        /// <inheritdoc/>
        public void DrawString(string value, float x, float y, HorizontalAlignment horizontalAlignment)
        {
            string anchor = horizontalAlignment == HorizontalAlignment.Center ? "middle" : horizontalAlignment == HorizontalAlignment.Right ? "end" : "start";
            this.body.Append(CultureInfo.InvariantCulture, $"<text x=\"{F(x)}\" y=\"{F(y)}\" font-size=\"{F(this.state.FontSize)}\" text-anchor=\"{anchor}\" fill=\"{Hex(this.state.FontColor)}\"{Opacity("fill", this.state.FontColor)}{this.Common()}>{System.Security.SecurityElement.Escape(value)}</text>\n");
        }

        /// <inheritdoc/>
        public void DrawString(string value, float x, float y, float width, float height, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, TextFlow textFlow = TextFlow.ClipBounds, float lineSpacingAdjustment = 0)
        {
            // Vertical alignment, text flow and line spacing are ignored here, and right-aligned
            // text is anchored at x rather than at the box's right edge, unlike MAUI's canvases,
            // which place the text inside the box by both alignments; the baseline is put at the
            // box's middle plus half the font size, so y 10, height 20 and size 12 give 10 + 10 +
            // 6 = 26.
            this.DrawString(value, horizontalAlignment == HorizontalAlignment.Center ? x + (width / 2) : x, y + (height / 2) + (this.state.FontSize / 2), horizontalAlignment);
        }

        /// <inheritdoc/>
        public void DrawText(IAttributedText value, float x, float y, float width, float height) => this.DrawString(value.Text, x, y, width, height, HorizontalAlignment.Left, VerticalAlignment.Top);

        /// <inheritdoc/>
        public void Rotate(float degrees, float x, float y) => this.Concatenate(Matrix3x2.CreateRotation(degrees * MathF.PI / 180, new Vector2(x, y)));

        /// <inheritdoc/>
        public void Rotate(float degrees) => this.Concatenate(Matrix3x2.CreateRotation(degrees * MathF.PI / 180));

        /// <inheritdoc/>
        public void Scale(float sx, float sy) => this.Concatenate(Matrix3x2.CreateScale(sx, sy));

        /// <inheritdoc/>
        public void Translate(float tx, float ty) => this.Concatenate(Matrix3x2.CreateTranslation(tx, ty));

        /// <inheritdoc/>
        public void ConcatenateTransform(Matrix3x2 transform) => this.Concatenate(transform);

        /// <inheritdoc/>
        public void SaveState() => this.states.Push(this.state with { });

        /// <inheritdoc/>
        public bool RestoreState()
        {
            if (this.states.Count == 0)
            {
                return false;
            }

            this.state = this.states.Pop();
            return true;
        }

        /// <inheritdoc/>
        public void ResetState() => this.state = new State();

        /// <inheritdoc/>
        public void SetShadow(SizeF offset, float blur, Color color)
        {
        }

        /// <inheritdoc/>
        public void SetFillPaint(Paint paint, RectF rectangle) => this.state.FillColor = paint?.ToColor() ?? Colors.Transparent;

        /// <inheritdoc/>
        public void DrawImage(Microsoft.Maui.Graphics.IImage image, float x, float y, float width, float height)
        {
        }

        /// <inheritdoc/>
        public SizeF GetStringSize(string value, IFont font, float fontSize) => Syncfusion.Maui.Graphics.Internals.TextMeasureExtensions.Measure(value, fontSize, FontAttributes.None, null);

        /// <inheritdoc/>
        public SizeF GetStringSize(string value, IFont font, float fontSize, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment) => this.GetStringSize(value, font, fontSize);

        private static string F(double value)
        {
            string text = value.ToString("0.##", CultureInfo.InvariantCulture);
            return text == "-0" ? "0" : text;
        }

        private static string Hex(Color color) => color == null ? "none" : color.ToArgbHex().Length == 9 ? "#" + color.ToArgbHex()[3..] : color.ToArgbHex();

        private static string Opacity(string paint, Color color) => color != null && color.Alpha < 1 ? $" {paint}-opacity=\"{F(color.Alpha)}\"" : string.Empty;

        private static string Rect(float x, float y, float width, float height) => $"x=\"{F(x)}\" y=\"{F(y)}\" width=\"{F(width)}\" height=\"{F(height)}\"";

        private static string Ellipse(float x, float y, float width, float height) => $"cx=\"{F(x + (width / 2))}\" cy=\"{F(y + (height / 2))}\" rx=\"{F(width / 2)}\" ry=\"{F(height / 2)}\"";

        private static string PathData(PathF path)
        {
            if (path.SegmentTypes.Contains(PathOperation.Arc))
            {
                path = path.GetFlattenedPath(0.5f, true);
            }

            var data = new StringBuilder();
            var points = path.Points.ToList();
            int index = 0;
            foreach (var operation in path.SegmentTypes)
            {
                (string command, int count) = operation switch
                {
                    PathOperation.Move => ("M", 1),
                    PathOperation.Line => ("L", 1),
                    PathOperation.Quad => ("Q", 2),
                    PathOperation.Cubic => ("C", 3),
                    _ => ("Z", 0),
                };
                data.Append(command);
                for (int i = 0; i < count; i++, index++)
                {
                    data.Append(CultureInfo.InvariantCulture, $"{F(points[index].X)},{F(points[index].Y)} ");
                }
            }

            return data.ToString().TrimEnd();
        }

        private void Concatenate(Matrix3x2 transform) => this.state.Transform = transform * this.state.Transform;

        private void Element(string name, string attributes, bool fill)
        {
            string paint = fill ? $"fill=\"{Hex(this.state.FillColor)}\"{Opacity("fill", this.state.FillColor)}" : $"fill=\"none\" stroke=\"{Hex(this.state.StrokeColor)}\"{Opacity("stroke", this.state.StrokeColor)} stroke-width=\"{F(this.state.StrokeSize)}\"";
            if (!fill && this.state.Dashes is { Length: > 0 })
            {
                paint += $" stroke-dasharray=\"{string.Join(",", this.state.Dashes.Select(dash => F(dash)))}\"";
            }

            this.body.Append(CultureInfo.InvariantCulture, $"<{name} {attributes} {paint}{this.Common()}/>\n");
        }

        private string Common()
        {
            var m = this.state.Transform;
            string transform = m.IsIdentity ? string.Empty : $" transform=\"matrix({F(m.M11)},{F(m.M12)},{F(m.M21)},{F(m.M22)},{F(m.M31)},{F(m.M32)})\"";
            return (this.state.Alpha < 1 ? $" opacity=\"{F(this.state.Alpha)}\"" : string.Empty) + transform;
        }

        private sealed record State
        {
            public float StrokeSize { get; set; } = 1;

            public Color StrokeColor { get; set; } = Colors.Black;

            public Color FillColor { get; set; } = Colors.White;

            public Color FontColor { get; set; } = Colors.Black;

            public float FontSize { get; set; } = 12;

            public float Alpha { get; set; } = 1;

            public float[] Dashes { get; set; }

            public Matrix3x2 Transform { get; set; } = Matrix3x2.Identity;
        }
    }
}
