using System;
using System.Drawing;
using System.IO;
using RiffLib;
using Xunit;
using ZenriVel.PixelEditor.Effects;
using static Grid;

/// <summary>
/// data/raw.avi (uncompressed, bottom-up BGR rows) and data/mjpeg.avi hold three 8x6 frames:
/// red, green, then blue, each with a white 4x3 block at its top-left corner. Both were made
/// with Debian's ffmpeg from nullsrc=s=8x6:r=10 and geq (the block where X&lt;4 and Y&lt;3, the
/// frame's colour channel where N is 0, 1, 2); raw.avi's rows were then stored bottom-up.
/// </summary>
public class MovieTests
{
    private static string Data(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
    }

    private static void Near(Color expected, Color actual)
    {
        // Motion-JPEG is lossy, and scaling blends neighbours.
        Assert.InRange(Math.Abs(expected.R - actual.R) + Math.Abs(expected.G - actual.G) + Math.Abs(expected.B - actual.B), 0, 60);
    }

    [Theory]
    [InlineData("raw.avi")]
    [InlineData("mjpeg.avi")]
    public void MoviePlaysItsFramesInOrderThenBlack(string file)
    {
        var colors = new[] {Color.Red, Color.Lime, Color.Blue};

        // Unscaled, the 8x6 frame stands at the grid's top-left corner.
        var movie = Start(new EffectMovie(), 10, 8, EffectFactory.MovieParms(Data(file), false, false));
        foreach (var color in colors)
        {
            Frame(movie);
            Near(Color.White, movie.buffer.GetPixel(1, 6));
            Near(color, movie.buffer.GetPixel(6, 3));
            Near(color, movie.buffer.GetPixel(1, 2));
            Assert.Equal("..", Column(movie.buffer, 1).Substring(0, 2));
            Assert.Equal("........", Column(movie.buffer, 9));
        }
        Frame(movie);
        Assert.Equal(Rectangle.Empty, Lit(movie.buffer));

        // Scaled, it fills the grid; with Full_Length the frame follows AbsoluteTick.
        var scaled = Start(new EffectMovie(), 16, 12, EffectFactory.MovieParms(Data(file), true, true));
        scaled.buffer.AbsoluteTick = 1;
        for (int tick = 1; tick < 3; tick++)
        {
            Frame(scaled);
            Near(Color.White, scaled.buffer.GetPixel(2, 9));
            Near(colors[tick], scaled.buffer.GetPixel(13, 2));
            Near(colors[tick], scaled.buffer.GetPixel(2, 2));
        }
        Frame(scaled);
        Assert.Equal(Rectangle.Empty, Lit(scaled.buffer));
    }

    [Fact]
    public void MissingEmptyOrBadFileLeavesTheGridBlack()
    {
        string bad = Path.GetTempFileName();
        File.WriteAllText(bad, "RIFF this is no movie");
        try
        {
            foreach (var name in new[] {Data("missing.avi"), "", bad})
            {
                var movie = Start(new EffectMovie(), 8, 6, EffectFactory.MovieParms(name, true, false));
                Frame(movie);
                Frame(movie);
                Assert.Equal(Rectangle.Empty, Lit(movie.buffer));
            }

            // The movie chooser stores a file only when AviReader reports no error.
            var good = new AviReader(Data("raw.avi"));
            Assert.Equal("", good.LastErrorMessage);
            Assert.Equal(3, good.FrameCount);
            good.Close();
            Assert.NotEmpty(new AviReader(bad).LastErrorMessage);
        }
        finally
        {
            File.Delete(bad);
        }
    }
}
