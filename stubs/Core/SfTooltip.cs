// Stand-in for the outside tooltip view: it places itself by its target and hides itself again
// after its duration.
namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// Where a tooltip goes relative to its target.
    /// </summary>
    public enum TooltipPosition
    {
        /// <summary>Above the target, or below it where there is no room above.</summary>
        Auto,
    }

    /// <summary>
    /// A view shown over an absolute layout, next to a target rectangle, for a while.
    /// </summary>
    public class SfTooltip : ContentView
    {
        private int showCount;

        /// <summary>Creates a hidden tooltip.</summary>
        public SfTooltip()
        {
            this.IsVisible = false;
        }

        /// <summary>Gets or sets where the tooltip goes relative to its target.</summary>
        public TooltipPosition Position { get; set; }

        /// <summary>Gets or sets how many seconds the tooltip stays shown.</summary>
        public double Duration { get; set; } = 2;

        /// <summary>
        /// Places the tooltip above the target's centre (below it where there is no room), kept
        /// inside the owner, shows it and hides it again after Duration.
        /// </summary>
        public void Show(Rect ownerBounds, Rect targetBounds, bool animated = false)
        {
            var size = ((IView)this).Measure(ownerBounds.Width, ownerBounds.Height);
            double x = targetBounds.Center.X - (size.Width / 2);
            double y = targetBounds.Top - size.Height;
            if (y < ownerBounds.Top)
            {
                y = targetBounds.Bottom;
            }

            x = Math.Max(ownerBounds.Left, Math.Min(x, ownerBounds.Right - size.Width));
            y = Math.Max(ownerBounds.Top, Math.Min(y, ownerBounds.Bottom - size.Height));
            AbsoluteLayout.SetLayoutBounds(this, new Rect(x, y, size.Width, size.Height));
            this.IsVisible = true;
            int count = ++this.showCount;
            this.Dispatcher?.DispatchDelayed(TimeSpan.FromSeconds(this.Duration), () =>
            {
                if (count == this.showCount)
                {
                    this.IsVisible = false;
                }
            });
        }
    }
}
