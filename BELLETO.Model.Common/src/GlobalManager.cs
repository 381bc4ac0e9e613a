/*
 * Gives the whole application one shared event aggregator, four XML log stores and four
 * configuration stores. Each is created on the first read of its property and then kept in a
 * private static field. File paths start from the application domain's base directory, so they
 * follow the executable's folder rather than the working directory. The video-play settings read
 * through ParamM until assigned, and the default password on every access. CleanData drops some cached instances so
 * that their next read builds fresh ones.
 */
using System;
using ValroRio.Event;
using ValroRio.Log;
using System.Windows;

namespace BELLETO.Model.Common
{
    public static class GlobalManager
    {

        private static IEventAggregator _eventAggreator;
        /// <summary>
        /// 事件聚合器
        /// </summary>
        public static IEventAggregator EventAggreator
        {
            get
            {
                // The first read creates the instance, and later reads return that same one until
                // CleanData clears the field.
                if (_eventAggreator == null)
                    _eventAggreator = new EventAggregator();
                return _eventAggreator;
            }
        }

        private static LogManager _debugLogM;

        /// <summary>
        /// 软件调试日志管理器
        /// </summary>
        public static LogManager DebugLogM
        {
            get
            {
                if (_debugLogM == null)
                    _debugLogM = new LogManager(AppDomain.CurrentDomain.BaseDirectory + "DebugLog.xml");
                return _debugLogM;
            }
        }

        private static LogManager _pe3RuntimeLogM;
        /// <summary>
        /// 软件运行时日志管理器
        /// </summary>
        public static LogManager Pe3RuntimeLogM
        {
            get
            {
                if (_pe3RuntimeLogM == null)
                    _pe3RuntimeLogM = new LogManager(AppDomain.CurrentDomain.BaseDirectory + "Pe3RunTimeLog.xml");
                return _pe3RuntimeLogM;
            }
        }
        private static LogManager _eventLocalLogM;

        /// <summary>
        /// 软件事件数据本地存储管理器
        /// </summary>
        public static LogManager EventLocalLogM
        {
            get
            {
                if (_eventLocalLogM == null)
                    _eventLocalLogM = new LogManager(AppDomain.CurrentDomain.BaseDirectory + "EventLocalLog.xml");
                return GlobalManager._eventLocalLogM;
            }
        }

        private static LogManager _downloadLogM;

        public static LogManager DownloadLogM
        {
            get
            {
                if (_downloadLogM == null)
                    _downloadLogM = new LogManager(AppDomain.CurrentDomain.BaseDirectory + "DownloadLog.xml");
                return GlobalManager._downloadLogM;
            }
        }

        /// <summary>
        /// Public mutable static flag shared by all callers; nothing here reads it, and CleanData
        /// leaves it unchanged.
        /// </summary>
        public static bool bDDFlag = false;

        private static ConfigManager _configM;
        /// <summary>
        /// 配置数据管理器
        /// </summary>
        public static ConfigManager ConfigM
        {
            get
            {
                if (_configM == null)
                    _configM = new ConfigManager(AppDomain.CurrentDomain.BaseDirectory + "Configure\\ConfigData.ini");
                return _configM;
            }
        }

        private static ConfigManager _defaultM;
        /// <summary>
        /// 默认数据管理器
        /// </summary>
        public static ConfigManager DefaultM
        {
            get
            {
                if (_defaultM == null)
                    _defaultM = new ConfigManager(AppDomain.CurrentDomain.BaseDirectory + "Configure\\DefaultData.ini");
                return _defaultM;
            }
        }

        /// <summary>
        /// 系统参数管理器
        /// </summary>
        private static ConfigManager _paramM;

        public static ConfigManager ParamM
        {
            get
            {
                if (_paramM == null)
                    _paramM = new ConfigManager(AppDomain.CurrentDomain.BaseDirectory + "ConfigSave\\ParamData.ini");
                return _paramM;
            }
        }

        /// <summary>
        /// 保存参数管理器
        /// </summary>
        private static ConfigManager _nodeInfoM;
        /// <summary>
        /// 保存参数管理器
        /// </summary>
        public static ConfigManager NodeInfoM
        {
            get
            {
                if (_nodeInfoM == null)
                    _nodeInfoM = new ConfigManager(AppDomain.CurrentDomain.BaseDirectory + "ConfigSave\\NodeInfo.xml");
                return _nodeInfoM;
            }

        }
        /// <summary>
        /// Constants are copied into calling assemblies at compile time, so changing a value
        /// requires rebuilding those callers too.
        /// </summary>
        public const string KEYBOARD_COM = "Keyboard_com";
        public const string KEYBOARD_RATE = "Keyboard_rate";
        public const string KEYBOARD_PARITY = "Keyboard_parity";
        public const string KEYBOARD_DATABIT = "Keyboard_databit";
        public const string KEYBOARD_STOPBIT = "Keyboard_stopbit";

        /// <summary>
        /// 清除全局管理器的数据
        /// </summary>
        public static void CleanData()
        {
            // Only these four fields are cleared. The debug, runtime and download logs, DefaultM
            // and NodeInfoM keep their instances, and any caller still holding an old reference
            // keeps using the old object.
            _eventAggreator = null;
            _eventLocalLogM = null;
            _configM = null;
            _paramM = null;
        }
        public static void ThrowException(Exception ex)
        {
            // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so ex is thrown
            // there rather than on the calling thread; a null Application.Current makes this line
            // throw NullReferenceException instead.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                throw ex;
            }), new object[0]);
        }

        /// <summary>
        /// 是否使用自定义视频播放次数
        /// </summary>
        private static bool? _isCustVideoPlayCount;
        /// <summary>
        /// 是否使用自定义视频播放次数
        /// </summary>
        public static bool IsCustVideoPlayCount
        {
            // Until assigned, each read parses ParamM's stored string, so "true" or " False " parse, while "1" or
            // an empty value throw FormatException.
            get { return _isCustVideoPlayCount ?? System.Boolean.Parse(ParamM["IsCustVideoPlayCount"]); }
            set { _isCustVideoPlayCount = value; }
        }

        /// <summary>
        /// 自定义视频播放次数
        /// </summary>
        private static int? _CustVideoPlayCount;
        /// <summary>
        /// 自定义视频播放次数
        /// </summary>
        public static int CustVideoPlayCount
        {
            // Until assigned, each read parses key VedioCountSelectedItem: "3" gives 3, while "3x" or a value
            // beyond Int32 range throws.
            get { return _CustVideoPlayCount ?? System.Int32.Parse(ParamM["VedioCountSelectedItem"]); }
            set { _CustVideoPlayCount = value; }
        }

        private static string _GetDefaultPassWord;

        /// <summary>
        /// 获取默认管理员密码
        /// </summary>
        public static string GetDefaultPassWord
        {
            get { return ParamM["GetDefaultPassWord", "admin"]; }
        }

        /// <summary>
        /// 当前视频播放次数
        /// </summary>
        private static int _currentVideoPlayCount;
        /// <summary>
        /// 当前视频播放次数
        /// </summary>
        public static int CurrentVideoPlayCount
        {
            // Held only in memory: it isn't stored through ParamM and CleanData doesn't reset it.
            get { return _currentVideoPlayCount; }
            set { _currentVideoPlayCount = value; }
        }
    }
}
