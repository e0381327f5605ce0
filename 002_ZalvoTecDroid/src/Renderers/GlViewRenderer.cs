/*
 * Drives an SKGLView's continuous drawing from the display's frame pulse rather than from a
 * continuous GL render mode. The constructor derives the display's frame period. SetupRenderLoop
 * puts the surface into render-on-demand mode and registers a Choreographer callback when the
 * element wants a render loop. Each DoFrame registers itself again for the next frame and asks for
 * a redraw only if it runs early enough in the frame, so late frames are skipped instead of piling
 * up. Toggling HasRenderLoop adds or removes the callback, and disposal removes it.
 */
using Android.Content;
using Android.Opengl;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using SkiaSharp.Views.Android;
using SkiaSharp.Views.Forms;
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Math = System.Math;

[assembly: Xamarin.Forms.ExportRenderer(typeof(SKGLView), typeof(ZalvoTec.Droid.Renderers.GlViewRenderer))]

namespace ZalvoTec.Droid.Renderers
{
    public class GlViewRenderer : SKGLViewRenderer, Choreographer.IFrameCallback
    {
        private readonly long _refreshPeriodNanos;

        public GlViewRenderer(Context context) : base(context)
        {
            var windowManager = Context.GetSystemService("window").JavaCast<IWindowManager>();
            // On a 60 Hz display, 1e9 / 60 rounds to about 16,666,667 ns per frame.
            _refreshPeriodNanos = (long)Math.Round(1_000_000_000.0f / windowManager.DefaultDisplay.RefreshRate);
        }

        protected override void SetupRenderLoop(bool oneShot)
        {
            if (oneShot)
            {
                Control.RequestRender();
            }

            // In WhenDirty mode the GL thread draws only after RequestRender, so the pacing of
            // frames comes entirely from the frame callback.
            Control.RenderMode = Rendermode.WhenDirty;

            if (Element.HasRenderLoop)
            {
                Choreographer.Instance.PostFrameCallback(this);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == SKGLView.HasRenderLoopProperty.PropertyName)
            {
                if (Element.HasRenderLoop)
                {
                    Choreographer.Instance.PostFrameCallback(this);
                }
                else
                {
                    Choreographer.Instance.RemoveFrameCallback(this);
                }
            }
        }

        public void DoFrame(long frameTimeNanos)
        {
            // A Choreographer callback fires once, so posting it again first keeps the loop alive
            // even when this frame's draw is skipped.
            Choreographer.Instance.PostFrameCallback(this);

            // The threshold leaves a 2 ms margin. At 60 Hz, 16,666,667 − 2,000,000 = 14,666,667
            // ns, so a render is requested only if this callback runs less than about 14.7 ms
            // after the frame's timestamp.
            var choreographerThreshold = _refreshPeriodNanos - 2000000L;
            if (JavaSystem.NanoTime() - frameTimeNanos < choreographerThreshold)
            {
                Control.RequestRender();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The self-reposting frame callback is removed, so a disposed renderer is not called
            // on the next frame.
            Choreographer.Instance.RemoveFrameCallback(this);
            base.Dispose(disposing);
        }
    }
}
