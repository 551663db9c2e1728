using System.Drawing;

namespace ZenriVel.DotNetShared
{
    public static class ColorUtils
    {
        /// <summary>
        /// Blends a colour pair channel by channel: ratio 0 gives the start colour, 1 the end colour.
        /// </summary>
        public static Color Get2ColorBlend(ColorPair colors, double ratio)
        {
            Color c1 = colors.startColor;
            Color c2 = colors.endColor;
            return Color.FromArgb(Blend(c1.A, c2.A, ratio), Blend(c1.R, c2.R, ratio), Blend(c1.G, c2.G, ratio), Blend(c1.B, c2.B, ratio));
        }

        private static int Blend(int start, int end, double ratio)
        {
            return (int)(start + ((end - start) * ratio) + 0.5);
        }
    }
}
