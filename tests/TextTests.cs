using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;
using ZenriVel.PixelEditor.Effects;
using static Grid;

public class TextTests
{
    /// <summary>
    /// The lit bounds of each of the next frames.
    /// </summary>
    private static List<Rectangle> Frames(EffectBaseClass effect, int count)
    {
        return Enumerable.Range(0, count).Select(f =>
        {
            Frame(effect);
            return Lit(effect.buffer);
        }).ToList();
    }

    [Fact]
    public void TextIsDrawnInWhiteAtTheCentre()
    {
        var text = Start(new EffectText(), 48, 24, "Hi");
        Frame(text);
        var lit = Lit(text.buffer);
        Assert.InRange(lit.Width, 6, 20);
        Assert.InRange(lit.Height, 6, 14);
        Assert.InRange(lit.Left + lit.Right, 46, 50);
        Assert.InRange(lit.Top + lit.Bottom, 22, 26);
        Assert.All(Enumerable.Range(0, 24).Select(y => Row(text.buffer, y)), row => Assert.DoesNotContain('?', row));

        var empty = Start(new EffectText(), 48, 24, "");
        Frame(empty);
        Assert.Equal(Rectangle.Empty, Lit(empty.buffer));
    }

    [Fact]
    public void LeftMovementComesBackFromTheRightOnlyWithRepeat()
    {
        var frames = Frames(Start(new EffectText(), 48, 24, "Hi,50,left,0,10,0,50,True"), 30);
        // It starts just past the right edge, moves left each frame until it has left, then
        // comes in from the right again.
        Assert.Equal(Rectangle.Empty, frames[0]);
        int gone = frames.FindIndex(1, r => r.IsEmpty);
        Assert.InRange(gone, 5, 12);
        for (int f = 2; f < gone; f++)
        {
            Assert.True(frames[f].Left < frames[f - 1].Left || frames[f].Right < frames[f - 1].Right);
        }
        Assert.Equal(48, frames[1].Right);
        Assert.Contains(frames.Skip(gone), r => r.Right == 48);

        var once = Frames(Start(new EffectText(), 48, 24, "Hi,50,left,0,10,0,50,False"), 30);
        Assert.Equal(frames.Take(gone), once.Take(gone));
        Assert.All(once.Skip(gone), r => Assert.Equal(Rectangle.Empty, r));
    }

    [Fact]
    public void DiagonalMovesBothWaysAndPositionShiftsAcrossThePath()
    {
        var diagonal = Frames(Start(new EffectText(), 48, 24, "Hi,50,up_left,0,10,0,25,True"), 12).Where(r => !r.IsEmpty).ToList();
        Assert.True(diagonal.Count > 3);
        for (int f = 1; f < diagonal.Count; f++)
        {
            Assert.True(diagonal[f].Top > diagonal[f - 1].Top || diagonal[f].Bottom > diagonal[f - 1].Bottom);
            Assert.True(diagonal[f].Left < diagonal[f - 1].Left || diagonal[f].Right < diagonal[f - 1].Right);
        }

        // Position 25 moves a left-moving text a quarter of the height, 6 rows, down.
        var centre = Frames(Start(new EffectText(), 48, 24, "Hi,50,left,0,10,0,25,True"), 6).Last();
        var shifted = Frames(Start(new EffectText(), 48, 24, "Hi,50,left,25,10,0,25,True"), 6).Last();
        Assert.Equal(centre.Left, shifted.Left);
        Assert.Equal(centre.Top - 6, shifted.Top);
    }

    [Fact]
    public void PeekabooRevealsFromTheBottomHoldsAndHides()
    {
        var frames = Frames(Start(new EffectText(), 48, 24, "Hi,50,peekaboo_bottom,0,4,0,50,True"), 60);
        int highest = frames.Max(r => r.Bottom);
        int shown = frames.FindIndex(r => r.Bottom == highest);
        // Until it is shown, the text rises out of the bottom edge: its lowest lit row is the
        // grid's bottom row while more of it comes into sight.
        Assert.Equal(Rectangle.Empty, frames[0]);
        for (int f = 1; f < shown; f++)
        {
            Assert.True(frames[f].IsEmpty || (frames[f].Top == 0 && frames[f].Height >= frames[f - 1].Height));
        }
        // Held for the hold time, then it sinks out of sight and rises again.
        Assert.InRange(frames.Skip(shown).TakeWhile(r => r == frames[shown]).Count(), 4, 5);
        int hidden = frames.FindIndex(shown, r => r.IsEmpty);
        Assert.True(hidden > shown);
        Assert.Contains(frames[shown], frames.Skip(hidden));

        var once = Frames(Start(new EffectText(), 48, 24, "Hi,50,peekaboo_bottom,0,4,0,50,False"), 60);
        Assert.All(once.Skip(hidden), r => Assert.Equal(Rectangle.Empty, r));
    }

    [Fact]
    public void XLights3ImportSetsTextSpeedPositionAndMovement()
    {
        var text = new EffectText();
        text.ResetParms();
        var parms = new Dictionary<string, string>
        {
            {"TEXTCTRL_Text_Line1", "Merry"},
            {"SLIDER_Speed", "9"},
            {"SLIDER_Text_Position1", "70"},
            {"CHOICE_Text_Dir1", "wavey L-R/up-down"},
        };
        text.ImportParms("Vixen3", parms);
        Assert.Equal(",50,none,0,10,0,12,True", text.Parms2String());
        text.ImportParms(EffectBaseClass.ImportXlights3, parms);
        Assert.Equal("Merry,50,left,20,10,50,22,True", text.Parms2String());
        parms["CHOICE_Text_Dir1"] = "down-right";
        text.ImportParms(EffectBaseClass.ImportXlights3, parms);
        Assert.Equal("Merry,50,down_right,20,10,50,22,True", text.Parms2String());
        // A sequence without a direction keeps the movement, as a missing key keeps any setting.
        parms.Remove("CHOICE_Text_Dir1");
        parms["TEXTCTRL_Text_Line1"] = "Noel";
        text.ImportParms(EffectBaseClass.ImportXlights3, parms);
        Assert.Equal("Noel,50,down_right,20,10,50,22,True", text.Parms2String());
    }
}
