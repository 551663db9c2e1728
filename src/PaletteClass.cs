using System; // Math
using System.Collections.Generic; // List<>
using System.Drawing;  // Color
using System.Text;      // StringBuilder
using System.Xml; // XMLWriter / XMLReader
using ZenriVel.DotNetShared;  // ColorPair, ColorUtils

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// Represent the color palette for each effect.
    /// </summary>
    public class PaletteClass : SharedObjectBase
    {
        private List<int> listActiveColors = new List<int>();       // list of active (checked) colors in UI
        private List<ColorPair> listColors = new List<ColorPair>(); // list of all (checked and unchecked) colors

        /// <summary>
        /// Create a new instance of the Palettes class.
        /// </summary>
        public PaletteClass()
            : base(null)
        {
        }

        /// <summary>
        /// Create a new instance of the Palettes class.
        /// </summary>
        /// <param name="newid">The unique ID to assign to this palette.</param>
        public PaletteClass(string newid)
            : base(newid)
        {
        }

        /// <summary>
        /// Should the colors "fill in" between the two colors, or just use
        /// the first color on the left.
        /// </summary>
        public bool StartEndColors { get; set; }

        /// <summary>
        /// Clears the color palette.
        /// </summary>
        public void Clear()
        {
            listActiveColors.Clear();
            listColors.Clear();
        }

        /// <summary>
        /// Add a new entry to the palette.
        /// </summary>
        /// <param name="newStartColor">The left color in the color pair.</param>
        /// <param name="newEndColor">The right color in the color pair.</param>
        /// <param name="active">Is this color listed in ActiveColors, or just in the list of all colors.</param>
        public void AddEntry(Color newStartColor, Color newEndColor, bool active)
        {
            if (active)
            {
                this.listActiveColors.Add(this.listColors.Count);
            }
            this.listColors.Add(new ColorPair(newStartColor, newEndColor));
        }

        /// <summary>
        /// Number of colors marked "Active".
        /// </summary>
        public int ActiveColorCount
        {
            // Reports at least one even when nothing is active, so callers can divide or take a
            // modulo by it; GetColor returns white for an empty list.
            get { return Math.Max(this.listActiveColors.Count, 1); } // always at least one to avoid DivZero
        }

        /// <summary>
        /// The number of colors in the entire color list.
        /// </summary>
        public int TotalColorCount
        {
            get { return this.listColors.Count; }
        }

        /// <summary>
        /// Get the current color at a specific position in the palette based on the timeRatio value.
        /// </summary>
        /// <param name="activeColorIndex">Position of color to retrieve.</param>
        /// <param name="timeRatio">If start/end palette, time ratio of 0.0 returns the starting color.  If time ratio of 1.0: returns the end color.</param>
        /// <returns>The color in the palette based on what was passed in.</returns>
        public Color GetColor(int activeColorIndex, double timeRatio)
        {
            if (activeColorIndex < 0 || activeColorIndex >= this.listActiveColors.Count)
                return Color.White;

            // The range check above already guarantees the index is in bounds, so this modulo does
            // not change it.
            int realIndex = this.listActiveColors[activeColorIndex % this.listActiveColors.Count];
            if(this.StartEndColors)
            {
                return ColorUtils.Get2ColorBlend(this.listColors[realIndex], timeRatio);
            }
            return this.listColors[realIndex].startColor;
        }

        public bool GetEntry(int allColorIndex, out Color startColor, out Color endColor, out bool active)
        {
            if (0 <= allColorIndex && allColorIndex < this.listColors.Count)
            {
                startColor = this.listColors[allColorIndex].startColor;
                endColor = this.listColors[allColorIndex].endColor;
                active = this.listActiveColors.Contains(allColorIndex);
                return true;
            }
            else
            {
                startColor = Color.Black;
                endColor = Color.Black;
                active = false;
                return false;
            }
        }

        /// <summary>
        /// Converts the list of colors in the palette to a string representation.
        /// </summary>
        /// <returns>String representing the color palette.</returns>
        private string Colors2String()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < this.listColors.Count; i++)
            {
                if (sb.Length > 0)
                {
                    sb.Append(";");
                }
                var active = this.listActiveColors.Contains(i) ? "1" : "0";
                // Each entry is start ARGB hex, end ARGB hex and an active flag, in the form
                // String2Palette parses.
                sb.Append(this.listColors[i].startColor.ToArgb().ToString("X") + "," + this.listColors[i].endColor.ToArgb().ToString("X") + "," + active);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Converts the color palette and StartEnd colors flag to a string.
        /// </summary>
        /// <returns>String representing the current color palette.</returns>
        public string Palette2String()
        {
            // The trailing single field holds the StartEndColors flag; String2Palette recognises
            // it as the only part without commas.
            return Colors2String() + (this.StartEndColors ? ";1" : ";0");
        }

        /// <summary>
        /// Sets the color palette as described by a string.
        /// </summary>
        /// <param name="paletteString">String representing a desired color palette</param>
        /// <remarks>This is typically then reverse of Palette2String function.</remarks>
        public void String2Palette(string paletteString)
        {
            Clear();
            var colors = paletteString.Split(new char[] { ';' });
            foreach (var entry in colors)
            {
                var sa = entry.Split(',');
                if (sa.Length == 3)
                {
                    // Entries are re-added in order, so active indexes match their new positions
                    // in the full list.
                    AddEntry(Color.FromArgb(Convert.ToInt32(sa[0], 16)), Color.FromArgb(Convert.ToInt32(sa[1], 16)), sa[2].Equals("1"));
                }
                else if(sa.Length == 1)
                {
                    this.StartEndColors = sa[0].Equals("1");
                }
            }
        }
        public override void WriteXmlCollections(XmlWriter writer)
        {
            // Only the colour entries are written here, without the StartEndColors flag, so a
            // palette read back from XML keeps whatever flag it already had.
            writer.WriteAttributeString("colors", this.Colors2String());
        }

        public override void ReadXmlCollections(XmlReader reader)
        {
            string colorString = reader.GetAttribute("colors");
            if(!string.IsNullOrEmpty(colorString))
            {
                String2Palette(colorString);
            }
        }
    }
} // ZenriVel.PixelEditor.Effects
