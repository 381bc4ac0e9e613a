/*
 * Describes one command aimed at a decoder cell: the target decoder and cell index, the channel
 * list, the operation chosen from VideoOperType, a loop count, a start and end time kept as
 * strings, four color values and two playback time values. The class is serializable and holds no
 * behaviour beyond its accessors. TvWallControlEx.ExecuteVideoCellCmd places the object into
 * TvManager's queue unchanged, so it is read there by whatever drains that queue. Which fields
 * matter depends on OperType; for example, the color values go with SetClientColor.
 */
using System;
using System.Collections.Generic;

namespace Calrolia.DecoderService.Commands
{
    /// <summary>
    /// 窗格播放对象所包含的动作
    /// </summary>
    [Serializable]
    public class VideoCell
    {
        #region 实现类属性

        /// <summary>
        /// 解码器索引
        /// </summary>
        public int _decodreIndex;
        /// <summary>
        /// 窗口索引
        /// </summary>
        private int _cellIndex;
        /// <summary>
        /// 通道数据列表
        /// </summary>
        private List<AvObject> _avObjectList;        
        /// <summary>
        /// 窗格操作命令类型
        /// </summary>
        private VideoOperType _operType;
        /// <summary>
        /// 轮循循环次数
        /// </summary>
        private int _loopTime;
        /// <summary>
        /// 飞行轮循起始时间
        /// </summary>
        private string _startTime;
        /// <summary>
        /// 飞行轮循结束时间
        /// </summary>
        private string _endTime;
        //设置亮度/对比度/饱和度/色调值，范围为0-255；
        private int _brightness = 127;
        /// <summary>
        /// Contrast, saturation and hue, like brightness, start at 127, the middle of the 0-255
        /// range. None of the setters below clamps them, so out-of-range values pass through
        /// unchanged.
        /// </summary>
        private int _contrast = 127;
        private int _saturation = 127;
        private int _hue = 127;
        //回放用
        private int _Play_SetTime;
        /// <summary>
        /// 回放时间(控制播放时间)
        /// </summary>
        private int _Play_SetTime1;

        #endregion 实现类属性

        /// <summary>
        /// 窗格操作命令类型
        /// </summary>
        public enum VideoOperType
        {
            /// <summary>
            /// 窗格播放
            /// </summary>
            Play = 0 ,
            /// <summary>
            /// 窗格关闭
            /// </summary>
            Stop = 1,
            /// <summary>
            /// 窗格回放
            /// </summary>
            Playback = 2,
            /// <summary>
            /// 窗格关闭回放
            /// </summary>
            StopPlayback = 3,
            /// <summary>
            /// 窗格暂停
            /// </summary>
            PLAY_Pause = 4,
            /// <summary>
            /// 窗格帧进
            /// </summary>
            PLAY_Step = 5,
            /// <summary>
            /// 窗格慢速
            /// </summary>
            PLAY_Slow = 6,
            /// <summary>
            /// 窗格正常速度
            /// </summary>
            PLAY_Normal = 7,
            /// <summary>
            /// 窗格快速
            /// </summary>
            PLAY_Fast = 8,
            /// <summary>
            /// 回放播放
            /// </summary>
            PLAY_Play = 9,
            /// <summary>
            /// 回放设置时间
            /// </summary>
            PLAY_SetTime = 10,
            /// <summary>
            /// 回放获取时间
            /// </summary>
            PLAY_GetTime = 11,
            /// <summary>
            /// 设置亮度/对比度/饱和度/色调值，范围为0-255；
            /// </summary>
            SetClientColor = 12,
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public VideoCell()
        {             
            // The constructor goes through the properties. LoopTime and both Play_SetTime fields
            // stay 0, and StartTime and EndTime stay null.
            DecodreIndex=0;
            CellIndex=0;
            // The list is created here, so callers can add channels without a null check. The
            // AvObjectList setter can still replace it with null.
            AvObjectList=new List<AvObject>();
            OperType= VideoOperType.Play; 
        }

        /// <summary>
        /// The backing field _decodreIndex is public, so the decoder index can be written either
        /// through this property or directly on the field.
        /// </summary>
        public int DecodreIndex
        {
            get { return _decodreIndex; }
            set { _decodreIndex = value; }
        }

        /// <summary>
        /// 窗口索引
        /// </summary>
        public int CellIndex
        {
            get { return _cellIndex; }
            set { _cellIndex = value; }
        }

        /// <summary>
        /// 通道数据列表
        /// </summary>
        public List<AvObject> AvObjectList
        {
            get { return _avObjectList; }
            set { _avObjectList = value; }
        }
            
        /// <summary>
        /// 窗格操作命令类型
        /// </summary>
        public VideoOperType OperType
        {
            get { return _operType; }
            set { _operType = value; }
        }

        /// <summary>
        /// 轮循循环次数
        /// </summary>
        public int LoopTime
        {
            get { return _loopTime; }
            set { _loopTime = value; }
        }

        /// <summary>
        /// 飞行轮循起始时间
        /// </summary>
        public string StartTime
        {
            // The start and end times are kept as raw strings, and nothing here parses or checks
            // their format. Both are null until they are set.
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// 飞行轮循结束时间
        /// </summary>
        public string EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        /// <summary>
        /// These lowercase properties carry the color values that go with the SetClientColor
        /// operation. Each one returns 127 until it is set.
        /// </summary>
        public int brightness
        {
            get { return _brightness; }
            set { _brightness = value; }
        }

        public int contrast
        {
            get { return _contrast; }
            set { _contrast = value; }
        }

        public int saturation
        {
            get { return _saturation; }
            set { _saturation = value; }
        }

        public int hue
        {
            get { return _hue; }
            set { _hue = value; }
        }

        /// <summary>
        /// Both Play_SetTime values are plain integers, stored without any unit conversion or range
        /// check.
        /// </summary>
        public int Play_SetTime
        {
            get { return _Play_SetTime; }
            set {
                _Play_SetTime = value; 
            }
        }

        public int Play_SetTime1
        {
            get { return _Play_SetTime1; }
            set { _Play_SetTime1 = value; }
        }
    }
}
