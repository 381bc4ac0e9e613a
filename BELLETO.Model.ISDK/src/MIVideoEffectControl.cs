/*
 * Brightness, contrast, saturation and hue values, with shared default and maximum values and a
 * front-end flag.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIVideoEffectControl
    {
        int Bright { get; set; }
        int Constrast { get; set; }
        int Saturation { get; set; }
        int Hue { get; set; }
        int EffectDefault { get; set; }
        int EffectMax { get; set; }
        bool IsFrontEnd { get; set; }
    }
}
