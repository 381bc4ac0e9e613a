/*
 * Declares the shared enumerations the main view-model layer uses for modules, updates, entity and
 * video-window state, OSD drawing, playback and save folders, plus one struct that holds the data
 * for one OSD drawing. Most enums are plain ordinals. Several give explicit integer values, and
 * two are [Flags] sets meant to be combined bitwise.
 */
using BELLETO.Model.ISDK;
using System;

namespace BELLETO.ViewModel.Main
{
    public enum StatusTypes
    {
        Msg,
        Error,
        Operate
    }
    /// <summary>
    /// Empty is 0, so a default or unset ModuleTypes value means no module.
    /// </summary>
    public enum ModuleTypes
    { 
        Empty,
        MonitorManage,
        TVWallManage,   
        EventManage,
        ServerLogManage,
        GISMapManage,
        PlanarMapManage,
        GroupPlanManage
    }
    public enum UpdateState
    {
        Local,
        Server,
        Non,
        Err
    }
    public enum UpdateMode
    {
        AutoSetup,
        OnlyRemind,
        DoNothing
    }
    public enum TVWallLTType
    {
        TVWall,
        PlanWall
    }
    public enum SearchOrderTypes
    {
        Empty,
        Filter,
        Location
    }
    public enum EntityStates
    {
        Normal,
        OffLine,
        RealTime,
        LoopTest,
        Playback,
        Error,
        Alarm,
        Added
    }

    public enum GBArea
    {
        AREA10004 = 10004,
        AREA10005 = 10005,
        AREA10006 = 10006,
        AREA10007 = 10007,
        AREA10008 = 10008,
        AREA10009 = 10009,
        AREA10010 = 10010,
        AREA10011 = 10011
    }

    public enum DGZoomTypes
    {
        Empty,
        Self,
        Other
    }
    /// <summary>
    /// The explicit values 0 to 4 fix the int cast of each member, whatever the declaration order.
    /// </summary>
    public enum COMParity : int
    {
        不校验 = 0,
        奇校验 = 1,
        偶校验 = 2,
        标示 = 3,
        空格 = 4
    }

    public enum ContentModels
    {
        Normal,
        Config,
        Explorer
    }

    /// <summary>
    /// Bit positions are not declared in order: DGZoom is 1 &lt;&lt; 4 (16), LocalRecord is 1
    /// &lt;&lt; 10 (1024), and the F variants take bits 5 to 7. Error is -1, which has every bit
    /// set in two's complement, so a mask test against Error matches any flag.
    /// </summary>
    [Flags]
    public enum VideoWinUseTypes
    {
        Empty = 0,
        RealTime = 1 << 0,
        SimpleRT = 1 << 1,
        LoopTest = 1 << 2,
        SimpleLP = 1 << 3,
        ServerRecord = 1 << 8,
        LocalRecord = 1 << 10,
        DGZoom = 1 << 4,
        ExtendUse = 1 << 12,
        Error = -1,
        /// <summary>
        /// The combined value is RealTime 1 + DGZoom 16 + ServerRecord 256 + ExtendUse 4096 = 4373,
        /// so HasFlag(ServerRecord) on it is true.
        /// </summary>
        GroupPlanLP = RealTime | DGZoom | ServerRecord | ExtendUse,
        RealTimeF = 1 << 5,
        LoopTestF = 1 << 6,
        ServerRecordF = 1 << 7,
        RealTimeSub = 1 << 16
    }


    /// <summary>
    /// These are single-bit flags. Value 8 (1 &lt;&lt; 3) is not assigned, so MarkLine starts at
    /// 16.
    /// </summary>
    [Flags]
    public enum OSDUseTypes
    {
        Empty = 0,
        DigitalRect = 1 << 0,
        PTZ3DRect = 1 << 1,
        InterestPoint = 1 << 2,
        MarkLine = 1 << 4,
        MarkRect = 1 << 5,
        MarkRound = 1 << 6,
        MarkText = 1 << 7
    }

    public enum OSDControlTypes
    {
        None,
        DGZoom,
        Mark
    }
    public enum DisplayTypes
    {
        StreamValue,
        OSDInfo
    }
    public enum SaveDirTypes : int
    {
        RealTimeCapture = 0,
        EventLinkCapture = 1,
        DownloadRecord = 2,
        ClientRecord = 3,
        EventLinkRecord = 4
    }
    public enum VideoPlayTypes
    {
        Empty,
        RealTime,
        Playback
    }

    public enum RecordPlayTypes : int
    {
        PVG = 0,
        DVR = 1,
        Local = 2
    }

    public enum VideoPlayErrorTypes
    {
        Empty,
        OpenError,
        EventError
    }

    public enum VideoEffectTypes : int
    {
        All = 0,
        Bright = 1,
        Contrast = 2,
        Saturation = 3,
        Hue = 4
    }

    /// <summary>
    /// Empty 0 is distinct from NoOrder 1, so a default value is not the same as an explicit
    /// no-order choice.
    /// </summary>
    public enum EntityOrderTypes : int
    {
        Empty = 0,
        NoOrder = 1,
        NameOrder = 2,
        TitleOrder = 3,
        IsOnlineOrder = 4
    }

    public enum GISMapNodeTypes
    {
        Layer,
        Group   // 分组
    }

    public enum PlanarMapNodeTypes
    {
        Root,
        Group   // 分组
    }

    /// <summary>
    /// This is a mutable value type: assigning or passing an OSDData copies all six fields, so
    /// changes to a copy do not reach the original.
    /// </summary>
    public struct OSDData
    {
        public DrawPoints Points;
        public System.Windows.Rect SourceRect;
        public System.Windows.Rect WinRect;
        public OSDTypes OSDType;
        public MIOSDControl OSDControl;
        public object OSDObj;
    }


}
