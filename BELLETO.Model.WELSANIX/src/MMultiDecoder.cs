/*
 * Wraps a networked multi-decoder wall behind the MIMultiDecoder interface. The constructor only
 * stores connection details, while ConnectMultiDecoder or CreateMDChannel builds a connected
 * MDClient through ClientFactory and keeps it in _tvWallControl. Channel listing and the channel
 * count both send commands through that shared client, after checking that it exists and calling
 * ClientFactory.TestConnection if it reports being disconnected. Until a client has been created,
 * MDChannels returns null and ChannelCount returns -1, so a connect call must come first.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    public class MMultiDecoder : MIMultiDecoder
    {
        // 定义一个标识确保线程同步
        static object _syncObj = new object();

        //电视上墙Client对象
        private MDClient _tvWallControl = null;

        //只读属性获取多解码器所有解码通道
        public List<MIMDChannel> MDChannels
        {
            // Builds new channel objects from a fresh layout query on every read, so each read
            // returns new instances.
            get { return GetAllMDChannel(); }
        }
        public string MultiDecoderType
        {
            get { return "MDNew"; }
        }

        //电视墙是否连接成功
        private bool _isConnected;

        //电视墙解码通道总数
        private int _channelCount;
        public int ChannelCount
        {
            get
            {
                // Each read overwrites the field with a live query, so a value assigned through
                // the setter is not returned.
                _channelCount = this.GetChannelCount();
                return this._channelCount;
            }
            set
            {
                this._channelCount = value;
            }
        }

        /// <summary>
        /// 多解码器终端构造函数
        /// </summary>
        /// <param name="ipAddress">多解码器IP地址</param>
        /// <param name="port">端口</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public MMultiDecoder(string ipAddress, int port, string userName, string password)
        {
            IPAddress = ipAddress;
            Port = port;
            UserName = userName;
            Password = password;
        }

        public string IPAddress { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// 根据解码通道ID获取具体的解码通道实例化对象
        /// </summary>
        /// <param name="channelID">解码通道ID</param>
        /// <returns></returns>
        public MIMDChannel CreateMDChannel(int channelID)
        {
            //检测是否已经生成多解码电视上墙通信Client对象
            //此方法可以协助解码通道实例化时生成对应的通信Client在其内
            CreateMultiControl(); 

            // CreateMultiControl has just replaced _tvWallControl, so the channel is bound to the
            // newest client.
            MIMDChannel mdChannel = new MMDChannel(channelID, _tvWallControl);

            return mdChannel;
        }

        /// <summary>
        /// 获取当前解码器中的解码通道
        /// </summary>
        /// <returns></returns>
        private List<MIMDChannel> GetAllMDChannel()
        {
            if (!IsWallControlCreated(_tvWallControl))
            {
                return null;
            }
            List<MIMDChannel> mdChannelList = new List<MIMDChannel>();
            GetLayoutCommand command = new GetLayoutCommand();
            GetLayoutRelay res = _tvWallControl.Execute<GetLayoutRelay>(command);
            // A missing reply or layout yields an empty list, unlike the null returned when no
            // client exists.
            if (res == null) return mdChannelList;
            if (res.GetLayout == null) return mdChannelList;
            foreach (string key in res.GetLayout.Keys)
            {
                // Layout keys are parsed as channel IDs; for example, key "3" gives channel 3. A
                // non-numeric key makes Int32.Parse throw, and nothing here catches it.
                MIMDChannel chanel = new MMDChannel(Int32.Parse(key), _tvWallControl);
                mdChannelList.Add(chanel);
            }
            return mdChannelList;
        }

        /// <summary>
        /// 创建多解码器电视墙的通讯Client对象
        /// </summary>
        private void CreateMultiControl()
        {
            // The lock is static, so client creation is serialized across all instances.
            lock (_syncObj)
            {
                _tvWallControl = ClientFactory.CreateClientAndConnect(IPAddress, Port, UserName, Password);
            }
        }

        private int GetChannelCount()
        {
            int count = -1;
            if (!IsWallControlCreated(_tvWallControl))
            {
                count = -1; return count;
            }
            try
            {
                GetScreenCountCommand command = new GetScreenCountCommand();
                GetScreenCountRelay res = _tvWallControl.Execute<GetScreenCountRelay>(command);
                // Any exception here, including one from a null reply, is caught below and
                // reported as -1.
                count = res.GetScreenCount.count;
            }
            catch
            {
                count = -1;
            }
            return count;
        }

        private bool IsWallControlCreated(MDClient client)
        {
            if (client == null)
            {
                return false;
            }
            if (!client.IsConnected)
            {
                // Gives a dropped connection a chance to recover before IsConnected is read again.
                ClientFactory.TestConnection(client);
            }
            return client.IsConnected;
        }

        public bool ConnectMultiDecoder()
        {
            CreateMultiControl();
            // Reports the state of the client just created, which replaces any earlier one.
            return _tvWallControl.IsConnected;
        }
    }
}
