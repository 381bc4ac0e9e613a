/*
 * Exposes a read-only play handle and sets a server overlay by id with a bool.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIServerOSDControl
    {
        int PlayHandle { get; }
        bool SetServerOSD(int id, bool oper);
    }
}
