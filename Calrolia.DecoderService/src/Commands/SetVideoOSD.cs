/*
 * Command to add, update or remove on-screen text on one cell of one decoder, or to add the system
 * time. It carries the decoder and cell indices, the text, its left, middle or right position, a
 * row, an OSD identifier and the operation. TvWallControl.ExecuteVideoOsdCmd queues it for the
 * decoder.
 */
using System;
using System.ComponentModel;
namespace Calrolia.DecoderService.Commands
{
	[Serializable]
	public class SetVideoOSD
	{
		private int _decodreIndex;
		private int _cellIndex;
		private bool _isAddOsd = false;
		private string _osdText = string.Empty;
		private LocationType _osdLocationType = LocationType.Left;
        private int _rowIndex = 1;
        /// <summary>
        /// Has no initializer, so OsdIndex is 0 unless the setter assigns it.
        /// </summary>
        private int _osdIndex;
        private OperationType _osdOperationType = OperationType.AddOsd;//扩展节点，标记当前OSD操作

        /// <summary>
        /// 字符在屏幕的显示位置
        /// </summary>
		public enum LocationType
		{
			[Description("左")]
			Left,
			[Description("中")]
			Middle,
			[Description("右")]
			Right
		}

		/// <summary>
		/// Sets the decoder and cell to -1 and the row to 1 through the RowIndex property;
		/// IsAddOsd, OsdIndex and OsdOperationType keep their initializer values of false, 0 and
		/// AddOsd.
		/// </summary>
		public SetVideoOSD()
		{
			_decodreIndex = -1;
			_cellIndex = -1;
			_osdText = string.Empty;
			_osdLocationType = LocationType.Left;
            this.RowIndex = 1;
		}

		/// <summary>
		/// Only the five arguments are stored, and row 1, OSD index 0 and the AddOsd operation come
		/// from the initializers, so an update or delete needs OsdOperationType set after
		/// construction.
		/// </summary>
		public SetVideoOSD(int decoderIndex, int cellIndex, bool isAddOsd, string osdText, LocationType osdLocationType)
		{
			_decodreIndex = decoderIndex;
			_cellIndex = cellIndex;
			_isAddOsd = isAddOsd;
			_osdText = osdText;
			_osdLocationType = osdLocationType;
		}

		/// <summary>
		/// 当前OSD所属的解码器
		/// </summary>
		public int DecodreIndex
		{
			get { return _decodreIndex; }
			set { _decodreIndex = value; }
		}

		/// <summary>
		/// 当前OSD所属的通道索引
		/// </summary>
		public int CellIndex
		{
			get { return _cellIndex; }
			set { _cellIndex = value; }
		}

		/// <summary>
		/// 是否叠加字符
		/// </summary>
		public bool IsAddOsd
		{
			get { return _isAddOsd; }
			set { _isAddOsd = value; }
		}

		/// <summary>
		/// 待叠加的字符
		/// </summary>
		public string OsdText
		{
			get { return _osdText; }
			set { _osdText = value; }
		}

		/// <summary>
		/// 设置当前OSD显示在视频中的位置
		/// </summary>
		public LocationType OsdLocationType
		{
			get { return _osdLocationType; }
			set { _osdLocationType = value; }
		}

        public int RowIndex
        {
            get { return _rowIndex; }
            set { _rowIndex = value; }
        }

        /// <summary>
        /// 叠加字符的标识
        /// </summary>
        public int OsdIndex
        {
            get { return _osdIndex; }
            set { _osdIndex = value;  }
        }

        /// <summary>
        /// 扩展节点，增加屏上标志，一个位置支持多个标志。
        /// </summary>
        public OperationType OsdOperationType
        {
            get { return _osdOperationType; }
            set { _osdOperationType = value; }
        }

        public enum OperationType
        {
            /// <summary>
            /// 新增屏上标志，精确到一个通道（默认）
            /// </summary>
            AddOsd,
            /// <summary>
            /// 修改屏上标志，精确到一个通道
            /// </summary>
            UpdateOsd,
            /// <summary>
            /// 去掉屏上标志，精确到一个通道
            /// </summary>
            DeleteOsd,
            /// <summary>
            /// 去掉当前屏上的所有标志
            /// </summary>
            DeleteAllOsd,
            /// <summary>
            /// 设置当前系统时间到OSD
            /// </summary>
            AddTimeOsd
        }
    
    }
}
