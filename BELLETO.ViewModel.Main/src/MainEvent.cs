using BELLETO.ViewModel.Base;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using System;
using System.Windows;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 保存窗口布局事件
    /// </summary>
    public class SaveLayoutEvent : ValroRio.Event.CompositePresentationEvent<string> { }

    /// <summary>
    /// 恢复窗口布局事件
    /// </summary>
    public class ResotreLayoutEvent : ValroRio.Event.CompositePresentationEvent<string> { }

    /// <summary>
    /// 移除窗口布局事件
    /// </summary>
    public class RemoveLayoutEvent : ValroRio.Event.CompositePresentationEvent<string> { }

    /// <summary>
    /// 当前菜单按钮改变事件
    /// </summary>
    public class CurrentMenuItemChangedEvent : ValroRio.Event.CompositePresentationEvent<MainMenuButton> { }

    /// <summary>
    /// 当前DocumentContent改变事件
    /// </summary>
    public class CurrentContentChangedEvent : ValroRio.Event.CompositePresentationEvent<string> { }

    /// <summary>
    /// 当前菜单按钮扩展到窗口事件
    /// </summary>
    public class CurrentMenuItemExtendWinEvent : ValroRio.Event.CompositePresentationEvent<MainMenuButton> { }

    /// <summary>
    /// 当前菜单按钮扩展到屏幕事件
    /// </summary>
    public class CurrentMenuItemExtendScreenEvent : ValroRio.Event.CompositePresentationEvent<MainMenuButton> { }

    /// <summary>
    /// 显示选项改变事件
    /// </summary>
    public class DisplayOptionChangeEvent : ValroRio.Event.CompositePresentationEvent<object> { }

    /// <summary>
    /// 实时OSD文字改变事件
    /// </summary>
    public class OSDTextRealTimeChangeEvent : ValroRio.Event.CompositePresentationEvent<object> { }

    /// <summary>
    /// 录像查询配置改变事件
    /// </summary>
    public class RecordQueryLevelChangeEvent : ValroRio.Event.CompositePresentationEvent<object> { }

    /// <summary>
    /// 录像回放OSD配置改变事件
    /// </summary>
    public class OSDTextPlaybackChangeEvent : ValroRio.Event.CompositePresentationEvent<object> { }

    /// <summary>
    /// PTZ预置项改变事件
    /// </summary>
    public class PTZPresetChangeEvent : ValroRio.Event.CompositePresentationEvent<object> { }

    /// <summary>
    /// 轮询数据改变事件
    /// </summary>
    public class CuriseDataChangeEvent : ValroRio.Event.CompositePresentationEvent<object> { }

    /// <summary>
    /// 分组预案数据改变事件
    /// </summary>
    public class PlanGroupChangeEvent : ValroRio.Event.CompositePresentationEvent<object> { }

    /// <summary>
    /// 电视墙右键菜单发生变化的事件
    /// </summary>
    public class TVWallContextMenusChangeEvent : ValroRio.Event.CompositePresentationEvent<Boolean> { }
    /// <summary>
    /// 客户端视频弹出随客户端数量变化的事件
    /// </summary>
    public class CustVideoPlayCountChangeEvent : ValroRio.Event.CompositePresentationEvent<Boolean> { }
}
