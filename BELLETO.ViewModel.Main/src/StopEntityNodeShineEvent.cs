using ValroRio.Event;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 停止节点闪烁事件
    /// </summary>
    public class StopEntityNodeShineEvent : CompositePresentationEvent<object>
    {
    }
}
