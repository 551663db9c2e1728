/*
 * Drives the line and twinkle effects on small grids through the Grid helpers: each test starts
 * its own effect with a comma-separated settings string, advances it one frame at a time with
 * Frame, and checks Row or Column strings, pixel hues or lit bounds.
 */
using System.Drawing;
using System.Linq;
using Xunit;
using ZenriVel.PixelEditor.Effects;
using static Grid;

public class RenderTests
{
    [Fact]
    public void HorizontalLinesMoveUpOrDownAtSpeedAndStandStillAtZero()
    {
        // Spacing 4 puts a line every 4 rows; speed 50 of 50 moves them a row each frame.
        var up = Start(new EffectLinesHorizontal(), 3, 8, "Bottom_to_Top,4,50");
        Frame(up);
        Assert.Equal("bbb", Row(up.buffer, 0));
        Assert.Equal("b...r...", Column(up.buffer, 0));
        Frame(up);
        Assert.Equal(".b...r..", Column(up.buffer, 0));

        // Top_to_Bottom gives the reverse order of Bottom_to_Top along the column, and its second
        // frame shifts the pattern the other way.
        var down = Start(new EffectLinesHorizontal(), 3, 8, "Top_to_Bottom,4,50");
        Frame(down);
        Assert.Equal("...r...b", Column(down.buffer, 2));
        Frame(down);
        Assert.Equal("..r...b.", Column(down.buffer, 2));

        // At speed 0 the second frame still matches the first frame of the moving case, so a zero
        // speed never advances the lines.
        var still = Start(new EffectLinesHorizontal(), 3, 8, "Top_to_Bottom,4,0");
        Frame(still);
        Frame(still);
        Assert.Equal("...r...b", Column(still.buffer, 1));
    }

    [Fact]
    public void VerticalLinesMoveRightOrLeftAtSpeed()
    {
        var right = Start(new EffectLinesVertical(), 8, 2, "Left_to_Right,3,50");
        Frame(right);
        Assert.Equal("b..r..g.", Row(right.buffer, 1));
        Assert.Equal("bb", Column(right.buffer, 0));
        Frame(right);
        Assert.Equal(".b..r..g", Row(right.buffer, 0));

        var left = Start(new EffectLinesVertical(), 8, 2, "Right_to_Left,3,50");
        Frame(left);
        Assert.Equal(".g..r..b", Row(left.buffer, 0));
        Frame(left);
        Assert.Equal("g..r..b.", Row(left.buffer, 0));
    }

    [Fact]
    public void RangeSpeedFollowsTheTimeRatio()
    {
        // Speed R0R50 stands still at the effect's start and moves a column a frame at its end.
        var lines = Start(new EffectLinesVertical(), 8, 1, "Left_to_Right,3,R0R50");
        Frame(lines);
        Frame(lines);
        Assert.Equal("b..r..g.", Row(lines.buffer, 0));
        // Raising TimeRatio to 1 lifts the range speed to its top value, so the lines start moving
        // from where they stood.
        lines.buffer.TimeRatio = 1;
        Frame(lines);
        Frame(lines);
        Assert.Equal(".b..r..g", Row(lines.buffer, 0));
    }

    [Theory]
    [InlineData("twinkle", "random")]
    [InlineData("twinkle", "interval")]
    [InlineData("pulse", "random")]
    [InlineData("pulse", "interval")]
    [InlineData("flash", "random")]
    [InlineData("flash", "interval")]
    public void TwinkleLightsPixelsInPaletteColors(string mode, string layout)
    {
        var twinkle = Start(new EffectTwinkle(), 16, 8, "100,50," + mode + "," + layout);
        // GetHue depends only on the ratio of the channels, so a dimmed palette colour keeps hue
        // 0, 120 or 240 exactly, while a blend of two palette colours would fall between them.
        var hues = Enumerable.Range(0, 40).SelectMany(f =>
        {
            Frame(twinkle);
            return from x in Enumerable.Range(0, 16)
                   from y in Enumerable.Range(0, 8)
                   let c = twinkle.buffer.GetPixel(x, y)
                   where c.ToArgb() != Color.Black.ToArgb()
                   select c.GetHue();
        }).ToList();
        // Without this check, the hue test would pass if no pixel lit in all 40 frames.
        Assert.NotEmpty(hues);
        // Red, lime and blue: the palette's hues, dimmed but never shifted.
        Assert.All(hues, h => Assert.Contains(h, new[] {0f, 120f, 240f}));
    }

    [Fact]
    public void TwinkleWithNoDensityStaysBlack()
    {
        var twinkle = Start(new EffectTwinkle(), 16, 8, "100,0,flash,random");
        // The grid is checked after every frame, not only the last.
        for (int f = 0; f < 40; f++)
        {
            Frame(twinkle);
            Assert.Equal(Rectangle.Empty, Lit(twinkle.buffer));
        }
    }
}
