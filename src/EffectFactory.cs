/*
 * Builds parameter strings for effects. The movie case fills a freshly reset EffectMovie and
 * serializes it, while the none case returns an empty string.
 */
using System;

namespace ZenriVel.PixelEditor.Effects
{
    public static class EffectFactory
    {
        public static string MovieParms(string movieFile, bool scale, bool fullLength)
        {
            EffectMovie effect = new EffectMovie();
            effect.ResetParms();
            effect.e_Movie_File = movieFile;
            effect.e_Scale_Image = scale;
            effect.e_Full_Length = fullLength;
            return effect.Parms2String();
        }

        public static string NoneParms()
        {
            return String.Empty;
        }
    }
}
