using System;
using System.Drawing;

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// The grid of pixels an effect renders into, with the palette and the frame counters of the
    /// caller that drives the frames. Rows count up from the bottom: row 0 is the bottom row.
    /// </summary>
    public class EffectBufferClass
    {
        private readonly Color[,] pixels;

        public EffectBufferClass(int newWidth, int newHeight)
        {
            this.width = newWidth;
            this.height = newHeight;
            this.pixels = new Color[newWidth, newHeight];
            Clear();
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public int NumPixels
        {
            get { return this.width * this.height; }
        }

        public PaletteClass Palette = new PaletteClass();

        /// <summary>
        /// Where the effect stands in its run: 0 at its start, 1 at its end.
        /// </summary>
        public double TimeRatio { get; set; }

        /// <summary>
        /// Frames since the effect started.
        /// </summary>
        public long EffectTick { get; set; }

        /// <summary>
        /// Frames since the whole show started.
        /// </summary>
        public long AbsoluteTick { get; set; }

        public int ColorCount
        {
            get { return this.Palette.ActiveColorCount; }
        }

        public Color GetColor(int activeColorIndex)
        {
            return this.Palette.GetColor(activeColorIndex, this.TimeRatio);
        }

        public HSVValue GetHSV(int activeColorIndex)
        {
            return HSV.Color2HSV(GetColor(activeColorIndex));
        }

        public void Clear()
        {
            for (int x = 0; x < this.width; x++)
            {
                for (int y = 0; y < this.height; y++)
                {
                    this.pixels[x, y] = Color.Black;
                }
            }
        }

        public void SetColor(int x, int y, Color color)
        {
            this.pixels[x, y] = color;
        }

        public void SetHSV(int x, int y, HSVValue hsv)
        {
            SetColor(x, y, HSV.HSV2Color(hsv));
        }

        public Color GetPixel(int x, int y)
        {
            return this.pixels[x, y];
        }

        public void LoadBitmap(Bitmap bitmap)
        {
            LoadBitmapOffset(bitmap, 0, 0);
        }

        /// <summary>
        /// Copies a picture in upright, its top-left corner x columns right of and y rows down
        /// from the grid's top-left corner. What falls outside the grid is dropped, and
        /// transparent pixels leave the grid as it is.
        /// </summary>
        public void LoadBitmapOffset(Bitmap bitmap, int x, int y)
        {
            // Only the part of the picture that overlaps the grid is read.
            for (int bx = Math.Max(0, -x); bx < Math.Min(bitmap.Width, this.width - x); bx++)
            {
                for (int by = Math.Max(0, -y); by < Math.Min(bitmap.Height, this.height - y); by++)
                {
                    Color color = bitmap.GetPixel(bx, by);
                    if (color.A != 0)
                    {
                        this.pixels[x + bx, this.height - 1 - (y + by)] = color;
                    }
                }
            }
        }
    }
}
