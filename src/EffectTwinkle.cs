using System;
using System.Collections.Generic; // List<>

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// An effect that creates a twinkling light impression on the matrix.
    /// </summary>
    internal sealed class EffectTwinkle : JalneVia
    {
        private IntRange m_Density = new IntRange(0, 100, "Few", "Many");
        private IntRange m_Rate = new IntRange(0, 100, "Slow", "Fast");

        /// <summary>
        /// One entry per buffer pixel, indexed as row * width + column, holding that pixel's
        /// countdown or brightness step.
        /// </summary>
        private List<TwinklePixel> pixelList = new List<TwinklePixel>();
        private int lastColorCount = -1; // save last color count incase we need to add more pixels

        /// <summary>
        /// Recomputed in ResetState from the timer period so the interval layout's off time stays
        /// near 250 ms whatever the tick length.
        /// </summary>
        private int IntervalLayoutOffTicks = 5; // default to 5
        private TwinkleMode lastMode;           // cache last mode to check for changes
        private TwinkleLayout lastLayout;       // cache to last layout to check for changes

        public enum TwinkleLayout
        {
            random,
            interval,
        };

        public enum TwinkleMode
        {
            twinkle,    // default mode
            pulse,
            flash,
        };

        /// <summary>
        /// Frequency of lights twinkling on (density)
        /// </summary>
        public IntRange e_Density
        {
            get
            {
                return this.m_Density;
            }
        }

        /// <summary>
        /// Time between lights twinkling on (rate)
        /// </summary>
        public IntRange e_Rate
        {
            get
            {
                return this.m_Rate;
            }
        }

        /// <summary>
        /// What should happen to the twinkling light
        /// </summary>
        public TwinkleMode e_Mode { get; set; }

        /// <summary>
        /// Where should the light show up in relation to other lights
        /// </summary>
        public TwinkleLayout e_Layout { get; set; }

        /// <summary>
        /// Convert the current effect parameter settings into a string.
        /// </summary>
        /// <returns>A string encoding the effect parameter settings</returns>
        public override string Parms2String()
        {
            // Fields are written in the order String2Parms reads them back by position.
            return this.e_Rate.ToString() +
                EffectBaseClass.parmsep + this.e_Density.ToString() +
                EffectBaseClass.parmsep + this.e_Mode.ToString() +
                EffectBaseClass.parmsep + this.e_Layout.ToString();
        }

        /// <summary>
        /// Set the effect parameters based on a string encoding them.
        /// </summary>
        /// <param name="parmString">The string encoding the effect parameter values.</param>
        /// <remarks>This is typically the reverse of the Parm2String function.</remarks>
        public override void String2Parms(string parmString)
        {
            ResetParms();
            var parms = parmString.Split(EffectBaseClass.parmsepch);
            if (parms.Length > 0)
            {
                this.e_Rate.FromString(parms[0]);
            }
            if (parms.Length > 1)
            {
                this.e_Density.FromString(parms[1]);
            }
            TwinkleMode tm;
            // An unparsable mode or layout keeps the default set by ResetParms.
            if (parms.Length > 2 && Enum.TryParse<TwinkleMode>(parms[2], out tm))
            {
                this.e_Mode = tm;
            }
            TwinkleLayout tl;
            if (parms.Length > 3 && Enum.TryParse<TwinkleLayout>(parms[3], out tl))
            {
                this.e_Layout = tl;
            }
        }

        /// <summary>
        /// Reset the effects parameters back to some default values.
        /// </summary>
        public override void ResetParms()
        {
            this.e_Rate.SetLockedValue(50);
            this.e_Density.SetLockedValue(25);
            this.e_Mode = TwinkleMode.twinkle;
            this.e_Layout = TwinkleLayout.random;
        }

        /// <summary>
        /// Reset the state back to some value.
        /// </summary>
        /// <param name="newEffect">True if a new effect is getting ready to play.</param>
        public override void ResetState(bool newEffect)
        {
            if (newEffect)
            {
                this.pixelList.Clear();
            }
            // This runs on every reset, new effect or not; with a 50 ms timer it gives 5 ticks.
            this.IntervalLayoutOffTicks = (250 / (int)EffectBaseClass.TimerMilliseconds);
        }

        class TwinklePixel                // simple storage class to store information about each pixel
        {
            public TwinklePixel(int newState, int newColorIndex)
            {                
                this.state = newState;
                this.colorIndex = newColorIndex;
            }
            /// <summary>
            /// Negative values count up towards zero while the pixel is dark; once positive, the
            /// value is the number of ticks the pixel has been lit.
            /// </summary>
            public int state { get; set; }  // the state of the pixel  (-negative (off), 0 (start of twinkle), +positive (on))
            public int colorIndex { get; private set; } // the color index of the pixels
        }

        /// <summary>
        /// Convert the effect parameters into a RenderBuffer state.
        /// </summary>
        /// <remarks>This is the primary rendering function for an effect</remarks>
        public override void Render()
        {
            // Get the variables
            var height = this.buffer.height;
            var width = this.buffer.width;

            if (height == 0 || width == 0)
            {
                return;
            }

            // Rate 0 gives 1600 ms and rate 100 gives 100 ms, so a higher rate shortens each
            // twinkle.
            var timingInterval = 1600 - (this.e_Rate.GetValue(this.buffer.TimeRatio) * 15); // 100ms ... 1600ms
            var density = this.e_Density.GetValue(this.buffer.TimeRatio);                   // 0 .. 100

            var numPixels = this.buffer.NumPixels;

            // if the list is not empty, but size of the area changed, or number of colors changed, or mode changed, need to reinitialize
            if (numPixels != this.pixelList.Count || this.buffer.ColorCount != this.lastColorCount || this.e_Mode != this.lastMode || this.e_Layout != this.lastLayout)
            {
                this.pixelList.Clear();
                this.lastColorCount = this.buffer.ColorCount;
                this.lastMode = this.e_Mode;
                this.lastLayout = this.e_Layout;
            }

            this.buffer.Clear();
            // At zero density nothing lights, and the pixel states are not advanced, so they
            // resume where they were once density rises.
            if (density == 0)
            {
                return;
            }

            switch (this.e_Mode)
            {
                case TwinkleMode.flash:
                    this.RenderFlash(timingInterval, density);
                    break;
                case TwinkleMode.pulse:
                    this.RenderPulse(timingInterval, density);
                    break;
                default:
                    this.RenderTwinkle(timingInterval, density);
                    break;
            }
        }

        private void RenderTwinkle(int timingInterval, int density)
        {
            var numPixels = this.buffer.NumPixels;
            // The +1 keeps the divisor nonzero; higher density makes curve larger, which shortens
            // the random dark periods computed from it.
            int curve = (((int)EffectBaseClass.TimerMilliseconds * density) + 1);
            // fade is the whole lit period in ticks and presence its first half; for example 1000
            // ms on a 50 ms timer gives fade 20 and presence 10, brightening for 10 ticks and
            // dimming for 10.
            int fade = timingInterval / (int)EffectBaseClass.TimerMilliseconds;
            int presence = fade / 2;

            // Size the pixel list
            if (this.e_Layout == TwinkleLayout.interval)
            {
                var pixelStateMax = Math.Max(this.IntervalLayoutOffTicks, fade);
                while (this.pixelList.Count < numPixels)
                {
                    // Starting states are spread at random so pixels do not all light on the same
                    // tick.
                    this.pixelList.Add(new TwinklePixel(-random.Next(pixelStateMax), random.Next(this.buffer.ColorCount)));
                }
            }
            else
            {
                while (this.pixelList.Count < numPixels)
                {
                    this.pixelList.Add(new TwinklePixel(-random.Next(timingInterval)*100/curve, random.Next(this.buffer.ColorCount)));
                }
            }

            // In interval layout this accumulator advances only every (100 / density)th pixel, so
            // at density 25 one pixel in four is updated each frame.
            var layoutAscending = 0; // Will cause frequent state transitions for ascending layout

            // calculate x/y
            for (int i = 0; i < numPixels; i++)
            {
                layoutAscending += density;
                if (this.e_Layout != TwinkleLayout.interval || layoutAscending >= 100)
                {
                    layoutAscending -= 100;
                    int state = this.pixelList[i].state;
                    int x;
                    int y = Math.DivRem(i, this.buffer.width, out x);
                    // The state is advanced before the branches below, which may overwrite it when
                    // the pixel finishes.
                    this.pixelList[i].state += 1;
                    if (state >= 1)
                    {
                        var hsv = this.buffer.GetHSV(this.pixelList[i].colorIndex);
                        if (state <= presence)
                        {
                            // wake up pixel
                            hsv.value = ((double)state / presence);
                            this.buffer.SetHSV(x, y, hsv);
                        }
                        else if (state <= fade)
                        {
                            // pixel needs to fade out and turn off
                            hsv.value = Math.Max(0.0, ((double)(fade - state) / presence));
                            this.buffer.SetHSV(x, y, hsv);
                        }
                        else if(this.e_Layout == TwinkleLayout.interval)
                        {
                            // pixel is done.  Set back to inital state.  this will be off for awhile, dependent on rate                            
                            this.pixelList[i].state = -(random.Next(this.IntervalLayoutOffTicks));
                        }
                        else
                        {
                            // pixel is done.  Set back to inital state.  this will be off for awhile, dependent on rate
                            this.pixelList[i].state = -((random.Next(timingInterval) + 100) * 100 / curve);

                        }
                    }

                }
            }
        }

        private void RenderFlash(int timingInterval, int density)
        {
            var numPixels = this.buffer.NumPixels;
            // presence is half the timing interval in ticks and is how long a flash stays lit.
            int presence = timingInterval / (int)EffectBaseClass.TimerMilliseconds / 2;  // number of ticks for an on or off state
            // In random layout higher density gives shorter dark periods; 101 rather than 100
            // keeps the upper bound above zero at density 100.
            var offTicks = this.e_Layout == TwinkleLayout.interval ? this.IntervalLayoutOffTicks : 101 - density;
            var offMax = this.e_Layout == TwinkleLayout.interval ? Math.Max(this.IntervalLayoutOffTicks, presence) : 101 - density;

            // Size the pixel list
            while (this.pixelList.Count < numPixels)
            {
                this.pixelList.Add(new TwinklePixel(-random.Next(offMax), random.Next(this.buffer.ColorCount)));
            }
            var layoutAscending = 0; // Will cause frequent state transitions for ascending layout

            // calculate x/y
            for (int i = 0; i < numPixels; i++)
            {
                layoutAscending += density;
                if (this.e_Layout != TwinkleLayout.interval || layoutAscending >= 100)
                {
                    layoutAscending -= 100;
                    int state = this.pixelList[i].state;
                    int x;
                    int y = Math.DivRem(i, this.buffer.width, out x);
                    this.pixelList[i].state += 1;
                    if (state >= 1)
                    {
                        // show color up to chance threshold
                        this.buffer.SetColor(x, y, this.buffer.GetColor(this.pixelList[i].colorIndex));
                        if (state >= presence)
                        {
                            // pixel done. Set back to inital state.  this will be off for awhile, dependent on rate
                            this.pixelList[i].state = -random.Next(offTicks);
                        }
                    }
                }
            }
        }

        private void RenderPulse(int timingInterval, int density)
        {
            var numPixels = this.buffer.NumPixels;
            int curve = (((int)EffectBaseClass.TimerMilliseconds * density) + 1);
            int fade = timingInterval / (int)EffectBaseClass.TimerMilliseconds;

            // Size the pixel list
            if (this.e_Layout == TwinkleLayout.interval)
            {
                var pixelStateMax = Math.Max(this.IntervalLayoutOffTicks, fade);
                while (this.pixelList.Count < numPixels)
                {
                    this.pixelList.Add(new TwinklePixel(-random.Next(pixelStateMax), random.Next(this.buffer.ColorCount)));
                }
            }
            else
            {
                while (this.pixelList.Count < numPixels)
                {
                    this.pixelList.Add(new TwinklePixel(-random.Next(timingInterval) * 100 / curve, random.Next(this.buffer.ColorCount)));
                }
            }
            var layoutAscending = 0; // Will cause frequent state transitions for ascending layout

            // calculate x/y
            for (int i = 0; i < numPixels; i++)
            {
                layoutAscending += density;
                if (this.e_Layout != TwinkleLayout.interval || layoutAscending >= 100)
                {
                    layoutAscending -= 100;
                    int state = this.pixelList[i].state;
                    int x;
                    int y = Math.DivRem(i, this.buffer.width, out x);
                    this.pixelList[i].state += 1;
                    if (state >= 1)
                    {
                        var hsv = this.buffer.GetHSV(this.pixelList[i].colorIndex);
                        // For Pulse, only change the Value
                        if (state <= fade)
                        {
                            // pixel needs to fade out and turn off
                            hsv.value = Math.Max(0.0, ((double)(fade - state) / fade));
                            this.buffer.SetHSV(x, y, hsv);
                        }
                        else if (this.e_Layout == TwinkleLayout.interval)
                        {
                            // pixel is done.  Set back to inital state.  this will be off for awhile, dependent on rate                            
                            this.pixelList[i].state = -(random.Next(this.IntervalLayoutOffTicks));
                        }
                        else
                        {
                            // pixel is done.  Set back to inital state.  this will be off for awhile, dependent on rate
                            this.pixelList[i].state = -((random.Next(timingInterval) + 100) * 100 / curve);

                        }
                    }

                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.pixelList.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
