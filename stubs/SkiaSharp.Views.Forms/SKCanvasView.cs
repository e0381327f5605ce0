// Stand-in for SkiaSharp.Views.Forms' SKCanvasView: a Forms view that a platform stand-in paints and touches.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public enum SKTouchAction
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Cancelled,
        Exited
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
        {
            Id = id;
            ActionType = type;
            Location = location;
            InContact = inContact;
        }

        public long Id { get; }

        public SKTouchAction ActionType { get; }

        /// <summary>Where the touch is, in the surface's pixels.</summary>
        public SKPoint Location { get; }

        public bool InContact { get; }

        /// <summary>Set by a handler that wants the rest of the gesture.</summary>
        public bool Handled { get; set; }
    }

    public class SKCanvasView : View
    {
        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public bool EnableTouchEvents
        {
            get => (bool)GetValue(EnableTouchEventsProperty);
            set => SetValue(EnableTouchEventsProperty, value);
        }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        /// <summary>Raised by InvalidateSurface, so that a platform can paint the view again.</summary>
        public event EventHandler SurfaceInvalidated;

        public void InvalidateSurface() => SurfaceInvalidated?.Invoke(this, EventArgs.Empty);

        /// <summary>Platform hook: has the view paint onto the given surface.</summary>
        public void SendPaintSurface(SKSurface surface, SKImageInfo info) => OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));

        /// <summary>Platform hook: hands a touch to the view when it takes touch events.</summary>
        public void SendTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                OnTouch(e);
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected virtual void OnTouch(SKTouchEventArgs e) => Touch?.Invoke(this, e);
    }
}
