/*
 * Lists events, turns a user's event subscription on or off, and raises EventCallBackEvent.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIEventAssist
    {
        System.Collections.Generic.List<MEvent> GetEventList();
        bool SubscribeControl(int userId, bool isOpen);
        event EventSubHandler EventCallBackEvent;
        void GetEventFilterConditionXML(string strPath);
    }
}
