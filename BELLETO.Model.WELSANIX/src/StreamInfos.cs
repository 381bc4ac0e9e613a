/*
 * A plain holder, with no base class, that ties one screen and window position to its stream
 * listing, its stream status and an ISDK.StreamType. The two reference members stay null until
 * they are assigned.
 */
namespace BELLETO.Model.WELSANIX
{
    public class StreamInfos
    {
        private int _screen;
        private int _window;
        private ListStreamRInfo _sInfos;
        private ListStreamStatusRInfo _sStatus;
        private ISDK.StreamType _stream;
        public int Screen { get => _screen; set => _screen = value; }
        public int Window { get => _window; set => _window = value; }
        public ListStreamRInfo SInfos { get => _sInfos; set => _sInfos = value; }
        public ListStreamStatusRInfo SStatus { get => _sStatus; set => _sStatus = value; }
        public ISDK.StreamType Stream { get => _stream; set => _stream = value; }
    }
}
