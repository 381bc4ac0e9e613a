/*
 * Holds the playback state of one video screen: channel, loop flag, picture adjustments, position,
 * OSD data, error state, title and stream type. The properties are plain wrappers. A new instance
 * starts with nulls, zeros, false and StreamType.EMPTY, and CleanData returns an existing instance
 * to that same state so it can be reused.
 */
namespace BELLETO.Model.ISDK
{
    public class VideoScreenInfo
    {
        private string _ChannelName;
        public string ChannelName
        {
            get
            {
                return _ChannelName;
            }
            set { _ChannelName = value; }
        }

        private bool _IsLoopPlay;
        public bool IsLoopPlay
        {
            get
            {
                return _IsLoopPlay;
            }
            set { _IsLoopPlay = value; }
        }

        /// <summary>
        /// Brightness, contrast, saturation and hue start at 0 and have no range check, so any int
        /// is stored.
        /// </summary>
        private int _Brightness = 0;
        public int Brightness
        {
            get
            {
                return _Brightness;
            }
            set { _Brightness = value; }
        }

        private int _Contrast = 0;
        public int Contrast
        {
            get
            {
                return _Contrast;
            }
            set { _Contrast = value; }
        }

        private int _Saturation = 0;
        public int Saturation
        {
            get
            {
                return _Saturation;
            }
            set { _Saturation = value; }
        }

        private int _Hue = 0;
        public int Hue
        {
            get
            {
                return _Hue;
            }
            set { _Hue = value; }
        }

        private long _Postime = 0;
        public long Postime
        {
            get
            {
                return _Postime;
            }
            set { _Postime = value; }
        }

        /// <summary>
        /// The OSD key and text arrays start null and are stored by reference, not copied.
        /// </summary>
        private int[] _OsdInfokey = null;

        public int[] OsdInfokey
        {
            get { return _OsdInfokey; }
            set { _OsdInfokey = value; }
        }

        private string[] _OsdInfoText = null;

        public string[] OsdInfoText
        {
            get { return _OsdInfoText; }
            set { _OsdInfoText = value; }
        }

        private string _ErrorMsg;
        public string ErrorMsg
        {
            get { return _ErrorMsg; }
            set { _ErrorMsg = value; }
        }

        /// <summary>
        /// IsError and ErrorMsg are set independently; setting one leaves the other unchanged.
        /// </summary>
        private bool _IsError;
        public bool IsError
        {
            get { return _IsError; }
            set { _IsError = value; }
        }


        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        private StreamType _StreamT;
        public StreamType StreamT
        {
            get
            {
                return _StreamT;
            }
            set { _StreamT = value; }
        }

        /// <summary>
        /// StreamT is the only value set in the constructor; every other field takes its
        /// initializer or default.
        /// </summary>
        public VideoScreenInfo()
        {
            this.StreamT = StreamType.EMPTY;
        }

        /// <summary>
        /// Resets all thirteen properties to the values a new instance has, including
        /// StreamType.EMPTY. A property added to this class must be reset here too, or its value
        /// will carry over between uses.
        /// </summary>
        public void CleanData()
        {
            this.ChannelName = null;
            this.IsLoopPlay = false;
            // The chained assignment sets Brightness, Contrast, Saturation and Hue to 0 in one
            // statement.
            this.Hue = this.Saturation = this.Contrast = this.Brightness = 0;
            this.Postime = 0;
            this.OsdInfokey = null;
            this.OsdInfoText = null;
            this.IsError = false;
            this.ErrorMsg = null;
            this.Title = null;
            this.StreamT = StreamType.EMPTY;
        }
    }
}
