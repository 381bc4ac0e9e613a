/*
 * Holds the serializable state of one display cell on a decoder screen: which cell it is, which
 * source server and channel feed it, its loop-play flag, four image adjustment values, a postime
 * string and two OSD arrays. Both constructors assign every field, so a new instance carries no
 * null strings or arrays until a setter stores one. The two constructors differ only in the cell
 * index, server type, address, port, channel name and description. The parameterless one sets
 * these to -1, Unknown, empty, 0 and empty, while the other takes them from the caller.
 * TvWallControl reads these objects when it builds ScreenInfo results.
 */
using System;
using System.ComponentModel;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// 解码屏当前显示单元参数类
    /// </summary>
    [Serializable]
    public class CellObjectData
    {
        /// <summary>
        /// 显示源的类型
        /// </summary>
        public enum SourceServerType
        {
            /// <summary>
            /// Unknown is the default for a new cell; TvWallControl.IsExistsByObjectChannel answers
            /// true for it without querying the decoder, and GetScreenInfoList skips cells whose
            /// type is RmpServer.
            /// </summary>
            [Description("未知")]
            Unknown,
            [Description("视频服务器")]
            PvgServer,
            [Description("卡口服务器")]
            RmpServer
        }

        //显示单元的索引
        private int _cellIndex = -1;

        /// <summary>
        /// 显示单元的索引
        /// </summary>
        public int CellIndex
        {
            get { return _cellIndex; }
            set { _cellIndex = value; }
        }

        //显示品种类型
        private SourceServerType _serverType = SourceServerType.Unknown;

        /// <summary>
        /// 显示品种类型
        /// </summary>
        public SourceServerType ServerType
        {
            get { return _serverType; }
            set { _serverType = value; }
        }

        //显示服务器的IP地址
        private string _serverAddress = string.Empty;

        /// <summary>
        /// 显示服务器的IP地址
        /// </summary>
        public string ServerAddress
        {
            get { return _serverAddress; }
            set { _serverAddress = value; }
        }

        //显示服务器的端口
        private int _serverPort = 0;

        /// <summary>
        /// 显示服务器的端口
        /// </summary>
        public int ServerPort
        {
            get { return _serverPort; }
            set { _serverPort = value; }
        }

        //要显示的视频源的名称
        private string _channelName = string.Empty;

        /// <summary>
        /// 要显示的视频源的名称
        /// </summary>
        public string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }

        //要显示的视频源的备注信息
        private string _description = string.Empty;

        /// <summary>
        /// 要显示的视频源的备注信息
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        //循环播放
        private bool _isLoopPlay = false;

        /// <summary>
        /// 循环播放
        /// </summary>
        public bool IsLoopPlay
        {
            get { return _isLoopPlay; }
            set { _isLoopPlay = value; }
        }

        //图像的亮度
        private int _brightness = 127;

        /// <summary>
        /// 图像的亮度
        /// </summary>
        public int brightness
        {
            // All four image values start at 127, from their initializers and again from each
            // constructor; the setters store any int with no range check.
            get { return _brightness; }
            set { _brightness = value; }
        }

        //图像的对比度
        private int _contrast = 127;

        /// <summary>
        /// 图像的对比度
        /// </summary>
        public int contrast
        {
            get { return _contrast; }
            set { _contrast = value; }
        }

        //图像的饱和度
        private int _saturation = 127;

        /// <summary>
        /// 图像的饱和度
        /// </summary>
        public int saturation
        {
            get { return _saturation; }
            set { _saturation = value; }
        }

        //图像的色度
        private int _hue = 127;

        /// <summary>
        /// 图像的色度
        /// </summary>
        public int hue
        {
            get { return _hue; }
            set { _hue = value; }
        }

        /// <summary>
        /// Has no field initializer, so its value comes only from the constructors, which both set
        /// the string "0"; the setter accepts null.
        /// </summary>
        private string _postime;

        public string postime
        {
            get { return _postime; }
            set { _postime = value; }
        }

        /// <summary>
        /// Both constructors start this as an empty array rather than null; the key and text arrays
        /// are assigned separately, so nothing here ties their lengths together.
        /// </summary>
        private int[] _osdInfo_key;

        public int[] osdInfo_key
        {
            get { return _osdInfo_key; }
            set { _osdInfo_key = value; }
        }


        private string[] _osdInfo_text;

        public string[] osdInfo_text
        {
            get { return _osdInfo_text; }
            set { _osdInfo_text = value; }
        }
        
        //置空保持数据正确
        /// <summary>
        /// 无参构造方法
        /// </summary>
        public CellObjectData()
        {
            // Repeats the field initializer values so both constructors give the same defaults,
            // and gives _postime and the two OSD arrays their only non-null starting values.
            _cellIndex = -1;
            _serverType = SourceServerType.Unknown;
            _serverAddress = string.Empty;
            _serverPort = 0;
            _channelName = string.Empty;
            _description = string.Empty;
            _isLoopPlay = false;
            _brightness = 127;
            _contrast = 127;
            _saturation = 127;
            _hue = 127;
            _postime = "0";
            _osdInfo_key = new int[0];
            _osdInfo_text = new string[0];
        }

        /// <summary>
        /// 带参构造方法
        /// </summary>
        /// <param name="cellIndex"></param>
        /// <param name="serverType"></param>
        /// <param name="serverIpAddress"></param>
        /// <param name="serverPort"></param>
        /// <param name="channelName"></param>
        /// <param name="description"></param>
        public CellObjectData(int cellIndex, SourceServerType serverType, string serverIpAddress, int serverPort, string channelName, string description)
        {
            // Stores the six identifying arguments as passed, null strings included, and resets
            // every other field to the parameterless defaults, so loop play is off and both OSD
            // arrays are empty.
            _cellIndex = cellIndex;
            _serverType = serverType;
            _serverAddress = serverIpAddress;
            _serverPort = serverPort;
            _channelName = channelName;
            _description = description;
            _isLoopPlay = false;
            _brightness = 127;
            _contrast = 127;
            _saturation = 127;
            _hue = 127;
            _postime = "0";
            _osdInfo_key = new int[0];
            _osdInfo_text = new string[0];
        }
    }
}
