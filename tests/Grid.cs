using System.Drawing;
using System.Linq;
using ZenriVel.PixelEditor.Effects;

/// <summary>
/// Drives an effect as a host does, and reads its grid back as text.
/// </summary>
internal static class Grid
{
    /// <summary>
    /// A buffer with a palette of red, lime and blue, handed to the effect, which is then reset
    /// and given the settings string (when not null).
    /// </summary>
    public static T Start<T>(T effect, int width, int height, string parms) where T : EffectBaseClass
    {
        effect.buffer = new EffectBufferClass(width, height);
        foreach (var color in new[] {Color.Red, Color.Lime, Color.Blue})
        {
            effect.buffer.Palette.AddEntry(color, color, true);
        }
        effect.ResetParms();
        if (parms != null)
        {
            effect.String2Parms(parms);
        }
        effect.ResetState(true);
        return effect;
    }

    /// <summary>
    /// Renders one frame, then moves both frame counters on.
    /// </summary>
    public static void Frame(EffectBaseClass effect)
    {
        effect.Render();
        effect.buffer.EffectTick++;
        effect.buffer.AbsoluteTick++;
    }

    /// <summary>
    /// '.' for black, 'r', 'g', 'b' for the palette's colours, 'W' for white, '?' for others.
    /// </summary>
    public static char Code(Color c)
    {
        int i = new[] {Color.Black, Color.Red, Color.Lime, Color.Blue, Color.White}.Select(p => p.ToArgb()).ToList().IndexOf(c.ToArgb());
        return i < 0 ? '?' : ".rgbW"[i];
    }

    /// <summary>
    /// Row y from left to right; row 0 is the bottom row.
    /// </summary>
    public static string Row(EffectBufferClass buffer, int y)
    {
        return new string(Enumerable.Range(0, buffer.width).Select(x => Code(buffer.GetPixel(x, y))).ToArray());
    }

    /// <summary>
    /// Column x from the bottom row up.
    /// </summary>
    public static string Column(EffectBufferClass buffer, int x)
    {
        return new string(Enumerable.Range(0, buffer.height).Select(y => Code(buffer.GetPixel(x, y))).ToArray());
    }

    /// <summary>
    /// The lit pixels' bounds, x from the left and y from the bottom (so Top is the lowest lit
    /// row), or Rectangle.Empty.
    /// </summary>
    public static Rectangle Lit(EffectBufferClass buffer)
    {
        var lit = (from x in Enumerable.Range(0, buffer.width)
                   from y in Enumerable.Range(0, buffer.height)
                   where buffer.GetPixel(x, y).ToArgb() != Color.Black.ToArgb()
                   select new Point(x, y)).ToList();
        if (lit.Count == 0)
        {
            return Rectangle.Empty;
        }
        int left = lit.Min(p => p.X), bottom = lit.Min(p => p.Y);
        return new Rectangle(left, bottom, lit.Max(p => p.X) - left + 1, lit.Max(p => p.Y) - bottom + 1);
    }
}
