/*
 * A volume level with its maximum, and calls that open or close sound.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIVideoVolumeControl
    {
        int Volume { get; set; }
        int MaxVolume { get; set; }

        bool OpenSound();
        bool CloseSound();
    }
}
