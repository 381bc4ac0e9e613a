/*
 * Holds the connection and channel settings of one multi-channel decoder as a serializable config
 * record; MMultiDecoderDataAssist keeps a list of these and writes the whole list out at once.
 */
namespace BELLETO.Model.Data
{
    /// <summary>
    /// 描述4ChannelsDecoder参数的类
    /// </summary>
    [System.Serializable]
    public class MMultiDecoderData : MAConfigData
    {
        #region 构造方法

        public MMultiDecoderData()
        {
            // A new record starts with Port at -1, which lies outside the 1–65535 range the
            // property describes, and with one channel; MDType starts at MD880, the enum's zero
            // value.
            Port = -1;

            ChannelCount = 1;
        }

        #endregion

        #region 属性

        private string ipAddress;

        /// <summary>
        /// 获取或设置IP地址
        /// </summary>
        public string IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        private int port;

        /// <summary>
        /// 获取或设置服务器端口地址,范围(1~65535)
        /// </summary>
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        private string userName;

        /// <summary>
        /// 获取或设置用户名
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        private string password;

        /// <summary>
        /// 获取或设置密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// No bounds are checked here, so zero or negative counts are stored exactly as given.
        /// </summary>
        private int channelCount;

        /// <summary>
        /// 获取或设置数字道数量
        /// </summary>
        public int ChannelCount
        {
            get { return channelCount; }
            set { channelCount = value; }
        }

        private MDTypes mdType;

        /// <summary>
        /// 解码器类型
        /// </summary>
        public MDTypes MDType
        {
            get { return mdType; }
            set { mdType = value; }
        }



        #endregion 属性
    }
}
