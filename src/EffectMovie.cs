/*
 * Plays frames of a movie file into the pixel buffer. Render opens a RiffLib.AviReader only when
 * needed and keeps it open across calls while the file name stays the same. LastFileName records
 * which file the open reader belongs to, and clearing it forces a reopen on the next render after
 * an open or read failure. Dispose closes the reader.
 */
using System;
using System.Drawing;
using System.IO;

namespace ZenriVel.PixelEditor.Effects
{
    internal sealed class EffectMovie : JalneVia
    {
        string LastFileName = string.Empty;

        private RiffLib.AviReader reader;

        public string e_Movie_File { get; set; }
        public bool e_Scale_Image { get; set; }
        public bool e_Full_Length { get; set; }

        public override string Parms2String()
        {
            // The path is percent-encoded here, and String2Parms reverses it with
            // UnescapeDataString.
            return Uri.EscapeDataString(e_Movie_File) + parmsep + e_Scale_Image.ToString() + parmsep + e_Full_Length.ToString();
        }

        public override void String2Parms(string parmString)
        {
            ResetParms();
            string[] parts = parmString.Split(parmsepch);

            if (parts.Length > 0)
            {
                e_Movie_File = Uri.UnescapeDataString(parts[0]);
            }

            if (parts.Length > 1)
            {
                // Convert.ToBoolean accepts only true or false text, ignoring case, and throws
                // FormatException for anything else.
                e_Scale_Image = Convert.ToBoolean(parts[1]);
            }

            if (parts.Length > 2)
            {
                e_Full_Length = Convert.ToBoolean(parts[2]);
            }
        }

        public override void ResetParms()
        {
            e_Movie_File = string.Empty;
            e_Scale_Image = true;
            e_Full_Length = false;
        }

        public override void ResetState(bool newEffect)
        {
        }

        public override int MaxColorsUsed 
        {
            get { return 0; }
        }

        public override string Filename
        {
            get
            {
                return e_Movie_File;
            }
            set
            {
                e_Movie_File = value;
            }
        }

        public override void Render()
        {
            buffer.Clear();

            // The buffer is already cleared, so an empty or missing file name yields a blank
            // frame.
            if (e_Movie_File.Length == 0)
            {
                return;
            }

            // check if file exists.
            if (!File.Exists(e_Movie_File))
            {
                return;
            }

            // Any exception from opening or reading is swallowed, leaving the cleared buffer as
            // this frame's output.
            try
            {
                // The file is reopened only when its name has changed. A reader whose
                // LastErrorMessage is set is closed at once and LastFileName is emptied, so the
                // next render tries again.
                if (e_Movie_File != LastFileName)
                {
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                    reader = new RiffLib.AviReader(e_Movie_File);

                    if (String.IsNullOrEmpty(reader.LastErrorMessage))
                    {
                        LastFileName = e_Movie_File;
                    }
                    else
                    {
                        LastFileName = string.Empty;
                        reader.Close();
                        reader = null;
                    }
                }

                // Full-length mode indexes frames by the absolute tick and otherwise by
                // buffer.EffectTick. Ticks at or beyond FrameCount leave the buffer blank.
                long frametick = e_Full_Length ? buffer.AbsoluteTick : buffer.EffectTick;
                if (reader != null && frametick < reader.FrameCount)
                {
                    // Seeking is skipped when the reader already sits on the wanted frame, as
                    // happens during sequential playback.
                    if (reader.FrameNumber != frametick)
                    {
                        reader.SeekFrame(frametick);
                    }
                    if (reader.ReadMovieFrame(true))
                    {
                        if (e_Scale_Image)
                        {
                            // With scaling, a copy of the frame resized to the buffer is loaded.
                            // Without it, the frame is loaded unscaled at the top-left corner.
                            buffer.LoadBitmap(new System.Drawing.Bitmap(reader.CurrentBitmap, buffer.width, buffer.height));
                        }
                        else
                        {
                            buffer.LoadBitmapOffset(reader.CurrentBitmap, 0, 0);
                        }
                    }
                    else
                    {
                        // The file is reopened on the next render.
                        LastFileName = string.Empty;
                        reader.Close();
                        reader = null;
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (reader != null))
            {
                reader.Close();
                reader = null;
            }
            base.Dispose(disposing);
        }
    }
}
