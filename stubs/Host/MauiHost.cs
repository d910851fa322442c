// Stand-in for a MAUI platform, used by the example and the tests only: a dispatcher and an
// animation manager on a virtual clock, handlers that measure and arrange views the way platform
// views would (text sizes estimated), and drawing of every GraphicsView onto an SVG canvas.
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;

namespace Syncfusion.Maui.Core.Hosting
{
    /// <summary>
    /// Hosts one view: lays it out at a size, runs its animations and timers, and draws it.
    /// </summary>
    public sealed class MauiHost
    {
        private static readonly HostDispatcher SharedDispatcher = new();

        private readonly IMauiContext mauiContext;

        /// <summary>
        /// Hosts a view and every view later added under it.
        /// </summary>
        public MauiHost(View view)
        {
            DispatcherProvider.SetCurrent(SharedDispatcher);
            this.View = view;
            this.mauiContext = new MauiContext(new HostServices());
            this.Attach(view);
            view.DescendantAdded += (sender, e) => this.Attach(e.Element);
        }

        /// <summary>Gets the hosted view.</summary>
        public View View { get; }

        /// <summary>Gets the animation manager that runs the view's animations.</summary>
        public static HostAnimationManager Animations { get; } = new();

        /// <summary>
        /// Measures and arranges the view at a size.
        /// </summary>
        public void Layout(double width, double height)
        {
            ((IView)this.View).Measure(width, height);
            ((IView)this.View).Arrange(new Rect(0, 0, width, height));
        }

        /// <summary>
        /// Moves the virtual clock on: runs animation frames and the timers that fall due.
        /// </summary>
        public void Advance(double milliseconds)
        {
            for (double time = 0; time < milliseconds; time += 16)
            {
                double step = Math.Min(16, milliseconds - time);
                Animations.Tick(step);
                SharedDispatcher.Tick(step);
            }
        }

        /// <summary>
        /// Draws every visible GraphicsView under the view, in order, and gives the SVG document.
        /// </summary>
        public string DrawSvg()
        {
            var canvas = new SvgCanvas();
            Draw(canvas, this.View, Point.Zero);
            return canvas.ToSvg(this.View.Width, this.View.Height);
        }

        /// <summary>
        /// Finds the views of a type under the view, in drawing order.
        /// </summary>
        public IEnumerable<T> Find<T>()
        {
            return Descendants(this.View).OfType<T>();
        }

        private static IEnumerable<IVisualTreeElement> Descendants(IVisualTreeElement element)
        {
            yield return element;
            foreach (var child in Children(element))
            {
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private static IEnumerable<IVisualTreeElement> Children(IVisualTreeElement element)
        {
            return element.GetVisualChildren().OrderBy(child => child is IView view ? view.ZIndex : 0);
        }

        private static void Draw(ICanvas canvas, IVisualTreeElement element, Point origin)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    return;
                }

                origin = new Point(origin.X + visual.Frame.X, origin.Y + visual.Frame.Y);
                if (visual is GraphicsView graphicsView && graphicsView.Drawable != null)
                {
                    canvas.SaveState();
                    canvas.Translate((float)origin.X, (float)origin.Y);
                    graphicsView.Drawable.Draw(canvas, new RectF(0, 0, (float)visual.Width, (float)visual.Height));
                    canvas.RestoreState();
                }
            }

            foreach (var child in Children(element))
            {
                Draw(canvas, child, origin);
            }
        }

        private void Attach(Element element)
        {
            if (element is VisualElement visual && visual.Handler == null)
            {
                visual.Handler = new HostHandler(this.mauiContext);
            }

            foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            {
                this.Attach(child);
            }
        }

        private sealed class HostServices : IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IAnimationManager))
                {
                    return Animations;
                }

                return serviceType == typeof(IDispatcher) ? SharedDispatcher : null;
            }
        }
    }

    /// <summary>
    /// Runs animations on the host's virtual clock.
    /// </summary>
    public sealed class HostAnimationManager : IAnimationManager
    {
        private readonly List<Microsoft.Maui.Animations.Animation> animations = new();

        /// <inheritdoc/>
        public ITicker Ticker { get; } = new HostTicker();

        /// <inheritdoc/>
        public double SpeedModifier { get; set; } = 1;

        /// <inheritdoc/>
        public bool AutoStartTicker { get; set; } = true;

        /// <inheritdoc/>
        public void Add(Microsoft.Maui.Animations.Animation animation)
        {
            if (!this.animations.Contains(animation))
            {
                this.animations.Add(animation);
            }
        }

        /// <inheritdoc/>
        public void Remove(Microsoft.Maui.Animations.Animation animation)
        {
            this.animations.Remove(animation);
        }

        internal void Tick(double milliseconds)
        {
            foreach (var animation in this.animations.ToList())
            {
                animation.Tick(milliseconds * this.SpeedModifier);
                if (animation.HasFinished)
                {
                    this.animations.Remove(animation);
                    animation.RemoveFromParent();
                }
            }
        }

        private sealed class HostTicker : ITicker
        {
            public bool IsRunning { get; private set; }

            public bool SystemEnabled => true;

            public int MaxFps { get; set; } = 60;

            public Action Fire { get; set; }

            public void Start() => this.IsRunning = true;

            public void Stop() => this.IsRunning = false;
        }
    }

    /// <summary>
    /// Runs dispatched work at once and delayed work when the virtual clock reaches it.
    /// </summary>
    internal sealed class HostDispatcher : IDispatcher, IDispatcherProvider
    {
        private readonly List<(double Due, Action Action)> delayed = new();

        private double now;

        public bool IsDispatchRequired => false;

        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            this.delayed.Add((this.now + delay.TotalMilliseconds, action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException("The host has no timers.");

        public IDispatcher GetForCurrentThread() => this;

        internal void Tick(double milliseconds)
        {
            this.now += milliseconds;
            foreach (var item in this.delayed.Where(item => item.Due <= this.now).ToList())
            {
                this.delayed.Remove(item);
                item.Action();
            }
        }
    }

    /// <summary>
    /// Measures and arranges a view the way a platform view would.
    /// </summary>
    internal sealed class HostHandler : IViewHandler
    {
        internal HostHandler(IMauiContext mauiContext)
        {
            this.MauiContext = mauiContext;
        }

        public object PlatformView => null;

        public IElement VirtualView { get; private set; }

        public IMauiContext MauiContext { get; private set; }

        public bool HasContainer { get; set; }

        public object ContainerView => null;

        IView IViewHandler.VirtualView => (IView)this.VirtualView;

        public void SetMauiContext(IMauiContext mauiContext) => this.MauiContext = mauiContext;

        public void SetVirtualView(IElement view) => this.VirtualView = view;

        public void UpdateValue(string property)
        {
        }

        public void Invoke(string command, object args = null)
        {
        }

        public void DisconnectHandler() => this.VirtualView = null;

        public Size GetDesiredSize(double widthConstraint, double heightConstraint)
        {
            var view = (IView)this.VirtualView;
            Size size = view switch
            {
                ICrossPlatformLayout layout => layout.CrossPlatformMeasure(widthConstraint, heightConstraint),
                ILabel label => Syncfusion.Maui.Graphics.Internals.TextMeasureExtensions.Measure(label.Text ?? string.Empty, (float)label.Font.Size, FontAttributes.None, null),
                _ => Size.Zero,
            };
            return new Size(view.Width >= 0 ? view.Width : size.Width, view.Height >= 0 ? view.Height : size.Height);
        }

        public void PlatformArrange(Rect frame)
        {
            if (this.VirtualView is ICrossPlatformLayout layout)
            {
                layout.CrossPlatformArrange(new Rect(0, 0, frame.Width, frame.Height));
            }
        }
    }
}
