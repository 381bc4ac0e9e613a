/*
 * Encoder operations bound to one related entity: PTZ access with exclusive and lock settings,
 * image masking, capture to a file name and a real-time play test, each reporting success.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIEncoderControl
    {
        MIEntity RelationEncoder { get; set; }
        MIPTZControl PTZCtrl { get; set; }
        bool SetPTZExclusive(bool isExclusive);
        bool SetPTZLock(bool isLock);
        bool SetImageMask(bool isMask);
        bool Capture(string filename);
        bool TestPlayRealTime();

    }
}
