using ValroRio.Event;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 通知分组循环监控任务
    /// </summary>
    public class GroupLoopTestEvent : CompositePresentationEvent<ObjectControl>
    {
    }
}
