using System.Drawing;  // Color

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// An effect that creates vertical moving lines of color
    /// </summary>
    internal sealed class EffectLinesVertical : JalneVia
    {
        private IntRange m_Spacing = new IntRange(1, 20, "Small", "Large");
        private IntRange m_Speed = new IntRange(0, 50, "Slow", "Fast");
        /// <summary>
        /// Kept fractional so slow speeds still move the lines a little each frame; only the
        /// integer part is used to place them.
        /// </summary>
        private double state;   // maintain state as a floating point value

        /// <summary>
        /// The direction the lines are cycling.
        /// </summary>
        public enum VerticalLineDirection
        {
            /// <summary>
            /// Lines are shifting right in the preview.
            /// </summary>
            Left_to_Right,
            /// <summary>
            /// Lines are shifting left in the preview.
            /// </summary>
            Right_to_Left,
        };

        /// <summary>
        /// The direction the lines are cycling.
        /// </summary>
        public VerticalLineDirection e_Direction { get; set; }

        /// <summary>
        /// The space between the lines in the preview.
        /// </summary>
        public IntRange e_Spacing
        {
            get
            {
                return this.m_Spacing;
            }
        }

        /// <summary>
        /// The velocity at which the lines are cycling in the preview.
        /// </summary>
        public IntRange e_Speed
        {
            get
            {
                return this.m_Speed;
            }
        }

        /// <summary>
        /// Convert the current effect parameter settings into a string.
        /// </summary>
        /// <returns>A string encoding the effect parameter settings</returns>
        public override string Parms2String()
        {
            return this.e_Direction.ToString() + EffectBaseClass.parmsep +
                this.e_Spacing.ToString() + EffectBaseClass.parmsep +
                this.e_Speed.ToString();
        }

        /// <summary>
        /// Set the effect parameters based on a string encoding them.
        /// </summary>
        /// <param name="parmString">The string encoding the effect parameter values.</param>
        /// <remarks>This is typically the reverse of the Parm2String function.</remarks>
        public override void String2Parms(string parmString)
        {
            ResetParms();
            var parms = parmString.Split(EffectBaseClass.parmsepch);
            if (parms.Length > 0)
            {
                VerticalLineDirection vd;
                // An unparsable direction leaves vd at its default, Left_to_Right.
                System.Enum.TryParse<VerticalLineDirection>(parms[0], out vd);
                this.e_Direction = vd;
            }
            if (parms.Length > 1)
            {
                this.e_Spacing.FromString(parms[1]);
            }
            if (parms.Length > 2)
            {
                this.e_Speed.FromString(parms[2]);
            }
        }

        /// <summary>
        /// Reset the effects parameters back to some default values.
        /// </summary>
        public override void ResetParms()
        {
            this.e_Direction = VerticalLineDirection.Left_to_Right;
            this.e_Spacing.SetLockedValue(4);
            this.e_Speed.SetLockedValue(12);
        }

        /// <summary>
        /// Reset the state back to zero.
        /// </summary>
        /// <param name="newEffect">True if a new effect is getting ready to play.</param>
        public override void ResetState(bool newEffect)
        {
            if (newEffect)
            {
                this.state = 0;
            }
        }

        /// <summary>
        /// Convert the effect parameters into a RenderBuffer state.
        /// </summary>
        /// <remarks>This is the primary rendering function for an effect</remarks>
        public override void Render()
        {
            var height = this.buffer.height;
            var width = this.buffer.width;

            if (height == 0 || width == 0)
            {
                return;
            }

            this.buffer.Clear();

            var lineSpacing = this.e_Spacing.GetValue(this.buffer.TimeRatio);
            var arrayColors = this.buffer.ColorCount;
            var iState = (int)state;
            // The remainder is the x position of the first line; as state grows by one, every line
            // moves over by one column.
            var xOffset = iState % lineSpacing;     // find start for mod to fill out first line of colors
            // The colour index drops by one each time the lines move a full spacing, so colours
            // appear to travel with the lines rather than stay fixed in place.
            var colorIndex = arrayColors - (iState / lineSpacing % arrayColors) - 1;
            while (xOffset < width)
            {
                // Right_to_Left mirrors the same layout, measuring x from the right edge.
                var lineX = this.e_Direction == VerticalLineDirection.Left_to_Right ? xOffset : (width - xOffset - 1);
                DrawVerticalLine(lineX, 0, height, this.buffer.GetColor(colorIndex)); // draw the vertial line
                colorIndex = (colorIndex + 1) % arrayColors;    // rotate to next color in the color array.
                xOffset += lineSpacing;                         // skip lineSpacing to the next line
            }

            // At the top speed state grows by exactly one per frame, so lines move one column per
            // frame; speed 12 of 50 moves 0.24 columns per frame.
            state += this.e_Speed.GetValue(this.buffer.TimeRatio) / (double)this.e_Speed.Maximum;
        }

        /// <summary>
        /// A simple function that draws a vertical line from x,y0 to x,y1 with a specific color.
        /// </summary>
        /// <param name="x">The x coordinate to draw the vertical line.</param>
        /// <param name="y0">The y0 coordinate where to start drawing the vertical line.</param>
        /// <param name="y1">The y1 coordinate where to end drawing the vertical line.</param>
        /// <param name="color">The color to use to draw the vertical line.</param>
        private void DrawVerticalLine(int x, int y0, int y1, Color color)
        {
            for (var y = y0; y < y1; y++)
            {
                this.buffer.SetColor(x, y, color);
            }
        }
    }
}
