// Stand-in for SkiaSharp.Views.Forms' SKGLView: a Forms view that a platform stand-in paints; there is no GPU here.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintGLSurfaceEventArgs : EventArgs
    {
        public SKPaintGLSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKGLView : View
    {
        public static readonly BindableProperty HasRenderLoopProperty =
            BindableProperty.Create(nameof(HasRenderLoop), typeof(bool), typeof(SKGLView), false);

        /// <summary>Whether the platform should paint the view frame after frame.</summary>
        public bool HasRenderLoop
        {
            get => (bool)GetValue(HasRenderLoopProperty);
            set => SetValue(HasRenderLoopProperty, value);
        }

        /// <summary>Always null: the surfaces here are drawn in memory.</summary>
        public GRContext GRContext => null;

        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        /// <summary>Raised by InvalidateSurface, so that a platform can paint the view again.</summary>
        public event EventHandler SurfaceInvalidated;

        public void InvalidateSurface() => SurfaceInvalidated?.Invoke(this, EventArgs.Empty);

        /// <summary>Platform hook: has the view paint onto the given surface.</summary>
        public void SendPaintSurface(SKSurface surface, SKImageInfo info) => OnPaintSurface(new SKPaintGLSurfaceEventArgs(surface, info));

        protected virtual void OnPaintSurface(SKPaintGLSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);
    }
}
