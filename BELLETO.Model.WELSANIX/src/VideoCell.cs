namespace BELLETO.Model.WELSANIX
{
    using BELLETO.Model.ISDK;
    using System.Collections.Generic;

    /// <summary>
    /// 视频单元
    /// </summary>
    public class VideoCell
    {
        public int _decodreIndex;
        private List<AvObject> _avObjectList;
        private int _brightness;
        private int _cellIndex;
        private int _contrast;
        private string _endTime;
        private int _hue;
        private int _loopTime;
        private VideoOperType _operType;
        private int _play_SetTime;
        private int _play_SetTime1;
        private int _saturation;
        private string _startTime;

        /// <summary>
        /// 初始化<see cref="VideoCell"/>类的新实例。
        /// </summary>
        public VideoCell()
        {
            this._brightness = 127;
            this._contrast = 127;
            this._hue = 127;
            this._operType = VideoOperType.Play;
            this._saturation = 127;
        }

        /// <summary>
        /// Gets or sets 语音对象列表
        /// </summary>
        public List<AvObject> AvObjectList
        {
            get
            {
                return this._avObjectList;
            }
            set
            {
                this._avObjectList = value;
            }
        }

        /// <summary>
        /// Gets or sets 亮度
        /// </summary>
        public int brightness
        {
            get
            {
                return this._brightness;
            }
            set
            {
                this._brightness = value;
            }
        }

        /// <summary>
        /// Gets or sets _cellIndex
        /// </summary>
        public int CellIndex
        {
            get
            {
                return this._cellIndex;
            }
            set
            {
                this._cellIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets 对比度
        /// </summary>
        public int contrast
        {
            get
            {
                return this._contrast;
            }
            set
            {
                this._contrast = value;
            }
        }

        /// <summary>
        /// Gets or sets _decodreIndex
        /// </summary>
        public int DecodreIndex
        {
            get
            {
                return this._decodreIndex;
            }
            set
            {
                this._decodreIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets 录像回放时的结束时间
        /// </summary>
        public string EndTime
        {
            get
            {
                return this._endTime;
            }
            set
            {
                this._endTime = value;
            }
        }

        /// <summary>
        /// Gets or sets 色度
        /// </summary>
        public int hue
        {
            get
            {
                return this._hue;
            }
            set
            {
                this._hue = value;
            }
        }

        /// <summary>
        /// Gets or sets 循环次数
        /// </summary>
        public int LoopTime
        {
            get
            {
                return this._loopTime;
            }
            set
            {
                this._loopTime = value;
            }
        }

        /// <summary>
        /// Gets or sets 操作方式
        /// </summary>
        public VideoOperType OperType
        {
            get
            {
                return this._operType;
            }
            set
            {
                this._operType = value;
            }
        }

        /// <summary>
        /// Gets or sets _play_SetTime
        /// </summary>
        public int Play_SetTime
        {
            get
            {
                return this._play_SetTime;
            }
            set
            {
                this._play_SetTime = value;
            }
        }

        /// <summary>
        /// Gets or sets _play_SetTime1
        /// </summary>
        public int Play_SetTime1
        {
            get
            {
                return this._play_SetTime1;
            }
            set
            {
                this._play_SetTime1 = value;
            }
        }

        /// <summary>
        /// Gets or sets 饱和度
        /// </summary>
        public int saturation
        {
            get
            {
                return this._saturation;
            }
            set
            {
                this._saturation = value;
            }
        }

        /// <summary>
        /// Gets or sets 录像回放时的开始时间
        /// </summary>
        public string StartTime
        {
            get
            {
                return this._startTime;
            }
            set
            {
                this._startTime = value;
            }
        }

        /// <summary>
        /// 视频操作类型枚举
        /// </summary>
        public enum VideoOperType
        {
            Play = 0, // 开始
            Stop = 1, // 停止
            Playback = 2, // 录像回放
            StopPlayback = 3, // 停止回放
            PLAY_Pause = 4, // 暂停播放
            PLAY_Step = 5, // 单帧播放
            PLAY_Slow = 6, // 低速播放
            PLAY_Normal = 7, // 正常播放
            PLAY_Fast = 8,
            PLAY_Play = 9, // 正常速度
            PLAY_SetTime = 10, // 设置播放时间
            PLAY_GetTime = 11,
            SetClientColor = 12 // 设置屏幕色度
        }
    }
}
