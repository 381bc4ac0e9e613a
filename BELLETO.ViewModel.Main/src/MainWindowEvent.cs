using BELLETO.Model.Data;
using BELLETO.Model.Common;
using System.Windows;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 显示窗口事件
    /// </summary>
    public class ShowWindowEvent : ValroRio.Event.CompositePresentationEvent<WindowData> { }

    /// <summary>
    /// 显示窗口事件(带控件)
    /// </summary>
    public class ShowWindowWithCtlEvent : ValroRio.Event.CompositePresentationEvent<WindowData> { }

    /// <summary>
    /// 显示窗口事件(带控件)
    /// </summary>
    public class ShowVideoWinWithCtlEvent : ValroRio.Event.CompositePresentationEvent<WindowData> { }

    
}
