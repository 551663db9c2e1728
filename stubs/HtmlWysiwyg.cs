// Stand-in for the outside HTML editor control HTMLWYSIWYG.htmlwysiwyg, which no registry
// serves: a multi-line text box that edits the HTML source. It has no toolbar, so the Show...
// properties are only kept as flags.
using System;
using System.Windows.Forms;

namespace HTMLWYSIWYG
{
    public class htmlwysiwyg : UserControl
    {
        private readonly TextBox source = new TextBox {Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill};

        public htmlwysiwyg()
        {
            Controls.Add(this.source);
            this.source.TextChanged += (o, e) =>
            {
                var handler = BodyChanged;
                if (handler != null) handler(this, e);
            };
        }

        /// <summary>
        /// Raised when the HTML changes.
        /// </summary>
        public event EventHandler BodyChanged;

        public bool ShowFontSizeButton { get; set; }
        public bool ShowIndentButton { get; set; }
        public bool ShowOutdentButton { get; set; }
        public bool ShowNewButton { get; set; }
        public bool ShowPrintButton { get; set; }
        public bool ShowJustifyButton { get; set; }
        public bool ShowSeparators { get; set; }

        public string getHTML()
        {
            return this.source.Text;
        }

        public void setHTML(string html)
        {
            this.source.Text = html;
        }
    }
}
