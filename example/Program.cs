using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenriVel.PixelEditor.Effects;

namespace Preview
{
    /// <summary>
    /// A host for the effects: a drop-down of them, the chosen one's editor, and its grid drawn
    /// frame by frame. Arguments, both optional: an effect's class name and its settings string.
    /// </summary>
    internal static class Program
    {
        private const int EffectFrames = 200;   // the effect runs this many frames, then starts again

        [STAThread]
        private static void Main(string[] args)
        {
            var buffer = new EffectBufferClass(48, 24);
            foreach (var color in new[] {Color.Red, Color.Orange, Color.Lime, Color.DeepSkyBlue})
            {
                buffer.Palette.AddEntry(color, color, true);
            }

            // The effects are internal, so they are found by their base class.
            var types = typeof(EffectBaseClass).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(EffectBaseClass)) && !t.IsAbstract).ToList();

            var form = new Form {Width = 1000, Height = 600};
            var picture = new PictureBox {Dock = DockStyle.Fill, BackColor = Color.DimGray};
            var editor = new Panel {Dock = DockStyle.Left, Width = 420, AutoScroll = true};
            var picker = new ComboBox {Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList};
            picker.Items.AddRange(types.Select(t => t.Name).ToArray());
            form.Controls.Add(picture);
            form.Controls.Add(editor);
            form.Controls.Add(picker);

            EffectBaseClass effect = null;
            picker.SelectedIndexChanged += (o, e) =>
            {
                if (effect != null)
                {
                    effect.Dispose();
                }
                effect = (EffectBaseClass)Activator.CreateInstance(types[picker.SelectedIndex]);
                effect.ResetParms();
                effect.buffer = buffer;
                buffer.EffectTick = 0;
                effect.ResetState(true);
                while (editor.Controls.Count > 0)
                {
                    editor.Controls[0].Dispose();
                }
                effect.AddEffectControls(editor);
                // AddEffectControls resumes its table's layout without a layout pass, which a
                // panel that is already shown does not make up for.
                editor.Controls[0].PerformLayout();
                effect.OnPropertiesUpdated(EventArgs.Empty);
            };
            picker.SelectedIndex = Math.Max(0, args.Length > 0 ? types.FindIndex(t => t.Name == args[0]) : 0);
            if (args.Length > 1)
            {
                effect.String2Parms(args[1]);
                effect.OnPropertiesUpdated(EventArgs.Empty);
            }

            // Row 0 is the grid's bottom row, so it is drawn last, at the bottom.
            picture.Paint += (o, e) =>
            {
                int size = Math.Max(1, Math.Min(picture.Width / buffer.width, picture.Height / buffer.height));
                for (int x = 0; x < buffer.width; x++)
                {
                    for (int y = 0; y < buffer.height; y++)
                    {
                        using (var brush = new SolidBrush(buffer.GetPixel(x, y)))
                        {
                            e.Graphics.FillRectangle(brush, x * size, (buffer.height - 1 - y) * size, size - 1, size - 1);
                        }
                    }
                }
            };

            var timer = new Timer {Interval = (int)EffectBaseClass.TimerMilliseconds};
            timer.Tick += (o, e) =>
            {
                buffer.TimeRatio = buffer.EffectTick / (double)EffectFrames;
                effect.Render();
                picture.Invalidate();
                form.Text = effect.GetType().Name + ": " + effect.Parms2String();
                buffer.EffectTick = (buffer.EffectTick + 1) % EffectFrames;
                buffer.AbsoluteTick++;
            };
            timer.Start();
            Application.Run(form);
        }
    }
}
