/*
 * Replaces the renderer for every Forms Label to trim the extra vertical space Android puts around
 * text. Font padding is switched off. Each SetPadding call stores the requested top and bottom,
 * which PaddingTop and PaddingBottom report back, while the view itself receives padding reduced
 * by half the line spacing and shifted by a quarter of the font's bottom metric. Text size changes
 * rerun that adjustment.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using System;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;
using Math = System.Math;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(ZalvoTec.Droid.Renderers.NoPaddingLabelRenderer))]

namespace ZalvoTec.Droid.Renderers
{
    public class NoPaddingLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// Storing the requested values means reading the padding returns what callers set, so
        /// SetTextSize reapplies the original request instead of compounding the adjustment.
        /// </summary>
        private int _fakePaddingTop;
        private int _fakePaddingBottom;
        public override int PaddingTop => _fakePaddingTop;
        public override int PaddingBottom => _fakePaddingBottom;

        public NoPaddingLabelRenderer(Context context) : base(context)
        {
            SetIncludeFontPadding(false);
        }
        
        public override void SetPadding(int left, int top, int right, int bottom)
        {
            _fakePaddingTop = top;
            _fakePaddingBottom = bottom;

            // For example, a line height of 24 and a text size of 20 give a spacing of 4, so the
            // half is 2. A font bottom of 5.2 gives 1.3, which rounds to 1. A requested 10/10 then
            // becomes 7 at the top and 9 at the bottom.
            var lineSpacing = LineHeight - TextSize;
            var halfLineSpacing = (int)Math.Round(lineSpacing / 2.0f);
            var fontMetricsBottom = (int)Math.Round(Paint.GetFontMetrics().Bottom * 0.25f);

            base.SetPadding(left, top - halfLineSpacing - fontMetricsBottom, right, bottom - halfLineSpacing + fontMetricsBottom);
        }

        public override void SetTextSize(ComplexUnitType unit, float size)
        {
            base.SetTextSize(unit, size);

            // Line height and font metrics depend on text size, so the requested padding is
            // recomputed after each size change.
            SetPadding(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom);
        }
    }
}
