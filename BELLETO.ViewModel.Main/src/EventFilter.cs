/*
 * Presents one event filter entry as a checkable item with a localized name. It is built either
 * from an event definition, which creates a new MEventFilter from its name, type value and group
 * type, or from a stored MEventFilter whose IsSub sets the initial check state.
 */
using System.Text;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /*事件过滤*/
    public class EventFilter : ObjectControl
    {
        private readonly MEventFilter _eventFilterItem;
        public MEventFilter EventFilterItem
        {
            get { return _eventFilterItem; }
        }
        public EventFilter(MEvent eventItem)
        {
            // This constructor leaves IsChecked at its default, so callers set it.
            _eventFilterItem = new MEventFilter(eventItem.EventName, eventItem.TypeValue)
            { GroupType = eventItem.EventGroupType.ToString() };
            ControlName = ResourceCom.GetString(_eventFilterItem.Name);
        }
        public EventFilter(MEventFilter eventFilterItem)
        {
            _eventFilterItem = eventFilterItem;
            IsChecked = eventFilterItem.IsSub;
            ControlName = ResourceCom.GetString(_eventFilterItem.Name);
        }
        /// <summary>
        /// 组共用的，公用方法
        /// </summary>
        public string GroupDiscrible
        {
            get
            {
                // The group caption is the resource entry for "ET_" followed by the group type
                // string.
                return (ResourceCom.GetString("ET_" + _eventFilterItem.GroupType));
            }
        }
    }
}
