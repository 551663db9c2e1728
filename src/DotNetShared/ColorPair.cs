using System.Drawing;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// A palette entry: the colour at an effect's start and the colour at its end.
    /// </summary>
    public class ColorPair
    {
        public Color startColor;
        public Color endColor;

        public ColorPair(Color newStartColor, Color newEndColor)
        {
            this.startColor = newStartColor;
            this.endColor = newEndColor;
        }
    }
}
