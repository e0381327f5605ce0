/*
 * Defines the game's shared palette as static read-only properties. Each access builds a fresh
 * Xamarin.Forms Color from 0–255 channel values, a hex string or a built-in color.
 */
using Xamarin.Forms;

namespace ZalvoTec
{
    public static class Colors
    {
        /// <summary>
        /// Alpha 240 of 255 leaves this black about 94 percent opaque.
        /// </summary>
        public static Color Black => Color.FromRgba(0,0,0,240);
        public static Color Grey => Color.FromRgb(191,191,191);
        public static Color White => Color.White;
        /// <summary>
        /// Alpha 127 of 255 gives white at roughly half opacity.
        /// </summary>
        public static Color White50 => Color.FromRgba(255, 255, 255, 127);
        public static Color Violet => Color.FromHex("#484DCB");
        public static Color TimerBackgroundColor => Color.FromHex("#13879E");
        public static Color ScoreTextColor => Color.FromHex("#476788");
        public static Color BestScoreTextColor => Color.FromHex("#C46A2E");
        public static Color LastLevelTitleColor => Color.FromHex("#050420");
        public static Color LevelFailedColor => Color.FromHex("#E83C25");
        public static Color LevelCompleteColor => Color.FromHex("#09B705");
        public static Color LevelCongratsColor => Color.FromHex("#F9733A");
        public static Color ProgressBackgroundColor => Color.FromHex("#003A60");
        public static Color ProgressColor => Color.FromHex("#FF9539");
    }
}
