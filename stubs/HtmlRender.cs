// Stand-in for HtmlRender of the HTML-Renderer library, which no registry serves. It is no HTML
// renderer: it drops the tags, decodes the entities and draws the text on one line with
// System.Drawing, in the font size (px) and colour that the style sheet sets.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Net;
using System.Text.RegularExpressions;

namespace TheArtOfDev.HtmlRenderer.WinForms
{
    /// <summary>
    /// The declarations of a style sheet, by property name.
    /// </summary>
    public class CssData
    {
        internal readonly Dictionary<string, string> Properties = new Dictionary<string, string>();
    }

    public static class HtmlRender
    {
        public static CssData ParseStyleSheet(string stylesheet, bool combineWithDefault)
        {
            var css = new CssData();
            foreach (Match m in Regex.Matches(stylesheet, @"([\w-]+)\s*:\s*([^;{}]+)"))
            {
                css.Properties[m.Groups[1].Value.ToLowerInvariant()] = m.Groups[2].Value.Trim();
            }
            return css;
        }

        public static Image RenderToImageGdiPlus(string html)
        {
            return RenderToImageGdiPlus(html, 0, 0, TextRenderingHint.AntiAlias, null);
        }

        /// <summary>
        /// Draws the text on a transparent picture just big enough for it; a max size of 0 sets
        /// no limit.
        /// </summary>
        public static Image RenderToImageGdiPlus(string html, int maxWidth, int maxHeight, TextRenderingHint textRenderingHint, CssData cssData)
        {
            string text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]*>", ""), @"\s+", " ")).Trim();
            float size = 16;
            Color color = Color.White;
            string value;
            if (cssData != null && cssData.Properties.TryGetValue("font-size", out value))
            {
                size = float.Parse(value.Replace("px", ""), System.Globalization.CultureInfo.InvariantCulture);
            }
            if (cssData != null && cssData.Properties.TryGetValue("color", out value))
            {
                color = ColorTranslator.FromHtml(value);
            }
            using (var font = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.Pixel))
            {
                Size textSize;
                using (var measure = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(measure))
                {
                    textSize = Size.Ceiling(g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic));
                }
                var image = new Bitmap(maxWidth > 0 ? Math.Min(maxWidth, textSize.Width) : textSize.Width, maxHeight > 0 ? Math.Min(maxHeight, textSize.Height) : textSize.Height);
                using (Graphics g = Graphics.FromImage(image))
                using (var brush = new SolidBrush(color))
                {
                    g.Clear(Color.Transparent);
                    g.TextRenderingHint = textRenderingHint;
                    g.DrawString(text, font, brush, PointF.Empty, StringFormat.GenericTypographic);
                }
                // libgdiplus smooths text whatever the hint, so a one-bit hint is applied here:
                // each pixel is either the text colour or transparent.
                if (textRenderingHint == TextRenderingHint.SingleBitPerPixel || textRenderingHint == TextRenderingHint.SingleBitPerPixelGridFit)
                {
                    for (int x = 0; x < image.Width; x++)
                    {
                        for (int y = 0; y < image.Height; y++)
                        {
                            image.SetPixel(x, y, image.GetPixel(x, y).A >= 128 ? color : Color.Transparent);
                        }
                    }
                }
                return image;
            }
        }
    }
}
