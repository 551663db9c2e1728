using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// Edits an IntRange: a start bar, an end bar that follows the start bar while the range is
    /// locked, and a check box that unlocks the two into a range.
    /// </summary>
    public class StartStopSlider : UserControl
    {
        private readonly HScrollBar startBar = new HScrollBar {Dock = DockStyle.Top, Height = 16, LargeChange = 1};
        private readonly HScrollBar endBar = new HScrollBar {Dock = DockStyle.Top, Height = 16, LargeChange = 1};
        private readonly Label startLabel = new Label {Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft};
        private readonly Label endLabel = new Label {Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight};
        private readonly CheckBox rangeBox = new CheckBox {Text = "Range", Dock = DockStyle.Right, AutoSize = true};
        private bool updating;

        /// <summary>
        /// Raised when the user moves a bar or changes the lock.
        /// </summary>
        public event EventHandler ValueChanged;

        public StartStopSlider()
        {
            // Docking runs from the last control added to the first, so the bars, added first,
            // fill what the labels and the check box leave, the start bar above the end bar.
            var bars = new Panel {Dock = DockStyle.Fill};
            bars.Controls.Add(this.endBar);
            bars.Controls.Add(this.startBar);
            Controls.Add(bars);
            Controls.Add(this.endLabel);
            Controls.Add(this.startLabel);
            Controls.Add(this.rangeBox);
            this.startBar.ValueChanged += OnChanged;
            this.endBar.ValueChanged += OnChanged;
            this.rangeBox.CheckedChanged += OnChanged;
        }

        public bool StartEndLocked
        {
            get { return !this.rangeBox.Checked; }
        }

        /// <summary>
        /// Sets the scale and the end labels from the range, then shows its values.
        /// </summary>
        public void Init(IntRange range)
        {
            foreach (var bar in new[] {this.startBar, this.endBar})
            {
                bar.Maximum = range.Maximum;
                bar.Minimum = range.Minimum;
            }
            this.startLabel.Text = range.StartLabel;
            this.endLabel.Text = range.EndLabel;
            Update(range);
        }

        /// <summary>
        /// Shows the range's values and lock, without raising ValueChanged.
        /// </summary>
        public void Update(IntRange range)
        {
            this.updating = true;
            this.rangeBox.Checked = !range.StartEndLocked;
            this.startBar.Value = range.StartValue;
            this.endBar.Value = range.EndValue;
            this.endBar.Enabled = !range.StartEndLocked;
            this.updating = false;
        }

        public void GetValues(out int start, out int end)
        {
            start = this.startBar.Value;
            end = this.endBar.Value;
        }

        /// <summary>
        /// One number when locked, else the start and the end.
        /// </summary>
        public override string ToString()
        {
            return StartEndLocked ? this.startBar.Value.ToString() : (this.startBar.Value + " to " + this.endBar.Value);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            if (this.updating)
            {
                return;
            }
            this.updating = true;
            this.endBar.Enabled = !StartEndLocked;
            if (StartEndLocked)
            {
                this.endBar.Value = this.startBar.Value;
            }
            this.updating = false;
            var handler = ValueChanged;
            if (handler != null) handler(this, e);
        }
    }
}
