/*
 * One settable double stream value, exposed by both the download controls and the real-time
 * controls.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIStreamInfoControl
    {
        double StreamValue { get; set; }
    }
}
