/*
 * Describes one source within a stream group: the stream kind, the network endpoint as ip and
 * port, the login as username and password, and the channel and substream. GetStreamGroupRInfo
 * holds these as its group array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;

namespace BELLETO.Model.WELSANIX
{
    public class GroupInfo
    {
        private int _stream;
        /// <summary>
        /// Kept as a plain string with no format check, and the same holds for username, password,
        /// channel and substream.
        /// </summary>
        private string _ip;
        private int _port;
        private string _username;
        private string _password;
        private string _channel;
        private string _substream;
        /// <summary>
        /// 0：主码流
        ///1：子码流
        ///2：音频
        ///3：复合流
        ///4:图片
        ///5：SVAC复合解码
        ///7：SVAC终端
        /// </summary>
        public int stream
        {
            get => _stream;
            set => _stream = value;
        }
        public string ip
        {
            get => _ip;
            set => _ip = value;
        }
        /// <summary>
        /// The port is not range-checked here, so any int value, including 0 or a negative number,
        /// is accepted.
        /// </summary>
        public int port
        {
            get => _port;
            set => _port = value;
        }
        public string username
        {
            get => _username;
            set => _username = value;
        }
        public string password
        {
            get => _password;
            set => _password = value;
        }
        public string channel
        {
            get => _channel;
            set => _channel = value;
        }
        public string substream
        {
            get => _substream;
            set => _substream = value;
        }
    }
}
