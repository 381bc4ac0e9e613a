/*
 * A video window that also carries a settable decoder entity.
 */
namespace BELLETO.Model.ISDK
{

    public interface MIDecoderScreen : MIVideoWin
    {
        MIEntity Decoder { get; set; }
    }
}
