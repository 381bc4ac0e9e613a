/*
 * Payload and event types that carry pop-up requests and state changes between view models.
 * MsgPopData holds a reference string, constructor arguments, a title, a data context, an
 * auto-hide flag and a show time. The event classes add no members; each only binds a payload type
 * (MsgPopData, bool, CameraStatusData or MultiDecoder), so subscribers tell the events apart by
 * class alone.
 */
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 消息框数据
    /// </summary>
    public class MsgPopData
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public MsgPopData()
        {
            // Defaults: no auto-hide, a system-prompt title and a ShowTime of 5.
            IsAuto = false;
            WinName = "系统提示";
            ShowTime = 5;
        }

        /// <summary>
        /// 引用标志
        /// </summary>
        public string RefStr { get; set; }

        /// <summary>
        /// 窗口名称
        /// </summary>
        public string WinName { get; set; }

        /// <summary>
        /// 数据上下文
        /// </summary>
        public object DataContext { get; set; }

        /// <summary>
        /// 构造方法的参数
        /// </summary>
        public object[] ConstructorParam { get; set; }

        /// <summary>
        /// 是否自动隐藏
        /// </summary>
        public bool IsAuto { get; set; }

        /// <summary>
        /// 显示时间
        /// </summary>
        public int ShowTime { get; set; }
    }

    /// <summary>
    /// Both pop-up events carry MsgPopData, so subscribers choose between them only by event class.
    /// </summary>
    public class ShowMsgPopWithCtlEvent : ValroRio.Event.CompositePresentationEvent<MsgPopData>
    {
    }

    public class ShowMsgPopWithTextEvent : ValroRio.Event.CompositePresentationEvent<MsgPopData>
    {
    }
    public class DecoderStatusChangedEvent : ValroRio.Event.CompositePresentationEvent<bool>
    {
        
    }
    public class UIDecoderStatusChangedEvent : ValroRio.Event.CompositePresentationEvent<bool>
    {
    }
    /// <summary>
    /// 相机状态对象
    /// </summary>
    public class CameraStatusData
    {
        /// <summary>
        /// 相机名称
        /// </summary>
        public string CameraObjName;
        /// <summary>
        /// 相机是否在线
        /// </summary>
        public bool IsOnLine { get; set; }
    }
    /// <summary>
    /// 相机云状态改变事件
    /// </summary>
    public class CameraStatusChangeEvent : ValroRio.Event.CompositePresentationEvent<CameraStatusData>
    {
    }

    public class GetEntityEvent : ValroRio.Event.CompositePresentationEvent<bool>
    {
       
    }

    /// <summary>
    /// 控制音频的事件
    /// </summary>
    public class AudioOpenEvent : ValroRio.Event.CompositePresentationEvent<bool>
    {
        
    }

    /// <summary>
    /// 多个解码器状态发生了变化
    /// </summary>
    public class MultiDecoderStateChangedEvent : ValroRio.Event.CompositePresentationEvent<MultiDecoder>
    {
       
    }
}
