/*
 * Abstract base for animated pixel effects: subclasses supply rendering, parameter string
 * conversion and reset logic, while the base adds disposal, a random source, a generated editor
 * and a rectangle motion helper. AddEffectControls reflects over public instance properties whose
 * names start with "e_", builds one WinForms editor per property, and writes every edit straight
 * back through reflection. The same controls are refreshed from the effect only when
 * OnPropertiesUpdated raises PropertiesUpdated, so a caller must raise it after building the
 * editor before stored values appear. CalcRectMovement keeps per-instance state between calls
 * (peekaboo phase, tick count, wiggle angle, last movement), so it expects one call per frame, a
 * set buffer, and the caller's x and y offsets carried from call to call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ZenriVel.DotNetShared;

namespace ZenriVel.PixelEditor.Effects
{
    // Lowercase names such as speedMax are kept, and AddEffectControls depends on the "e_" prefix
    // of property names to find editable parameters.
    [SuppressMessage("ReSharper", "InconsistentNaming")] // Suppress because property list comes from elsewhere
#pragma warning disable 660,661
    public abstract class EffectBaseClass : IDisposable
#pragma warning restore 660,661
    {
        /// <summary>
        /// Divisor for speed in CalcRectMovement: speed 50 gives a move factor of 1.0, speed 25
        /// gives 0.5.
        /// </summary>
        public const int speedMax = 50;

        #region Effect RepeatModes

        public enum RepeatMode
        {
            repeat_at_speed,
            once_at_speed,
            once_fit_to_duration
        }

        #endregion

        #region Rectangle Movements

        /// <summary>
        /// The enum editor in AddEffectControls treats the combo index as the enum value, so these
        /// members must keep their default values 0..12 in declaration order; for example up is
        /// index 3.
        /// </summary>
        public enum RectangleMovement
        {
            none,
            left,
            right,
            up,
            down,
            up_left,
            down_left,
            up_right,
            down_right,
            peekaboo_bottom,
            peekaboo_left,
            peekaboo_top,
            peekaboo_right
        }

        #endregion

        /// <summary>
        /// Program names that can be compared with the programNameVersion argument of ImportParms.
        /// </summary>
        public const string ImportXlights3 = "xLights3";
        public const string ImportXlights4 = "xLights4";
        public const string ImportVixen3 = "Vixen3";
        /// <summary>
        /// CalcRectMovement reads its width and height, so it must be set before that call; Dispose
        /// clears it.
        /// </summary>
        public EffectBufferClass buffer;
        /// <summary>
        /// Set by Dispose(bool) so later calls do nothing.
        /// </summary>
        private bool disposed;

        protected EffectBaseClass() { }
        /// <summary>
        /// Fetched from RandomProvider on every access instead of being held in a field.
        /// </summary>
        protected Random random
        {
            get { return RandomProvider.GetThreadRandom(); }
        }

        #region Abstract Properties and Methods

        public abstract void Render();
        public abstract string Parms2String();
        public abstract void String2Parms(string parmString);
        public abstract void ResetParms();
        public abstract void ResetState(bool newEffect);
        public abstract string Author();

        /// <summary>
        /// Comma separator available to subclasses when building and splitting the strings of
        /// Parms2String and String2Parms.
        /// </summary>
        protected static string parmsep = ",";
        protected static char[] parmsepch = {','};

        #endregion

        #region Properties

        /// <summary>
        /// Runs the shared cleanup with disposing set to true, then tells the garbage collector not
        /// to run a finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true); // Suppose clean-up work for this...
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Subclasses can override to release their own resources; the disposed flag makes a second
        /// call a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return; // Only clean up once

            if (disposing)
            {
                // The buffer reference is dropped only on the explicit Dispose path, not when
                // disposing is false.
                buffer = null;
            }

            disposed = true;
        }

        /// <summary>
        /// Frame to use for FileList Effect Thumbnails
        /// </summary>
        public virtual int RecommendedThumbnailFrame
        {
            get { return 0; }
        }

        /// <summary>
        /// Maximum number of colors this effect will use at once.
        /// </summary>
        public virtual int MaxColorsUsed
        {
            // Subclasses override this to change the default of six colors.
            get { return 6; }
        }

        /// <summary>
        /// TimerCSec is derived from this: the value is cast to int and then divided by 10 in
        /// integer arithmetic, so 50 ms gives 5.
        /// </summary>
        public static uint TimerMilliseconds { get { return 50; } }

        /// <summary>
        /// This is TimerMilliseconds / 10. We use this for scripting because some of my effects tend to 
        /// want Centiseconds rather than Milliseconds.
        /// </summary>
        public static int TimerCSec { get { return (int) TimerMilliseconds/10; } }

        /// <summary>
        /// This is fired when ever the properties change that we show.
        /// </summary>
        public event EventHandler PropertiesUpdated;

        /// <summary>
        /// This is called when we are loading an existing effect from a record.
        /// </summary>
        /// <param name="e">Empty</param>
        public virtual void OnPropertiesUpdated(EventArgs e)
        {
            // Copying the delegate to a local keeps an unsubscribe between the null check and the
            // call from causing a null invocation.
            var handler = PropertiesUpdated;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Filled once per effect instance, the first time an e_Font_Name editor is built.
        /// </summary>
        private readonly List<string> FontList = new List<string>();

        /// <summary>
        /// Clearing first keeps repeated calls from adding duplicate names.
        /// </summary>
        private void PopulateFontList()
        {
            FontList.Clear();
            // Iterate over the families collection, and
            // add the name of each to the font list.
            foreach (FontFamily font in FontFamily.Families)
            {
                FontList.Add(font.Name);
            }
        }

        /// <summary>
        /// This is used to import 3rd party effect settings.  To use, count to see if it has the format you
        /// expect.  From there, the dicParms keys are either Xlights or Vixen settings, which are matched against
        /// the values until you've done it for all parms.
        /// </summary>
        /// <param name="programNameVersion">Importing program (i.e. xLights3) and version number (as a string)</param>
        /// <param name="dicParms">Parm name and value from text</param>
        public virtual void ImportParms(string programNameVersion, Dictionary<string, string> dicParms)
        {
        }

        /// <summary>
        /// The current filename being played, if its a pic or video.  Not an error to not override.
        /// </summary>
        /// <remarks>This is so the script parms can override them.  Its very ugly in the code and needs work, but
        /// doesn't need work at the moment.</remarks>
        public virtual string Filename { get; set; }
        
        #endregion

        #region Base Tab Controls
        /// <summary>
        /// Add's the effect parameters to the parent control.
        /// </summary>
        /// <param name="parent">Parent control where all control should be added to.</param>
        /// <returns>Height or measurement of control to be added to the parent - this is for the children to correctly stack each effect.</returns>
        public int AddEffectControls(ScrollableControl parent)
        {
            // start by collecting all the properties.
            var tlp = new TableLayoutPanel();
            // Layout is held off while the rows are added, and resumed once at the end.
            tlp.SuspendLayout();
            // The editor's handlers, added to PropertiesUpdated at the end and removed from it
            // when the table is disposed.
            EventHandler updaters = null;

            // Column 0 auto-sizes for labels and column 1 takes the remaining width for editors;
            // controls that span both columns fill a whole row, and new rows are added as needed.
            tlp.ColumnCount = 2;
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tlp.Dock = DockStyle.Top;
            tlp.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
            tlp.AutoScroll = true;
            tlp.AutoSize = true;
            foreach (PropertyInfo EffectProp in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // The rest of the name with underscores turned into spaces becomes the label, for
                // example e_Font_Name becomes "Font Name". The checks run in a fixed order:
                // Boolean, picture file, movie file, text, then a label followed by enum, font,
                // decimal or IntRange; a property matching none of the last four gets only its
                // label.
                if (EffectProp.Name.StartsWith("e_"))
                {
                    // filter effects.
                    string effectName = EffectProp.Name.Substring(2).Replace("_", " ");

                    #region Boolean

                    // A checkbox carries its own text, so no separate label is added and it spans
                    // both columns.
                    if (EffectProp.PropertyType == typeof(Boolean))
                    {
                        var cb = new CheckBox {Text = effectName};
                        // Controls show stored values only after OnPropertiesUpdated fires.
                        // Setting Checked here raises CheckedChanged, which writes the same value
                        // back.
                        updaters += (o, e) => cb.Checked = Convert.ToBoolean(EffectProp.GetValue(this, null));
                        // Fires for user clicks and for refreshes alike, writing the checkbox
                        // state to the property each time.
                        cb.CheckedChanged +=
                            (o, e) => EffectProp.SetValue(this, cb.Checked, null);
                        tlp.Controls.Add(cb);
                        tlp.SetColumnSpan(cb, 2);
                        continue;
                    }

                    #endregion

                    #region Picture File

                    // Matched by exact name; the box is read-only, so the path changes only
                    // through the dialog or a refresh.
                    if (EffectProp.Name == "e_Picture_File")
                    {
                        var btn = new Button {Text = "Choose Picture File"};
                        tlp.Controls.Add(btn);
                        tlp.SetColumnSpan(btn, 2);

                        var tb = new TextBox {ReadOnly = true};
                        tlp.Controls.Add(tb);
                        tlp.SetColumnSpan(tb, 2);
                        tb.Dock = DockStyle.Top;

                        updaters += (o, e) => tb.Text = EffectProp.GetValue(this, null).ToString();

                        btn.Click += (o, e) =>
                        {
                            var ofd = new OpenFileDialog();
                            ofd.Filter = "Picture Files (*.jpg, *.png, *.bmp, *.gif, *.tiff)|*.jpg;*.png;*.bmp;*.gif;*.tiff";
                            // Cancelling leaves both the box and the property unchanged.
                            if (ofd.ShowDialog() != DialogResult.OK) return;
                            tb.Text = ofd.FileName;
                            EffectProp.SetValue(this, ofd.FileName, null);
                        };

                        continue;
                    }

                    #endregion

                    #region Movie File

                    // Same layout as the picture file, but the chosen file is opened with
                    // AviReader before it is accepted.
                    if (EffectProp.Name == "e_Movie_File")
                    {
                        var btn = new Button {Text = "Choose Movie File"};
                        tlp.Controls.Add(btn);
                        tlp.SetColumnSpan(btn, 2);

                        var tb = new TextBox {ReadOnly = true};
                        tlp.Controls.Add(tb);
                        tlp.SetColumnSpan(tb, 2);
                        tb.Dock = DockStyle.Top;

                        updaters += (o, e) => tb.Text = EffectProp.GetValue(this, null).ToString();

                        btn.Click += (o, e) =>
                        {
                            var ofd = new OpenFileDialog
                            {
                                Filter = "Movie Files (*.avi)|*.avi"
                            };
                            if (ofd.ShowDialog() != DialogResult.OK) return;

                            var ar = new RiffLib.AviReader(ofd.FileName);
                            // An empty LastErrorMessage means the file opened; only then are the
                            // box and the property updated, otherwise the message is shown and the
                            // old value stays.
                            if (String.IsNullOrEmpty(ar.LastErrorMessage))
                            {
                                tb.Text = ofd.FileName;
                                EffectProp.SetValue(this, ofd.FileName, null);
                            }
                            else
                            {
                                MessageBox.Show(ar.LastErrorMessage, "AVI Movie Error");
                            }
                            // The reader is closed on both the accepted and the rejected path.
                            ar.Close();
                        };

                        continue;
                    }

                    #endregion

                    #region Text

                    // The property holds the editor's HTML markup, not plain text.
                    if (EffectProp.Name == "e_Text")
                    {
                        var htmlEditor = new HTMLWYSIWYG.htmlwysiwyg
                        {
                            Height = 120,
                            ShowFontSizeButton = false,
                            ShowIndentButton = false,
                            ShowOutdentButton = false,
                            ShowNewButton = false,
                            ShowPrintButton = false,
                            ShowJustifyButton = false,
                            ShowSeparators = false
                        };

                        // Each body change writes the current HTML back, so the property follows
                        // every keystroke.
                        htmlEditor.BodyChanged += (o, e) => EffectProp.SetValue(this, htmlEditor.getHTML(), null);

                        updaters += (o, e) => htmlEditor.setHTML(EffectProp.GetValue(this, null).ToString());

                        tlp.Controls.Add(htmlEditor);
                        tlp.SetColumnSpan(htmlEditor, 2);
                        continue;
                    }

                    #endregion

                    #region Non-Boolean Controls

                    // The label lands in column 0; the editor added next fills column 1 of the
                    // same row.
                    var lbl = new Label {Text = effectName, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft, Margin = new Padding(1, 5, 3, 2)};
                    tlp.Controls.Add(lbl);

                    #region Enum

                    if (EffectProp.PropertyType.IsEnum)
                    {
                        var combo = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList};
                        // Names are listed in declaration order, and the selected index stands for
                        // the enum's value.
                        combo.Items.AddRange(Enum.GetNames(EffectProp.PropertyType));
                        updaters += (o, e) => combo.SelectedIndex = Convert.ToInt32(EffectProp.GetValue(this, null));
                        // Also fires when a refresh sets SelectedIndex, writing the same value
                        // back.
                        combo.SelectedValueChanged += (o, e) => EffectProp.SetValue(this, combo.SelectedIndex, null);
                        SetDropDownWidth(combo);
                        tlp.Controls.Add(combo);
                        continue;
                    }

                    #endregion

                    #region Font List

                    if (EffectProp.Name == "e_Font_Name")
                    {
                        // Font names are gathered only once, on first need.
                        if (FontList.Count == 0)
                        {
                            PopulateFontList();
                        }
                        var combo = new ComboBox();
                        combo.DropDownStyle = ComboBoxStyle.DropDownList;
                        combo.Items.AddRange(FontList.ToArray());
                        updaters += (o, e) => combo.SelectedItem = EffectProp.GetValue(this, null).ToString();
                        // Stores the family name string of the chosen item.
                        combo.SelectedValueChanged += (o, e) => EffectProp.SetValue(this, combo.SelectedItem.ToString(), null);
                        SetDropDownWidth(combo);
                        tlp.Controls.Add(combo);
                        continue;
                    }

                    #endregion

                    #region Decimal

                    if (EffectProp.PropertyType == typeof(decimal))
                    {
                        // Only the minimum is set; the maximum and decimal places stay at the
                        // control's defaults.
                        var numctl = new NumericUpDown {Minimum = 0};
                        updaters += (o, e) => numctl.Value = Convert.ToDecimal(EffectProp.GetValue(this, null));
                        numctl.ValueChanged += (o, e) => EffectProp.SetValue(this, numctl.Value, null);

                        tlp.Controls.Add(numctl);
                        continue;
                    }

                    #endregion

                    #region Integer

                    if (EffectProp.PropertyType == typeof(IntRange))
                    {
                        // Read once here; edits change this same object through range.Update
                        // rather than through SetValue, and refreshes read from it rather than
                        // from the property.
                        var range = (IntRange)EffectProp.GetValue(this, null);

                        var slider = new StartStopSlider();
                        slider.Init(range);
                        slider.Height = 35;

                        var labelValue = new Label
                        {
                            ForeColor = Color.Blue,
                            Text = slider.ToString(),
                            Margin = new Padding(8, 0, 0, 3),
                            AutoSize = true,
                        };

                        // Refresh copies the range into the slider and redraws the value text.
                        updaters += (o, e) =>
                        {
                            slider.Update(range);
                            labelValue.Text = slider.ToString();
                        };

                        slider.ValueChanged += (o, e) =>
                        {
                            range.Update(slider);
                            labelValue.Text = slider.ToString();
                        };

                        tlp.Controls.Add(slider);
                        tlp.Controls.Add(labelValue);

                        // The slider spans two rows so its value label fits beside the row
                        // structure without adding a separate label row.
                        tlp.SetRowSpan(slider,2);
                        slider.Dock = DockStyle.Top;

                        continue;
                    }

                    #endregion

                    #endregion
                }
            }

            // All per-property handlers were combined into one delegate and subscribed together;
            // if no "e_" property matched, it is null and both the subscribe and the unsubscribe
            // do nothing.
            PropertiesUpdated += updaters;
            // Unsubscribing when the table is disposed stops refreshes from reaching controls that
            // no longer exist.
            tlp.Disposed += (o, e) => PropertiesUpdated -= updaters;
            parent.Controls.Add(tlp);
            tlp.ResumeLayout(false);
            // Returned so the caller can stack further effect panels beneath this one.
            return tlp.Height;
        }

        /// <summary>
        /// Widens the combo box itself, never narrower than its current width, to the widest item
        /// text; for example items measuring 90 and 140 on a 121-wide box give 140, plus the scroll
        /// bar width when there are more items than MaxDropDownItems.
        /// </summary>
        private void SetDropDownWidth(ComboBox myCombo)
        {
            int maxWidth = myCombo.Width;
            foreach (object obj in myCombo.Items)
            {
                int temp = TextRenderer.MeasureText(myCombo.GetItemText(obj), myCombo.Font).Width;
                if (temp > maxWidth)
                    maxWidth = temp;
            }
            if (myCombo.Items.Count > myCombo.MaxDropDownItems)
                maxWidth += SystemInformation.VerticalScrollBarWidth;
            myCombo.Width = maxWidth;
        }

        private Size LastRectSize = new Size(-1, -1);
        /// <summary>
        /// Peekaboo cycle: start, revealing, shown, hiding, then hidden to repeat or done to stop.
        /// </summary>
        private enum PeekState { start, hidden, revealing, shown, hiding, done }
        private PeekState peekState = PeekState.start;
        /// <summary>
        /// Counts CalcRectMovement calls since the last state change; incremented at the start of
        /// every call.
        /// </summary>
        private int peekabooTicks = 0;
        /// <summary>
        /// A change from this value resets the motion; its default is none, so the first call with
        /// none does not reset.
        /// </summary>
        private RectangleMovement LastMovement;
        /// <summary>
        /// Grows on each call that is not a reset and drives the sine wiggle.
        /// </summary>
        private double WiggleAngle;
        /// <summary>
        /// Resetting the tick count makes the hold time count from entry into the new state.
        /// </summary>
        private void SetPeekState(PeekState newState)
        {
            peekState = newState;
            peekabooTicks = 0;
        }
        /// <summary>
        /// Because ticks rise before the check, a hold of 3 leaves the state on the third call
        /// after entering it, and a hold of 0 leaves on the next call.
        /// </summary>
        private void CheckPeekTicks(PeekState nextState, int PeekABoo_Hold_Time)
        {
            if (peekabooTicks >= PeekABoo_Hold_Time)
            {
                SetPeekState(nextState);
            }
        }
        /// <summary>
        /// Returns the rectangle's top-left corner for this frame. xOffset and yOffset hold the
        /// travel position and must be passed back on the next call; the local Xoffset and Yoffset
        /// add the sideways wiggle and position shift only to the returned point, never to the
        /// stored position.
        /// </summary>
        protected Point CalcRectMovement(Size size, RectangleMovement move, int speed, int position, int bounce, int PeekABoo_Hold_Time, ref double xOffset, ref double yOffset, bool resetLocation = false, bool repeat = true)
        {
            int h = buffer.height;
            int w = buffer.width;
            // Straight and diagonal moves cross the whole buffer plus the rectangle, for example
            // 50 + 10 = 60 wide; side peekaboo moves cover only the rectangle's own size.
            int frameWidth = move == RectangleMovement.peekaboo_left || move == RectangleMovement.peekaboo_right ? size.Width : w + size.Width;
            int frameHeight = move == RectangleMovement.peekaboo_top || move == RectangleMovement.peekaboo_bottom ? size.Height : h + size.Height;
            peekabooTicks++;
            // Speed 25 gives factor 0.5, so a 60-wide frame moves 0.5 * 60 / 8 = 3.75 pixels per
            // call and crosses in 16 calls.
            double moveFactor = speed / (double)speedMax;
            double xDistModifier = (moveFactor * frameWidth / 8); // slows down motion a bit by dividing the movement across multiple frames
            double yDistModifier = (moveFactor * frameHeight / 8);
            bool ResetPeekState = move != LastMovement;
            LastMovement = move;
            LastRectSize = size;
            double Yoffset = 0;
            double Xoffset = 0;
            // Changing the movement type has the same effect as an explicit reset.
            resetLocation = resetLocation || ResetPeekState;
            if (resetLocation)
            {
                WiggleAngle = 0;
                peekState = PeekState.start;
                peekabooTicks = 0;
            }
            else
            {
                // For example speed 50 with bounce 50 adds 1.5 radians per call; bounce 0 doubles
                // that to 3.
                WiggleAngle += (moveFactor * 150) / (bounce + 50);
            }
            // With repeat on, a finished peekaboo starts its cycle again.
            if (repeat && peekState == PeekState.done)
            {
                peekState = PeekState.start;
            }
            // this is a little more complex - up to +/- 50% of the total width/height is available and the sine table is used over time to get 
            // +/- 100% which will then be scaled to the available +/- 50%.  100% bounce is going to result in a full diameter traversal (always in the center for that movement).
            // 50% bounce will travel a 25% radius in both X and Y which will result in a 25% traversal of the width/height if moving in the center.  50% would be top left to bottom right or similar for angled objects.
            double positionOffset = (bounce * 0.005 * Math.Sin(WiggleAngle)) + (position / 100.0);
            // For example bounce 50, position 0 and a sine of 1 give 0.25, which times a height of
            // 32 shifts the point 8 pixels; position 10 adds a further 0.1.
            double centerX = (w - size.Width) / 2.0;
            double centerY = (h - size.Height) / 2.0;
            // The diagonal length and the diagonal angle turned 90 degrees; for a square buffer
            // the angle is 135 degrees, and the diagonal cases use it so the wiggle runs across
            // their direction of travel.
            double centerD = Math.Sqrt(h * h + w * w);
            double centerA = Math.Atan2(h, w) + (Math.PI / 2);
            // Without repeat, a rectangle that has left the frame keeps its old position instead
            // of wrapping or advancing.
            bool keepMoving = repeat || resetLocation;
            switch (move)
            {
                // Once fully past the left edge, or on reset, it wraps to x = w; the other axis
                // sits at the center plus the wiggle. The right, up and down cases mirror this.
                case RectangleMovement.left:
                    if (xOffset < -size.Width || resetLocation)
                    {
                        if (keepMoving) xOffset = w;
                    }
                    else
                    {
                        xOffset -= xDistModifier;
                    }
                    yOffset = centerY;
                    Yoffset = positionOffset * h;
                    break;
                case RectangleMovement.right:
                    if (xOffset > w || resetLocation)
                    {
                        if (keepMoving) xOffset = -size.Width;
                    }
                    else
                    {
                        xOffset += xDistModifier;
                    }
                    yOffset = centerY;
                    Yoffset = positionOffset * h;
                    break;
                case RectangleMovement.up:
                    if (yOffset < -size.Height || resetLocation)
                    {
                        if (keepMoving) yOffset = h;
                    }
                    else
                    {
                        yOffset -= yDistModifier;
                    }
                    xOffset = centerX;
                    Xoffset = positionOffset * w;
                    break;
                case RectangleMovement.down:
                    if (yOffset > h || resetLocation)
                    {
                        if (keepMoving) yOffset = -size.Height;
                    }
                    else
                    {
                        yOffset += yDistModifier;
                    }
                    xOffset = centerX;
                    Xoffset = positionOffset * w;
                    break;
                // The diagonal wraps both axes as soon as either one leaves the frame.
                case RectangleMovement.up_left:
                    if (xOffset < -size.Width || yOffset < -size.Height || resetLocation)
                    {
                        if (keepMoving) { xOffset = w; yOffset = h; }
                    }
                    else
                    {
                        xOffset -= xDistModifier;
                        yOffset -= yDistModifier;
                    }
                    Xoffset = -centerD * positionOffset * Math.Cos(centerA);
                    Yoffset = -centerD * positionOffset * Math.Sin(centerA);
                    break;
                // Using the unrotated diagonal angle, a square buffer gives equal positive X and Y
                // wiggle, which is across the up-right path.
                case RectangleMovement.up_right:
                    if (xOffset > w || yOffset < -size.Height || resetLocation)
                    {
                        if (keepMoving) { xOffset = -size.Width; yOffset = h; }
                    }
                    else
                    {
                        xOffset += xDistModifier;
                        yOffset -= yDistModifier;
                    }
                    Xoffset = centerD * positionOffset * Math.Cos(centerA - (Math.PI / 2));
                    Yoffset = centerD * positionOffset * Math.Sin(centerA - (Math.PI / 2));
                    break;
                case RectangleMovement.down_left:
                    if (xOffset < -size.Width || yOffset > h || resetLocation)
                    {
                        if (keepMoving) { xOffset = w; yOffset = -size.Height; }
                    }
                    else
                    {
                        xOffset -= xDistModifier;
                        yOffset += yDistModifier;
                    }
                    Xoffset = centerD * positionOffset * Math.Cos(centerA - (Math.PI / 2));
                    Yoffset = centerD * positionOffset * Math.Sin(centerA - (Math.PI / 2));
                    break;
                case RectangleMovement.down_right:
                    if (xOffset > w || yOffset > h || resetLocation)
                    {
                        if (keepMoving) { xOffset = -size.Width; yOffset = -size.Height; }
                    }
                    else
                    {
                        xOffset += xDistModifier;
                        yOffset += yDistModifier;
                    }
                    Xoffset = -centerD * positionOffset * Math.Cos(centerA);
                    Yoffset = -centerD * positionOffset * Math.Sin(centerA);
                    break;
                // From start the rectangle sits just below at y = h, then rises until its bottom
                // edge meets the buffer's, holds, sinks back, and waits hidden or stops. In done
                // no case matches, so the position stays unchanged.
                case RectangleMovement.peekaboo_bottom:
                    switch (peekState)
                    {
                        case PeekState.start:
                            yOffset = h;
                            SetPeekState(PeekState.revealing);
                            break;
                        case PeekState.hidden:
                            yOffset = h;
                            CheckPeekTicks(PeekState.revealing, PeekABoo_Hold_Time);
                            break;
                        case PeekState.revealing:
                            yOffset -= yDistModifier;
                            // Clamped so the rectangle rests exactly flush with the edge.
                            if (yOffset <= h - size.Height)
                            {
                                yOffset = h - size.Height;
                                SetPeekState(PeekState.shown);
                            }
                            break;
                        case PeekState.shown:
                            yOffset = h - size.Height;
                            CheckPeekTicks(PeekState.hiding, PeekABoo_Hold_Time);
                            break;
                        case PeekState.hiding:
                            yOffset += yDistModifier;
                            if (yOffset >= h)
                            {
                                // No clamp here; the position may overshoot h by less than one
                                // step.
                                SetPeekState(repeat ? PeekState.hidden : PeekState.done);
                            }
                            break;
                    }
                    xOffset = centerX;
                    Xoffset = positionOffset * w;
                    break;
                // Mirror of the bottom case, hidden above at -height and shown at y = 0.
                case RectangleMovement.peekaboo_top:
                    switch (peekState)
                    {
                        case PeekState.start:
                            yOffset = -size.Height;
                            SetPeekState(PeekState.revealing);
                            break;
                        case PeekState.hidden:
                            yOffset = -size.Height;
                            CheckPeekTicks(PeekState.revealing, PeekABoo_Hold_Time);
                            break;
                        case PeekState.revealing:
                            yOffset += yDistModifier;
                            if (yOffset >= 0)
                            {
                                yOffset = 0;
                                SetPeekState(PeekState.shown);
                            }
                            break;
                        case PeekState.shown:
                            yOffset = 0;
                            CheckPeekTicks(PeekState.hiding, PeekABoo_Hold_Time);
                            break;
                        case PeekState.hiding:
                            yOffset -= yDistModifier;
                            if (yOffset <= -size.Height)
                            {
                                SetPeekState(repeat ? PeekState.hidden : PeekState.done);
                            }
                            break;
                    }
                    xOffset = centerX;
                    Xoffset = positionOffset * w;
                    break;
                // Horizontal version, hidden at -width and shown at x = 0.
                case RectangleMovement.peekaboo_left:
                    switch (peekState)
                    {
                        case PeekState.start:
                            xOffset = -size.Width;
                            SetPeekState(PeekState.revealing);
                            break;
                        case PeekState.hidden:
                            xOffset = -size.Width;
                            CheckPeekTicks(PeekState.revealing, PeekABoo_Hold_Time);
                            break;
                        case PeekState.revealing:
                            xOffset += xDistModifier;
                            if (xOffset >= 0)
                            {
                                xOffset = 0;
                                SetPeekState(PeekState.shown);
                            }
                            break;
                        case PeekState.shown:
                            xOffset = 0;
                            CheckPeekTicks(PeekState.hiding, PeekABoo_Hold_Time);
                            break;
                        case PeekState.hiding:
                            xOffset -= xDistModifier;
                            if (xOffset <= -size.Width)
                            {
                                SetPeekState(repeat ? PeekState.hidden : PeekState.done);
                            }
                            break;
                    }
                    yOffset = centerY;
                    Yoffset = positionOffset * h;
                    break;
                // Hidden at x = w and shown flush with the right edge at w - width.
                case RectangleMovement.peekaboo_right:
                    switch (peekState)
                    {
                        case PeekState.start:
                            xOffset = w;
                            SetPeekState(PeekState.revealing);
                            break;
                        case PeekState.hidden:
                            xOffset = w;
                            CheckPeekTicks(PeekState.revealing, PeekABoo_Hold_Time);
                            break;
                        case PeekState.revealing:
                            xOffset -= xDistModifier;
                            if (xOffset <= w - size.Width)
                            {
                                xOffset = w - size.Width;
                                SetPeekState(PeekState.shown);
                            }
                            break;
                        case PeekState.shown:
                            xOffset = w - size.Width;
                            CheckPeekTicks(PeekState.hiding, PeekABoo_Hold_Time);
                            break;
                        case PeekState.hiding:
                            xOffset += xDistModifier;
                            if (xOffset >= w)
                            {
                                SetPeekState(repeat ? PeekState.hidden : PeekState.done);
                            }
                            break;
                    }
                    yOffset = centerY;
                    Yoffset = positionOffset * h;
                    break;
                // No movement: centered, with only a vertical wiggle.
                default:
                    xOffset = centerX;
                    yOffset = centerY;
                    Yoffset = positionOffset * h;
                    break;
            }

            // Convert.ToInt32 rounds to the nearest integer and halves to even, so 2.5 becomes 2
            // and 3.5 becomes 4.
            return new Point(Convert.ToInt32(xOffset+Xoffset), Convert.ToInt32(yOffset+Yoffset));
        }

        #endregion

    }
}
