/*
 * Extends real-time control for playback, adding the playback source, server record info and
 * time-based play control.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIPlaybackControl : MIRealTimeControl
    {
        PlaybackTypes PlaybackType { get; set; }
        MManageServerRecordInfo ServerRecordInfo { get; set; }
        MITimePlayControl TimePlayCtrl { get; set; }
    }
}
