/*
 * Checks how effects and palettes turn their settings into text and back. Effects read settings
 * with String2Parms and write them with Parms2String, a comma-separated form in which commas,
 * spaces and slashes inside a value are percent-encoded. PaletteClass has its own string form and
 * also goes through XmlSerializer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Xunit;
using ZenriVel.PixelEditor.Effects;

public class SettingsTests
{
    [Theory]
    [InlineData(typeof(EffectLinesHorizontal), "Top_to_Bottom,R2R9,30")]
    [InlineData(typeof(EffectLinesVertical), "Right_to_Left,7,R10R40")]
    [InlineData(typeof(EffectTwinkle), "R10R40,60,flash,interval")]
    [InlineData(typeof(EffectText), "Hi%2C%20there,R10R40,down_left,-20,30,40,25,False")]
    [InlineData(typeof(EffectMovie), "%2Fmovies%2Fa%2Cb.avi,False,True")]
    public void SettingsStringReadsBackTheSame(Type type, string parms)
    {
        // Parsing, writing, then parsing the output into a fresh instance must give back the
        // input. So each input here is already in the form Parms2String writes, including R10R40
        // ranges and encoded text.
        var effect = (EffectBaseClass)Activator.CreateInstance(type);
        effect.String2Parms(parms);
        var again = (EffectBaseClass)Activator.CreateInstance(type);
        again.String2Parms(effect.Parms2String());
        Assert.Equal(parms, again.Parms2String());

        // An empty string gives the defaults.
        var defaults = (EffectBaseClass)Activator.CreateInstance(type);
        // The effect still holds the parsed values when it reads the empty string, so this shows
        // every field is reset rather than kept.
        defaults.ResetParms();
        effect.String2Parms("");
        Assert.Equal(defaults.Parms2String(), effect.Parms2String());
    }

    [Theory]
    [InlineData(typeof(EffectLinesHorizontal), "Sideways,5,10", "Bottom_to_Top,5,10")]
    [InlineData(typeof(EffectLinesVertical), "Sideways,5,10", "Left_to_Right,5,10")]
    [InlineData(typeof(EffectTwinkle), "40,30,sparkle,grid", "40,30,twinkle,random")]
    [InlineData(typeof(EffectText), "Hi,60,sideways", "Hi,60,none,0,10,0,12,True")]
    public void UnknownEnumNameKeepsTheDefault(Type type, string parms, string expected)
    {
        // Only the bad name falls back. The other fields keep their given values, and fields
        // missing from a short string, as for EffectText, take their defaults.
        var effect = (EffectBaseClass)Activator.CreateInstance(type);
        effect.String2Parms(parms);
        Assert.Equal(expected, effect.Parms2String());
    }

    [Fact]
    public void PaletteGivesActiveColorsBlendsAndSavesToStringAndXml()
    {
        var palette = new PaletteClass();
        palette.AddEntry(Color.Red, Color.Blue, true);
        palette.AddEntry(Color.Lime, Color.Lime, false);
        palette.AddEntry(Color.FromArgb(200, 100, 0), Color.Black, true);
        // GetColor counts active entries only, so index 1 is the third entry, and index 2, past
        // the active count, gives white. With StartEndColors off, the ratio has no effect.
        Assert.Equal(2, palette.ActiveColorCount);
        Assert.Equal(Color.Red.ToArgb(), palette.GetColor(0, 0.5).ToArgb());
        Assert.Equal(Color.FromArgb(200, 100, 0).ToArgb(), palette.GetColor(1, 0.5).ToArgb());
        Assert.Equal(Color.White.ToArgb(), palette.GetColor(2, 0.5).ToArgb());

        palette.StartEndColors = true;
        // The colour is blended from start to end by the ratio: (200,100,0) halfway to black is
        // (100,50,0).
        Assert.Equal(Color.FromArgb(100, 50, 0).ToArgb(), palette.GetColor(1, 0.5).ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), palette.GetColor(0, 1).ToArgb());

        var copy = new PaletteClass();
        copy.String2Palette(palette.Palette2String());
        Assert.Equal(palette.Palette2String(), copy.Palette2String());

        var serializer = new XmlSerializer(typeof(PaletteClass));
        var xml = new StringWriter();
        serializer.Serialize(xml, palette);
        var read = (PaletteClass)serializer.Deserialize(new StringReader(xml.ToString()));
        Assert.Equal(palette.Id, read.Id);
        Color start, end;
        bool active;
        // GetEntry counts every entry, active or not, so here index 1 is the inactive lime entry.
        Assert.True(read.GetEntry(1, out start, out end, out active));
        Assert.False(active);
        Assert.Equal(Color.Lime.ToArgb(), start.ToArgb());
        Assert.Equal(2, read.ActiveColorCount);
        Assert.Equal(Color.FromArgb(200, 100, 0).ToArgb(), read.GetColor(1, 0).ToArgb());
    }

    [Fact]
    public void FactoryMovieParmsReadBackIntoTheMovieEffect()
    {
        var movie = new EffectMovie();
        // The file name holds a comma and a space, which must survive both the factory's encoding
        // and the effect's parsing.
        movie.String2Parms(EffectFactory.MovieParms("/movies/a,b c.avi", false, true));
        Assert.Equal("/movies/a,b c.avi", movie.e_Movie_File);
        Assert.False(movie.e_Scale_Image);
        Assert.True(movie.e_Full_Length);
        Assert.Equal("", EffectFactory.NoneParms());
    }

    [Fact]
    public void HsvRoundTripGivesTheColorBack()
    {
        foreach (var c in new[] {Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta, Color.FromArgb(200, 100, 50), Color.FromArgb(10, 200, 150), Color.FromArgb(90, 60, 230), Color.Gray, Color.White, Color.Black})
        {
            var back = HSV.HSV2Color(HSV.Color2HSV(c));
            // The byte cast in HSV2Color truncates, so a channel may come back one lower.
            Assert.InRange(c.R - back.R, 0, 1);
            Assert.InRange(c.G - back.G, 0, 1);
            Assert.InRange(c.B - back.B, 0, 1);
        }
    }
}
