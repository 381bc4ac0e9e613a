/*
 * Describes one audio/video source: the Pvg address, port, uid and password used to reach it, the
 * av name, the stream and vod types, and display text. It is a plain holder, and none of its
 * setters checks the port or the strings.
 */
namespace BELLETO.Model.WELSANIX
{
	public class AvObject
	{
		private string _avName;
		private string _description;
		private string _pvgIpAddress;
		private string _pvgPassWord;
		private int _pvgPort;
		private string _pvgUid;
		private int _streamType;
		private string _title;
        private int _vodType;
		/// <summary>
		/// Leaves strings null and numbers zero so that serializers or object initializers can fill
		/// the properties one by one.
		/// </summary>
		public AvObject()
		{
		}

		/// <summary>
		/// Sets every field except _vodType, which stays 0 until vodType is assigned.
		/// </summary>
		public AvObject(string pvgIpAddress, int pvgPort, string pvgUid, string pvgPassWord,
			string avName, int streamType, string description, string title)
		{
			_pvgIpAddress = pvgIpAddress;
			_pvgPort = pvgPort;
			_pvgUid = pvgUid;
			_pvgPassWord = pvgPassWord;
			_avName = avName;
			_streamType = streamType;
			_description = description;
            _title = title;
		}

		public string AvName
		{
			get
			{
				return _avName;
			}
			set
			{
				_avName = value;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
		public string PvgIpAddress
		{
			get
			{
				return _pvgIpAddress;
			}
			set
			{
				_pvgIpAddress = value;
			}
		}

		public string PvgPassWord
		{
			get
			{
				return _pvgPassWord;
			}
			set
			{
				_pvgPassWord = value;
			}
		}

		public int PvgPort
		{
			get
			{
				return _pvgPort;
			}
			set
			{
				_pvgPort = value;
			}
		}

		public string PvgUid
		{
			get
			{
				return _pvgUid;
			}
			set
			{
				_pvgUid = value;
			}
		}

		public int StreamType
		{
			get
			{
				return _streamType;
			}
			set
			{
				_streamType = value;
			}
		}
        /// <summary>
        /// This property is the only way to set _vodType, because neither constructor touches it.
        /// </summary>
        public int vodType
        {
            get => _vodType;
            set => _vodType = value;
        }
        public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
			}
		}
	}
}
