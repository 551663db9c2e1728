/*
 * Checks that the editors built by AddEffectControls show a loaded settings string and write user
 * changes back into it. Editor builds an effect's controls on a shown form, loads the settings and
 * hands back the controls of the first control on the form. After and Parts then find each editor
 * as a user would: by the label just before it, and by the bars' order from top to bottom. Each
 * change is made through a control and then checked against Parms2String.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using HTMLWYSIWYG;
using Xunit;
using ZenriVel.PixelEditor.Effects;

public class EditorTests
{
    /// <summary>
    /// AddEffectControls puts a property's editor right after the label with its name.
    /// </summary>
    private static T After<T>(Control.ControlCollection controls, string label) where T : Control
    {
        var list = controls.Cast<Control>().ToList();
        return (T)list[list.FindIndex(c => c is Label && c.Text == label) + 1];
    }

    /// <summary>
    /// The start bar, the end bar and the range box inside a slider, as the user reaches them.
    /// </summary>
    private static Tuple<ScrollBar, ScrollBar, CheckBox> Parts(StartStopSlider slider)
    {
        // The bars are ordered by Top, since the start bar is docked above the end bar; this needs
        // the layout that showing the form gives.
        var bars = slider.Controls.OfType<Panel>().Single().Controls.OfType<ScrollBar>().OrderBy(b => b.Top).ToList();
        return Tuple.Create(bars[0], bars[1], slider.Controls.OfType<CheckBox>().Single());
    }

    private static Control.ControlCollection Editor(EffectBaseClass effect, string parms)
    {
        var form = new Form();
        effect.ResetParms();
        effect.AddEffectControls(form);
        // The form is shown before the settings load, so the docked controls have their positions
        // when Parts reads them.
        form.Show();
        effect.String2Parms(parms);
        // The checks below expect the controls to show these settings once this call returns.
        effect.OnPropertiesUpdated(EventArgs.Empty);
        return form.Controls[0].Controls;
    }

    [Fact]
    public void EditorShowsStoredSettingsAndWritesChangesBack()
    {
        var text = new EffectText();
        var controls = Editor(text, "Hi,R10R40,left,5,10,0,12,False");
        var html = controls.OfType<htmlwysiwyg>().Single();
        var repeat = controls.OfType<CheckBox>().Single();
        var movement = After<ComboBox>(controls, "Movement");
        var fontSize = After<StartStopSlider>(controls, "Font Size");
        Assert.Equal("Hi", html.getHTML());
        Assert.False(repeat.Checked);
        Assert.Equal("left", movement.SelectedItem);
        Assert.Equal("10 to 40", fontSize.ToString());
        // The control just after the slider must show the same text as the slider's ToString.
        Assert.Equal("10 to 40", controls[controls.GetChildIndex(fontSize) + 1].Text);
        Assert.Equal("5", After<StartStopSlider>(controls, "Position Offset").ToString());

        html.setHTML("Yo");
        repeat.Checked = true;
        movement.SelectedItem = "down_right";
        // The font size is unlocked, so the end bar moves alone and R10R40 becomes R10R60.
        Parts(fontSize).Item2.Value = 60;
        Assert.Equal("Yo,R10R60,down_right,5,10,0,12,True", text.Parms2String());

        var twinkle = new EffectTwinkle();
        controls = Editor(twinkle, "R10R40,60,flash,interval");
        Assert.Equal("flash", After<ComboBox>(controls, "Mode").SelectedItem);
        Assert.Equal("interval", After<ComboBox>(controls, "Layout").SelectedItem);
        Assert.Equal("10 to 40", After<StartStopSlider>(controls, "Rate").ToString());
        // The density is locked, so moving the start bar also moves the end bar, and the setting
        // is written as one number, 70.
        Parts(After<StartStopSlider>(controls, "Density")).Item1.Value = 70;
        After<ComboBox>(controls, "Layout").SelectedItem = "random";
        Assert.Equal("R10R40,70,flash,random", twinkle.Parms2String());

        // Unlocking a range starts it at the locked value; the end bar then moves alone, and
        // locking again brings the end back to the start.
        var lines = new EffectLinesVertical();
        controls = Editor(lines, "Right_to_Left,7,20");
        Assert.Equal("Right_to_Left", After<ComboBox>(controls, "Direction").SelectedItem);
        var spacing = Parts(After<StartStopSlider>(controls, "Spacing"));
        spacing.Item3.Checked = true;
        Assert.Equal("Right_to_Left,R7R7,20", lines.Parms2String());
        spacing.Item2.Value = 12;
        Assert.Equal("Right_to_Left,R7R12,20", lines.Parms2String());
        // The start moves to 9 before the relock, so the single value written is 9 rather than 7.
        spacing.Item1.Value = 9;
        spacing.Item3.Checked = false;
        Assert.Equal("Right_to_Left,9,20", lines.Parms2String());
    }
}
