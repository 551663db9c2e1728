/*
 * Draws evenly spaced, full-width horizontal lines that scroll one row at a time and cycle through
 * the buffer's colors, driven by a fractional state counter that grows on each render.
 * Parms2String writes direction, spacing and speed in that order, and String2Parms reads them
 * back. String2Parms starts from ResetParms, so any missing fields keep their defaults.
 */
using System;
using System.Drawing;

namespace ZenriVel.PixelEditor.Effects
{
    internal sealed class EffectLinesHorizontal : JalneVia
    {
        public enum HorizontalLineDirection
        {
            Bottom_to_Top,
            Top_to_Bottom
        }

        public HorizontalLineDirection e_Direction { get; set; }
        private IntRange m_Spacing = new IntRange(1, 20, "Small", "Large");
        private IntRange m_Speed = new IntRange(0, 50, "Slow", "Fast");

        public IntRange e_Spacing
        {
            get { return m_Spacing; }
        }

        public IntRange e_Speed
        {
            get { return m_Speed; }
        }

        public override string Parms2String()
        {
            return e_Direction.ToString() + parmsep + e_Spacing.ToString() + parmsep + e_Speed.ToString();
        }

        public override void String2Parms(string parmString)
        {
            ResetParms();
            string[] parts = parmString.Split(parmsepch);

            if (parts.Length > 0)
            {
                HorizontalLineDirection direction;
                // When the text cannot be parsed, TryParse sets direction to the enum default,
                // Bottom_to_Top, so bad input quietly falls back to that direction.
                Enum.TryParse<HorizontalLineDirection>(parts[0], out direction);
                e_Direction = direction;
            }

            if (parts.Length > 1)
            {
                e_Spacing.FromString(parts[1]);
            }
            if (parts.Length > 2)
            {
                e_Speed.FromString(parts[2]);
            }
        }

        public override void ResetParms()
        {
            e_Direction = HorizontalLineDirection.Bottom_to_Top;
            e_Spacing.SetLockedValue(4);
            e_Speed.SetLockedValue(12);
        }

        public override void ResetState(bool newEffect)
        {
            // Only a newly chosen effect rewinds the scroll; otherwise the animation keeps its
            // current position.
            if (newEffect)
            {
                state = 0;
            }
        }

        public override void Render()
        {
            int height = buffer.height;
            int width = buffer.width;

            if (height == 0 || width == 0)
            {
                return;
            }

            // Clear the buffer so that we build up the new image on a fresh slate
            buffer.Clear();

            int spacing = e_Spacing.GetValue(buffer.TimeRatio);
            int colorCount = buffer.ColorCount;

            int stateMod = (int)state;
            // Worked example: state 7, spacing 4 and three colors give pos 3 and color 3 - (1 % 3)
            // - 1 = 1, so lines land on rows 3, 7, 11 and so on with colors 1, 2, 0.
            int pos = stateMod % spacing;
            int color = colorCount - ((stateMod / spacing) % colorCount) - 1;
            while (pos < height)
            {
                // Bottom_to_Top uses pos as the row directly. The other direction mirrors it.
                int y = e_Direction == HorizontalLineDirection.Bottom_to_Top ? pos : height - pos - 1;
                DrawHorizontalLine(y, 0, width, buffer.GetColor(color));
                color = (color + 1) % colorCount;
                pos += spacing;
            }

            // Each frame adds speed divided by the range maximum. A speed of 12 against a maximum
            // of 50 adds 0.24, so the pattern shifts one row about every four to five frames.
            state += e_Speed.GetValue(buffer.TimeRatio) / (double)e_Speed.Maximum;
        }

        private double state;

        private void DrawHorizontalLine(int y, int x0, int x1, Color color)
        {
            for (int x = x0; x < x1; x++)
            {
                buffer.SetColor(x, y, color);
            }
        }
    }
}
