using System;

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// Thie class impements either a constant value or a range of values.
    /// </summary>
    /// <remarks>Used by the PixelEditor to capture something like speed or direction.
    /// Also used the the GetValue function to return a single constant value between the start and end value.</remarks>
    public class IntRange
    {
        private readonly int minValue;      // minimum possible value of the range
        private readonly int maxValue;      // maximum possible value of the range

        private readonly string m_StartLabel;   // label to display above start slider
        private readonly string m_EndLabel;     // label to disply above end slider
        private int m_startValue = 0;           // start value (could be the only value if range is locked)
        private int m_endValue = 0;             // end value (ignored if StartEndLocked is true)
        private bool m_StartEndLocked = true;   // indicates of the start and end is locked or range.

        /// <summary>
        /// Create a new instance of the IntRange class.
        /// </summary>
        /// <param name="MinValue">The minimum possible value of the range.</param>
        /// <param name="MaxValue">The maximum possible value of the range.</param>
        /// <param name="LabelStart">Label to display above the start slider</param>
        /// <param name="LabelEnd">Label to display above the end slider</param>
        public IntRange(int MinValue, int MaxValue, string LabelStart = "", string LabelEnd = "")
        {
            this.minValue = MinValue;
            this.maxValue = MaxValue;
            this.m_startValue = MinValue;
            // New ranges start locked at their minimum.
            this.m_endValue = MinValue;
            this.m_StartLabel = LabelStart;
            this.m_EndLabel = LabelEnd;
        }

        /// <summary>
        /// The minimum possible value of the range.
        /// </summary>
        public int Minimum
        {
            get { return this.minValue; }
        }

        /// <summary>
        /// The maximum possible value of the range.
        /// </summary>
        public int Maximum
        {
            get { return this.maxValue; }
        }

        /// <summary>
        /// The start value of the range (or the constant value if StartEndLocked is true).
        /// </summary>
        public int StartValue
        {
            get { return this.m_startValue; }
        }

        /// <summary>
        /// The end value of the range (ignored when StartEndLocked is true).
        /// </summary>
        public int EndValue
        {
            get { return this.m_endValue; }
        }

        /// <summary>
        /// The label to display above the start slider.
        /// </summary>
        public string StartLabel
        {
            get { return this.m_StartLabel; }
        }

        /// <summary>
        /// The label to display above the end slider.
        /// </summary>
        public string EndLabel
        {
            get { return this.m_EndLabel; }
        }

        /// <summary>
        /// Indicates if the start and end of this range are currently locked.
        /// </summary>
        /// <remarks>If true, the the start and end values match and the value is constant.
        /// If false, this is treated as a range of values.</remarks>
        public bool StartEndLocked
        {
            get { return this.m_StartEndLocked; }
            set
            {
                this.m_StartEndLocked = value;
                if (this.m_StartEndLocked)
                {
                    // Relocking copies the start into the end so both stay equal while locked.
                    this.m_endValue = this.m_startValue;
                }
            }
        }

        /// <summary>
        /// Set the constant value of this range.
        /// </summary>
        /// <param name="newValue">The string value to set the target parm to.</param>
        public void SetLockedValue(string newValue)
        {
            this.SetLockedValue(Convert.ToInt32(newValue));
        }

        /// <summary>
        /// Set the constant value of this range.
        /// </summary>
        /// <param name="newValue">The value to set the target parm to.</param>
        public void SetLockedValue(int newValue)
        {
            this.m_startValue = ClampedValue(newValue);
            // Setting the property also copies the start into the end.
            this.StartEndLocked = true;
        }

        /// <summary>
        /// Return a value between the start and end value based on the ratio value.
        /// </summary>
        /// <param name="ratio">A value between 0.0 (begin, get Start value) and 1.0 (end, get End value).</param>
        /// <returns>An integer value if a range.</returns>
        public int GetValue(double ratio)
        {
            // Only ratios above 1 are clamped; a negative ratio extends beyond the start value.
            if (ratio > 1.0) ratio = 1.0;
            // Rounds to the nearest step; for example start 0, end 10, ratio 0.25 gives 3.
            return this.m_StartEndLocked ? this.m_startValue : (this.m_startValue + (int)(ratio * (this.m_endValue - this.m_startValue) + 0.5));
        }

        /// <summary>
        /// Ensure that a value stays within a range.
        /// </summary>
        /// <param name="newValue">The value to apply min/max constraints</param>
        /// <returns>The value, but limited to be between the mnaximum and minimum settings.</returns>
        private int ClampedValue(int newValue)
        {
            return Math.Max(this.minValue, Math.Min(this.maxValue, newValue));
        }

        /// <summary>
        /// Update this value to match settings in the StartStopSlider.
        /// </summary>
        /// <param name="slider">A slider control that may be bound to this effect range.</param>
        public void Update(StartStopSlider slider)
        {
            this.StartEndLocked = slider.StartEndLocked;
            // Slider values are taken as given, without the clamping applied elsewhere.
            slider.GetValues(out this.m_startValue, out this.m_endValue);
        }

        /// <summary>
        /// Set the value based on a string representation of this value.
        /// </summary>
        /// <param name="stringValue">The string representation of this value.  Like 100 or R0R100.</param>
        /// <remarks>This generally the reverse of ToString.</remarks>
        public void FromString(string stringValue)
        {
            if (!string.IsNullOrEmpty(stringValue))
            {
                if (stringValue.StartsWith("R"))
                {
                    // Strings such as R10R40 become an unlocked range from 10 to 40; any other R
                    // form is ignored and leaves the value unchanged.
                    var valueSplit = stringValue.Substring(1).Split('R');
                    if (valueSplit.Length == 2)
                    {
                        this.StartEndLocked = false;
                        this.m_startValue = ClampedValue(Convert.ToInt32(valueSplit[0]));
                        this.m_endValue = ClampedValue(Convert.ToInt32(valueSplit[1]));
                    }
                }
                else
                {
                    this.SetLockedValue(Convert.ToInt32(stringValue));
                }
            }
        }

        /// <summary>
        /// Convert this value to a string (typically used to save state).
        /// </summary>
        /// <returns>A string containing the value of this range or constant.</returns>
        public override string ToString()
        {
            return this.m_StartEndLocked ? this.m_startValue.ToString() : ("R" + this.m_startValue.ToString() + "R" + this.m_endValue.ToString());
        }
    }
}
