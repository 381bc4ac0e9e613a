/*
 * Holds a read-only record and a call that takes a record and reports success.
 */
namespace BELLETO.Model.ISDK
{
    public interface MILocalRecordControl
    {
        MRecord Record { get; }
        bool GetSetRecordInfo(MRecord record);
    }
}
