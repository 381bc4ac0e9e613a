/*
 * Exposes the event name and detail text of one EAWinMsgData message, passed at construction, as
 * read-only properties.
 */
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class EventMsg : ViewModelBase
    {
        private readonly EAWinMsgData _winMsgData;

        public EventMsg(EAWinMsgData winMsgData)
        {
            _winMsgData = winMsgData;
        }
        /// <summary>
        /// 事件名称
        /// </summary>
        public string EventName
        {
            get { return _winMsgData.EventName; }
        }

        /// <summary>
        /// 事件说明
        /// </summary>
        public string EventDetail
        {
            get { return _winMsgData.EventDetail; }
        }
    }
}
