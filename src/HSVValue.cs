namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// A colour as hue, saturation and value, each from 0 to 1.
    /// </summary>
    public struct HSVValue
    {
        public double hue;
        public double saturation;
        public double value;
    }
}
