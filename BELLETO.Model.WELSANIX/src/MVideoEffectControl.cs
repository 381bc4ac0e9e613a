/*
 * Holds brightness, contrast, saturation and hue for one video-wall cell and writes them onto that
 * VideoCell whenever any of the four setters runs. Every channel starts at 127, with EffectDefault
 * 127 and EffectMax 255 kept as plain values that the setters never clamp against.
 */
using BELLETO.Model.ISDK;

namespace BELLETO.Model.WELSANIX
{
	/// <summary>
	/// 视频效果(亮度，对比度，饱和度，色调)控制
	/// </summary>
	public class MVideoEffectControl : MIVideoEffectControl
	{
		/// <summary>
		/// The one cell that every SetVideoEffect call writes into; it is fixed at construction.
		/// </summary>
		private readonly VideoCell _videoCell;
		private readonly MDClient _tvWallControl;
		protected int _bright;
		protected int _constrast;
		protected int _saturation;
		protected int _hue;
		protected int _effectDefault;
		protected int _effectMax;
		protected bool _isFrontEnd;

		public MVideoEffectControl(VideoCell videoCell, MDClient tvWallControl)
		{
			_videoCell = videoCell;
			_tvWallControl = tvWallControl;

			// 127 is both the default and the starting value of each channel, so a fresh control
			// reports the default on every channel before anything is written to the cell.
			_effectDefault = 127;
			_effectMax = 255;
			_bright = 127;
			_constrast = 127;
			_saturation = 127;
			_hue = 127;
			_effectMax = 255;
			_effectDefault = 127;
			_isFrontEnd = false;
		}
        /// <summary>
        /// 亮度
        /// </summary>
        public int Bright
		{
			get
			{
				return _bright;
			}
			set
			{
				_bright = value;
				SetVideoEffect();
			}
		}
        /// <summary>
        /// 对比度
        /// </summary>
        public int Constrast
		{
			get { return _constrast; }
			set
			{
				_constrast = value;
				SetVideoEffect();
			}
		}
        /// <summary>
        /// 饱和度
        /// </summary>
        public int Saturation
		{
			get { return _saturation; }
			set
			{
				_saturation = value;
				SetVideoEffect();
			}
		}
        /// <summary>
        /// 色调
        /// </summary>
        public int Hue
		{
			get { return _hue; }
			set
			{
				_hue = value;
				SetVideoEffect();
			}
		}

		public int EffectDefault
		{
			get
			{
				return _effectDefault;
			}
			set
			{
				_effectDefault = value;
			}
		}

		public int EffectMax
		{
			get
			{
				return _effectMax;
			}
			set
			{
				_effectMax = value;
			}
		}
		public bool IsFrontEnd
		{
			get
			{
				return _isFrontEnd;
			}
			set
			{
				_isFrontEnd = value;
				GetVideoEffect();
			}
		}

		/// <summary>
		/// 暂未实现
		/// </summary>
		protected void GetVideoEffect()
		{
		}

		/// <summary>
		/// Copies all four current values, not only the one that changed, and tags the cell with
		/// SetClientColor. Setting Hue to 200 therefore also writes brightness, contrast and
		/// saturation as they stand. No value is range-checked here.
		/// </summary>
		protected void SetVideoEffect()
		{
            _videoCell.OperType = VideoCell.VideoOperType.SetClientColor;
            _videoCell.brightness = _bright;
            _videoCell.contrast = _constrast;
            _videoCell.saturation = _saturation;
            _videoCell.hue = _hue;
		}
	}
}
