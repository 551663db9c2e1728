using System;

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// An effect that animate some moving text in the preview window.
    /// </summary>
    internal sealed class EffectText : JalneVia
    {
        /// <summary>
        /// The text being displayed by this effect.
        /// </summary>
        private string _Text = string.Empty;

        /// <summary>
        /// The size of the font for the text being displayed.
        /// </summary>
        private IntRange m_Font_Size = new IntRange(0, 150, "Small", "Large");

        /// <summary>
        /// The speed the text moves on the preview window.
        /// </summary>
        private IntRange m_Speed = new IntRange(0, 50, "Slow", "Fast");

        /// <summary>
        /// The direction and magnitude the text is offset from the center when the animation starts.
        /// </summary>
        private IntRange m_Position_Offset = new IntRange(-50, 50, "", "");

        /// <summary>
        /// How long the text hold at the end of the animation before repeating.
        /// </summary>
        private IntRange m_PeekABoo_Hold_Time = new IntRange(0, 100, "Short", "Long");

        /// <summary>
        /// The height of a bounce action to occur just as it reaches the end of the animation
        /// </summary>
        /// <remarks>Without Bounce, the text would continue through its animation until it is offscreen.
        /// With Bounce, the text will bounce up and off the left side of the display.
        /// The wider the preview window, the higher the bounce needs to be to be visable.</remarks>
        private IntRange m_Bounce = new IntRange(0, 100, "None", "Large");

        /// <summary>
        /// To text last rendered.
        /// </summary>
        /// <remarks>This is used to detect when the text changes so a new bitmap can be built with the new text</remarks>
        private string lastText = string.Empty;

        /// <summary>
        /// The last font size rendered.
        /// </summary>
        /// <remarks>This is used to detect when the font size changes so a new bitmap can be built at the new size</remarks>
        private int lastFontSize = -1;

        /// <summary>
        /// The bitmap containing the text being displayed to rendering EffectText.
        /// </summary>
        private System.Drawing.Bitmap bitmap;

        private double xOffset; // subpixel offset
        private double yOffset; // subpixel offset

        private bool resetLocation = true;

        /// <summary>
        /// The text being displayed by this effect.
        /// </summary>
        public string e_Text
        {
            get { return this._Text; }
            set { this._Text = value; }
        }

        /// <summary>
        /// The size of the font for the text being displayed.
        /// </summary>
        public IntRange e_Font_Size
        {
            get
            {
                return this.m_Font_Size;
            }
        }


        /// <summary>
        /// The direction the text is moving during its animation.
        /// </summary>
        public EffectBaseClass.RectangleMovement e_Movement { get; set; }

        /// <summary>
        /// The speed the text moves on the preview window.
        /// </summary>
        public IntRange e_Speed
        {
            get
            {
                return this.m_Speed;
            }
        }

        /// <summary>
        /// The direction and magnitude the text is offset from the center when the animation starts.
        /// </summary>
        public IntRange e_Position_Offset
        {
            get
            {
                return this.m_Position_Offset;
            }
        }

        /// <summary>
        /// How long the text hold at the end of the animation before repeating.
        /// </summary>
        public IntRange e_PeekABoo_Hold_Time
        {
            get
            {
                return this.m_PeekABoo_Hold_Time;
            }
        }

        /// <summary>
        /// The height of a bounce action to occur just as it reaches the end of the animation
        /// </summary>
        /// <remarks>Without Bounce, the text would continue through its animation until it is offscreen.
        /// With Bounce, the text will bounce up and off the left side of the display.
        /// The wider the preview window, the higher the bounce needs to be to be visable.</remarks>
        public IntRange e_Bounce
        {
            get
            {
                return this.m_Bounce;
            }
        }

        /// <summary>
        /// AFter text reaches the end of the animation, loop and repeat it again from the start.
        /// </summary>
        public bool e_Repeat { get; set; }

        /// <summary>
        /// COnvert the current effect parameter settings into a string.
        /// </summary>
        /// <returns>A string encoding the effect parameter settings</returns>
        public override string Parms2String()
        {
            // The fields are joined in a fixed order that String2Parms reads back by position, so
            // a new field must go at the end to keep old strings loading. The text is
            // percent-escaped so a separator typed by the user cannot split it.
            return System.Uri.EscapeDataString(this.e_Text) + EffectBaseClass.parmsep + this.e_Font_Size.ToString() +
                EffectBaseClass.parmsep + this.e_Movement.ToString() +
                EffectBaseClass.parmsep + this.e_Position_Offset.ToString() +
                EffectBaseClass.parmsep + this.e_PeekABoo_Hold_Time.ToString() +
                EffectBaseClass.parmsep + this.e_Bounce.ToString() +
                EffectBaseClass.parmsep + this.e_Speed.ToString() +
                EffectBaseClass.parmsep + this.e_Repeat.ToString();
        }

        /// <summary>
        /// Set the effect parameters based on a string encoding them.
        /// </summary>
        /// <param name="parmString">The string encoding the effect parameter values.</param>
        /// <remarks>This is typically the reverse of the Parm2String function.</remarks>
        public override void String2Parms(string parmString)
        {
            // Resetting first means any field missing from a short string keeps its default
            // instead of a value left over from before.
            ResetParms();
            var parms = parmString.Split(EffectBaseClass.parmsepch);
            if (parms.Length > 0)
            {
                this.e_Text = System.Uri.UnescapeDataString(parms[0]);
            }
            if (parms.Length > 1)
            {
                this.e_Font_Size.FromString(parms[1]);
            }
            if (parms.Length > 2)
            {
                EffectBaseClass.RectangleMovement tm;
                // When parsing fails, TryParse leaves tm at the enum's default value, so unknown
                // movement names still assign something rather than throwing.
                Enum.TryParse<EffectBaseClass.RectangleMovement>(parms[2], out tm);
                this.e_Movement = tm;
            }
            if (parms.Length > 3)
            {
                this.e_Position_Offset.FromString(parms[3]);
            }
            if (parms.Length > 4)
            {
                this.e_PeekABoo_Hold_Time.FromString(parms[4]);
            }
            if (parms.Length > 5)
            {
                this.e_Bounce.FromString(parms[5]);
            }
            if (parms.Length > 6)
            {
                this.e_Speed.FromString(parms[6]);
            }
            if (parms.Length > 7)
            {
                // Convert.ToBoolean throws on anything other than a true or false spelling, so a
                // malformed last field aborts the load after the earlier fields are set.
                this.e_Repeat = Convert.ToBoolean(parms[7]);
            }
        }

        /// <summary>
        /// Timing parms are stored in sequences.
        /// This function will convert the imported sequence timing parameters
        /// to format for use by this effect.
        /// </summary>
        /// <param name="programNameVersion">The program that generated the sequence</param>
        /// <param name="dicParms">A dictionary of parameters stored in the imported sequence.</param>
        /// <remarks>Unrecognized program names are ignored.</remarks>
        public override void ImportParms(string programNameVersion, System.Collections.Generic.Dictionary<string, string> dicParms)
        {
            string valText;
            switch (programNameVersion)
            {
                case ImportXlights3:
                    if (dicParms.TryGetValue("TEXTCTRL_Text_Line1", out valText))
                    {
                        this.e_Text = valText;
                    }
                    if (dicParms.TryGetValue("SLIDER_Speed", out valText))
                    {
                        // Imported speed is scaled by 5/2 with integer division, so 20 becomes 50,
                        // the top of this range; larger values are clamped by SetLockedValue.
                        this.e_Speed.SetLockedValue(Convert.ToInt32(valText) * 5 / 2);
                    }
                    if (dicParms.TryGetValue("SLIDER_Text_Position1", out valText))
                    {
                        // The imported position runs around a centre of 50, while this offset is
                        // centred on zero, so 50 maps to 0 and 0 maps to -50.
                        this.e_Position_Offset.SetLockedValue(Convert.ToInt32(valText) - 50);
                    }
                    if (dicParms.TryGetValue("CHOICE_Text_Dir1", out valText))
                    {
                        switch (valText)
                        {
                            case "left":
                                this.e_Movement = EffectBaseClass.RectangleMovement.left;
                                break;
                            case "right":
                                this.e_Movement = EffectBaseClass.RectangleMovement.right;
                                break;
                            case "up":
                                this.e_Movement = EffectBaseClass.RectangleMovement.up;
                                break;
                            case "down":
                                this.e_Movement = EffectBaseClass.RectangleMovement.down;
                                break;
                            case "up-left":
                                this.e_Movement = EffectBaseClass.RectangleMovement.up_left;
                                break;
                            case "down-left":
                                this.e_Movement = EffectBaseClass.RectangleMovement.down_left;
                                break;
                            case "up-right":
                                this.e_Movement = EffectBaseClass.RectangleMovement.up_right;
                                break;
                            case "down-right":
                                this.e_Movement = EffectBaseClass.RectangleMovement.down_right;
                                break;
                            // The wavey style has no matching movement, so it is approximated as
                            // leftward motion with a mid-range bounce.
                            case "wavey L-R/up-down":
                                this.e_Movement = EffectBaseClass.RectangleMovement.left;
                                this.e_Bounce.SetLockedValue(50);
                                break;
                            default:
                                this.e_Movement = EffectBaseClass.RectangleMovement.none;
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reset the effects parameters back to some default values.
        /// </summary>
        public override void ResetParms()
        {
            this.e_Text = string.Empty;
            this.e_Font_Size.SetLockedValue(50);
            this.e_Movement = EffectBaseClass.RectangleMovement.none;
            this.e_Position_Offset.SetLockedValue(0);
            this.e_PeekABoo_Hold_Time.SetLockedValue(10);
            this.e_Bounce.SetLockedValue(0);
            this.e_Speed.SetLockedValue(12);
            this.e_Repeat = true;
            // Setting the cached size to -1, which no font size can equal, forces Render to
            // rebuild the bitmap on its next call.
            this.lastFontSize = -1;
        }

        /// <summary>
        /// Move the text back to its start position of it is a new effect to play.
        /// </summary>
        /// <param name="newEffect">True if a new effect is getting ready to play.</param>
        public override void ResetState(bool newEffect)
        {
            if (newEffect)
            {
                this.resetLocation = true;
                // Clearing the cached text forces a bitmap rebuild for the new effect even if the
                // text is unchanged.
                this.lastText = string.Empty;
            }
        }

        /// <summary>
        /// How many colors are used in current effect rendering.
        /// </summary>
        public override int MaxColorsUsed { get { return 0; } }

        /// <summary>
        /// Convert the effect parameters into a RenderBuffer state.
        /// </summary>
        /// <remarks>This is the primary rendering function for text effect</remarks>
        public override void Render()
        {
            // The buffer is cleared before the empty-text check so an empty message renders as a
            // blank frame rather than the previous one.
            this.buffer.Clear();
            if (string.IsNullOrEmpty(this.e_Text))
            {
                return;
            }

            int fontSize = this.e_Font_Size.GetValue(this.buffer.TimeRatio);
            // Building the HTML image is costly, so it is redone only when the text or the
            // time-varying font size changes.
            if (this.e_Text != this.lastText || fontSize != this.lastFontSize)
            {
                if (this.bitmap != null)
                {
                    // dispose of bitmap if we already built one, and we need to build a new one
                    this.bitmap.Dispose();
                    this.bitmap = null;
                }
                try
                {
                    // Font size is a percentage of buffer height, with a floor of 7 pixels so
                    // small grids stay legible; for example 50 on a 20-pixel-high buffer gives
                    // 10px.
                    var adjustedFontSize = Math.Max(7, (fontSize * this.buffer.height) / 100); // 100 is 100% of height

                    var css = TheArtOfDev.HtmlRenderer.WinForms.HtmlRender.ParseStyleSheet(
                        "div.PEMAIN,p { margin: 0; white-space: nowrap; font-size: " + adjustedFontSize + "px; color:white; }", true);
                    // The text is inserted unescaped, so users may include HTML markup; markup
                    // that fails to render is handled by the catch below.
                    var renderText = "<div class='PEMAIN'>" + this.e_Text + "</div>";

                    using (System.Drawing.Image image = TheArtOfDev.HtmlRenderer.WinForms.HtmlRender.RenderToImageGdiPlus(renderText, 0, 0, System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit, css))
                    {
                        // The rendered image is copied into a Bitmap so it outlives the using
                        // block that disposes the original.
                        this.bitmap = new System.Drawing.Bitmap(image);
                    }
                }
                catch (System.Exception) // bad HTML in the text message.
                {
                    // Any rendering failure shows the word ERROR in place of the message, so a
                    // bitmap always exists for the movement code below.
                    using (System.Drawing.Image image = TheArtOfDev.HtmlRenderer.WinForms.HtmlRender.RenderToImageGdiPlus("ERROR"))
                    {
                        this.bitmap = new System.Drawing.Bitmap(image); // Allow for user time to see error when rendering text that generates error
                    }
                }

                this.lastText = this.e_Text; // save what we have been building
                this.lastFontSize = fontSize; // save what we have been building
            }

            int movementSpeed = this.e_Speed.GetValue(this.buffer.TimeRatio);
            int position_offset = this.e_Position_Offset.GetValue(this.buffer.TimeRatio);
            int bounce = this.e_Bounce.GetValue(this.buffer.TimeRatio);                 // range is 0-100
            int peekaboo_hold_time = this.e_PeekABoo_Hold_Time.GetValue(this.buffer.TimeRatio);  // range is 0-100

            // xOffset and yOffset are passed by reference so the sub-pixel position carries from
            // frame to frame; resetLocation tells the movement code to restart from the start
            // position.
            var loc = CalcRectMovement(
                    this.bitmap.Size,
                    this.e_Movement,
                    movementSpeed,
                    position_offset,
                    bounce,
                    peekaboo_hold_time,
                    ref xOffset,
                    ref yOffset,
                    this.resetLocation,
                    this.e_Repeat);

            this.buffer.LoadBitmapOffset(this.bitmap, loc.X, loc.Y);
            // Only the first frame after a reset restarts the motion; later frames continue from
            // the saved offsets.
            this.resetLocation = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.bitmap != null)
                {
                    this.bitmap.Dispose();
                    this.bitmap = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
