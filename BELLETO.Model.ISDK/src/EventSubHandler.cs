namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 事件订阅处理委托
    /// </summary>
    public delegate void EventSubHandler(EventSubArgs args);
}
