/*
 * Renders the shared ProgressBar element on a SkiaSharp canvas view. The native canvas's paint
 * event is forwarded to the element's OnPaintSurface, with the surface and image info wrapped in
 * the Forms event type, so all drawing stays in shared code. Any element property change
 * invalidates the canvas, which triggers a fresh paint.
 */
using Android.Content;
using ZalvoTec.UI;
using SkiaSharp.Views.Android;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ZalvoTec.UI.ProgressBar), typeof(ZalvoTec.Droid.Renderers.ProgressBarViewRenderer))]

namespace ZalvoTec.Droid.Renderers
{
    public class ProgressBarViewRenderer : ViewRenderer<ProgressBar, SKCanvasView>
    {
        public ProgressBarViewRenderer(Context context) : base(context)
        {
        }

        protected override SKCanvasView CreateNativeControl()
        {
            var canvasView = new SKCanvasView(Context);
            // The handler is attached before the first invalidate so the initial paint reaches the
            // element.
            canvasView.PaintSurface += CanvasViewOnPaintSurface;
            canvasView.Invalidate();
            return canvasView;
        }

        private void CanvasViewOnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            Element.OnPaintSurface(new SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs(e.Surface, e.Info));
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            base.OnElementChanged(e);

            // Creating the canvas only when Control is null keeps a single canvas and a single
            // paint subscription across element changes.
            if (Control == null)
            {
                SetNativeControl(CreateNativeControl());
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            Control?.Invalidate();
        }
    }
}
