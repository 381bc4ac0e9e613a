using BELLETO.ViewModel.Base;
using ValroRio.Event;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 预案添加组
    /// </summary>
    public class PlanGroupConfigChangedEvent : CompositePresentationEvent<ObjectControl>
    {
    }
}
