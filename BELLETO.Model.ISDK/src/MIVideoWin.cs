/*
 * A window with an int handle that opens a live encoder stream, a server record or a local record,
 * and returns the matching control.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIVideoWin
    {
        int Hwnd { get; set; }
        MIRealTimeControl OpenEncoder(MIEntity encoder);

        MIPlaybackControl OpenServerRecord(MManageServerRecordInfo serverRecordInfo);
        MIPlaybackControl OpenLocalRecord(MRecord localRecord);
    }
}
