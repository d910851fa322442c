namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// One drawing view of the plot area; it draws through the action the plot area gives it.
    /// </summary>
    internal class MapRenderer : GraphicsView, IDrawable
    {
        private readonly Action<ICanvas> drawAction;

        internal MapRenderer(Action<ICanvas> drawAction)
        {
            this.drawAction = drawAction;
            this.Drawable = this;
            this.InputTransparent = true;
            MapPlotArea.Fill(this);
        }

        /// <summary>
        /// Asks for the view to be drawn again.
        /// </summary>
        internal void InvalidateDrawable()
        {
            this.Invalidate();
        }

        /// <summary>
        /// Draws a shape layer's segments, blending the fill and stroke of the segments whose
        /// selection or hover animation runs.
        /// </summary>
        internal static void DrawShapes(ICanvas canvas, ShapeHelper helper)
        {
            canvas.SaveState();
            var animated = new[] { helper.CurrentSelectedSegment, helper.PreviousSelectedSegment, helper.CurrentHoveredSegment, helper.PreviousHoveredSegment };
            foreach (var segment in helper.Segments.Where(segment => segment.Path != null))
            {
                Color fill = segment.ShapeFill.ToColor();
                Color stroke = segment.ShapeStroke.ToColor();
                if (helper.AnimationValue is float value && animated.Contains(segment))
                {
                    fill = segment.OldShapeFill == null ? fill : Utility.ColorLerp(segment.OldShapeFill.ToColor(), fill, value);
                    stroke = segment.OldShapeStroke == null ? stroke : Utility.ColorLerp(segment.OldShapeStroke.ToColor(), stroke, value);
                }

                // Lines are built open and drawn with the stroke alone.
                if (segment.Path.Closed)
                {
                    canvas.FillColor = fill;
                    canvas.FillPath(segment.Path);
                }

                canvas.StrokeColor = stroke;
                canvas.StrokeSize = (float)segment.ShapeStrokeThickness;
                canvas.DrawPath(segment.Path);
            }

            canvas.RestoreState();
        }

        /// <summary>
        /// Draws a shape layer's bubbles; hovered ones with the hover stroke and the animated
        /// opacity.
        /// </summary>
        internal static void DrawBubbles(ICanvas canvas, ShapeHelper helper, IShapeLayer shapeLayer)
        {
            var settings = shapeLayer.BubbleSettings;
            if (!shapeLayer.ShowBubbles || settings == null)
            {
                return;
            }

            canvas.SaveState();
            foreach (var bubble in helper.MapBubbleCollection.Values.Where(bubble => bubble.BubbleFill != null))
            {
                float opacity = (float)settings.Opacity;
                Brush stroke = settings.Stroke;
                double thickness = settings.StrokeThickness;
                if (bubble.IsBubbleHovered)
                {
                    stroke = settings.HoverStroke ?? stroke;
                    thickness = double.IsNaN(settings.HoverStrokeThickness) ? thickness : settings.HoverStrokeThickness;
                    opacity = helper.AnimationBubbleValue is float hoverValue ? hoverValue : opacity;
                }
                else if (bubble == helper.PreviousHoveredBubble && helper.AnimationBubbleResetValue is float resetValue)
                {
                    opacity = resetValue;
                }

                ShapeHelper.DrawBubble(bubble, canvas, stroke.ToColor(), (float)thickness, opacity);
            }

            canvas.RestoreState();
        }

        void IDrawable.Draw(ICanvas canvas, RectF dirtyRect)
        {
            this.drawAction(canvas);
        }
    }
}
