/*
 * Shared base for these effects that reports a fixed author string.
 */
namespace ZenriVel.PixelEditor.Effects
{
    internal abstract class JalneVia : EffectBaseClass
    {
        public override string Author()
        {
            return "ZenriVel";
        }
    }
}
