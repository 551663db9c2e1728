using System;

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// HSV Helper function to convert between HSV and RGB Color values structures.
    /// </summary>
    public static class HSV
    {
        /// <summary>
        /// Convert a HSV color value into a RGB color value.
        /// </summary>
        /// <param name="hsv">HSV value to convert to a RGB value.</param>
        /// <returns>RGB color value represented by this HSV value.</returns>
        public static System.Drawing.Color HSV2Color(HSVValue hsv)
        {
            double r, g, b;

            if (hsv.saturation == 0)    // Acromatic color (gray) no Hue.
            {
                b = hsv.value;
                r = hsv.value;
                g = hsv.value;
            }
            else
            {
                // Hue is in 0..1 here, so h splits the colour wheel into six 60-degree sectors, i
                // picks the sector and d is the fraction through it.
                double h = hsv.hue * 6;
                int i = (int)h;
                double d = h - i;
                double nonSat = hsv.value * (1.0 - hsv.saturation);

                // The modulo folds hue 1.0, where i is 6, back to sector 0, the same red as hue 0.
                switch (i % 6)
                {
                    case 0:
                        b = nonSat;
                        r = hsv.value;
                        g = hsv.value * (1.0 - (hsv.saturation * (1.0 - d)));
                        break;
                    case 1:
                        b = nonSat;
                        r = hsv.value * (1.0 - (hsv.saturation * d));
                        g = hsv.value;
                        break;
                    case 2:
                        b = hsv.value * (1.0 - (hsv.saturation * (1.0 - d)));
                        r = nonSat;
                        g = hsv.value;
                        break;
                    case 3:
                        b = hsv.value;
                        r = nonSat;
                        g = hsv.value * (1.0 - (hsv.saturation * d));
                        break;
                    case 4:
                        b = hsv.value;
                        r = hsv.value * (1.0 - (hsv.saturation * (1.0 - d)));
                        g = nonSat;
                        break;
                    default:
                    case 5:
                        b = hsv.value * (1.0 - (hsv.saturation * d));
                        r = hsv.value;
                        g = nonSat;
                        break;
                }
            }
            // The byte cast truncates, so a value such as 0.999 gives 254, not 255.
            return System.Drawing.Color.FromArgb((byte)(r * 255.0), (byte)(g * 255.0), (byte)(b * 255.0));
        }

        /// <summary>
        /// Convert a RGB color value into a HSV color value.
        /// </summary>
        /// <param name="color">RGB color value to convert into a HSV value.</param>
        /// <returns>HSV value represented by thie RGB value.</returns>
        public static HSVValue Color2HSV(System.Drawing.Color color)
        {
            var max = Math.Max(color.R, Math.Max(color.G, color.B));
            var min = Math.Min(color.R, Math.Min(color.G, color.B));

            return new HSVValue()
            {
                hue = color.GetHue() / 360.0, // value 0.0 ... 360.0
                saturation = max == 0 ? 0.0 : 1.0 - (1.0 * min / max),
                value = max / 255.0
            };
        }
    }
}
