/*
 * Opens and closes the decoder's two remote entry points: a .NET Remoting TCP channel that exposes
 * one shared TvWallControl, and a WCF ServiceHost for TvWallControlEx. Start runs the setup on a
 * new thread: remoting first, then a success message, then WCF. The WCF address is written into
 * the config file from the local IPv4 address and a configured port. Stop closes the WCF hosts and
 * then unregisters the channel, which it finds by its fixed name. The static fields keep the
 * channel, the open hosts and the thread between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Configuration;
using Calrolia.DecoderService.GenericObject;
using System.Runtime.Serialization.Formatters;
using Calrolia.Common;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// 输出数据的委托
    /// </summary>
    /// <param name="message"></param>
    /// <param name="messageLevel"></param>
    public delegate void MessageEventHandler(string message, MessageLevel messageLevel);

    /// <summary>
    /// Socket通讯的服务
    /// </summary>
    public sealed class ServiceController
    {
        /// <summary>
        /// TCP通道的名称
        /// </summary>
        private const string _tcpChennelName = "PESDECODER_SERVER_NAME";

        /// <summary>
        /// TCP通道持有变量
        /// </summary>
        private static TcpChannel _remoteChannel = null;

        /// <summary>
        /// 远程通讯的端口号
        /// </summary>
        private static int _remotingPort = 30001;


        /// <summary>
        /// 实例化输出消息时需要的线程锁
        /// </summary>
        private static readonly object _syncMessageRoot = new object();

        /// <summary>
        /// 服务需要输出的数据的时间
        /// </summary>
        private static event MessageEventHandler onMessage = null;


        /// <summary>
        /// 服务可以输出消息
        /// </summary>
        public static event MessageEventHandler OnMessage
        {
            add
            {
                onMessage += value;
            }
            remove
            {
                onMessage -= value;
            }
        }


        /// <summary>
        /// 是否是跨平台服务
        /// </summary>
        private static bool _isCrossPlatForm = false;

        /// <summary>
        /// 保存Wcf服务的ServiceHost
        /// </summary>
        private static List<ServiceHost> _wcfHostList = new List<ServiceHost>();     

        /// <summary>
        /// 服务启动线程
        /// </summary>
        private static Thread _startThread = null;


        /// <summary>
        /// 启动执行线程
        /// </summary>
        public static void Start()
        {
            // Start returns before anything is listening; the new thread runs StartupThread once.
            _startThread = new Thread(new ThreadStart(StartupThread));
            _startThread.Start();
        }

        /// <summary>
        /// 主线程停止
        /// </summary>
        public static void Stop()
        {
            StopThread();
        }

        /// <summary>
        /// 打印消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="messageLevel"></param>
        public static void PrintMessage(string message, MessageLevel messageLevel)
        {
            // Handlers run inside the lock, so messages from different threads reach subscribers
            // one at a time.
            lock (_syncMessageRoot)
            {
                if (onMessage != null)
                {
                    onMessage(message, messageLevel);
                }
            }
        }

        //开启服务主线程
        private static void StartupThread()
        {
            //远程连接开始监听
            StartRemoting();
            // Reached only if StartRemoting returns; its rethrown exception ends this thread
            // before the message is printed and before StartWcf runs.
            PrintMessage("打开windows服务端口" + _remotingPort + "成功!", MessageLevel.MessageLevel2);

            //跨平台打开
            StartWcf();
        }

        /// <summary>
        /// 启动Remoting
        /// </summary>
        private static void StartRemoting()
        {
            try
            {
                // While a channel is held, a repeat call does nothing; StopRemoting clears the
                // field so the next start builds a new channel.
                if (_remoteChannel == null)
                {
                    //创建以下三个对象来定义一通道（第二个参数为可选）
                    BinaryServerFormatterSinkProvider binaryProv = new BinaryServerFormatterSinkProvider();
                    binaryProv.TypeFilterLevel = TypeFilterLevel.Low;

                    //从配置文件获取远程连接的端口
                    bool result = int.TryParse(ConfigurationManager.AppSettings["remotingPort"], out _remotingPort);
                    if (!result)
                        _remotingPort = 30001;

                    Hashtable properties = new Hashtable();
                    properties["port"] = _remotingPort;//监听的端口 
                    // StopRemoting uses this name to pick the channel out of all registered
                    // channels.
                    properties["name"] = _tcpChennelName;
                    // The binary provider serves the server side and no client sink provider is
                    // given. The channel is then registered and TvWallControl is published as a
                    // single instance at URI TvWallControl, so every client call reaches the same
                    // object.
                    _remoteChannel = new TcpChannel(properties, null, binaryProv);
                    //注册通道
                    ChannelServices.RegisterChannel(_remoteChannel, false);
                    //注册TvWallControl类型为Singleton类型
                    RemotingConfiguration.RegisterWellKnownServiceType(typeof(TvWallControl), "TvWallControl", WellKnownObjectMode.Singleton);
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so StartupThread does not go on to start WCF.
                string err = string.Format("启动windows服务异常:{0}", ex.Message);
                LogHelper.WriteErrorLog(err);
                throw ex;
            }
        }

        /// <summary>
        /// 启动跨平台服务
        /// </summary>
        private static void StartWcf()
        {
            ServiceHost host = null;
            try
            {
                int port = 0;
                port = GetSetValueByAppConfig("CrossPlatformPort");
                string localIp = GetLocalIPv4();
                // Runs before the ServiceHost is built because the host takes its base address
                // from the rewritten file. For host A and port 8080, the service listens at A:8080
                // under path TvWallControlEx.
                ConfigWCF.UpdateConfig(localIp, port, "TvWallControlEx");
                host = new ServiceHost(typeof(TvWallControlEx));
                host.Open();
                foreach (ServiceEndpoint serviceEndpoint in host.Description.Endpoints)
                {
                    string message = "成功启动跨平台服务:" + serviceEndpoint.Address.Uri.Authority.ToString();
                    PrintMessage(message, Common.MessageLevel.MessageLevel2);
                }
                // Kept only after Open succeeds, so StopWcf closes only hosts that opened.
                _wcfHostList.Add(host);
            }
            catch (Exception ex)
            {
                // A failed start aborts the partly built host, and the error is logged and printed
                // but not rethrown, so remoting stays up without WCF.
                if (null != host) host.Abort();
                string err = string.Format("启动跨平台服务异常:{0}", ex.Message);
                LogHelper.WriteErrorLog(err);
                PrintMessage(err, MessageLevel.MessageLevel2);
            }
        }

        /// <summary>
        /// 获取本机IP
        /// </summary>
        /// <returns></returns>
        private static string GetLocalIPv4()
        {
            string localIp = string.Empty;
            try
            {

                // An empty name resolves the local machine's own entry. The first IPv4 address in
                // the list is used, loopback if there is none, and an empty string if resolution
                // throws.
                IPAddress[] iplist = Dns.GetHostEntry(string.Empty).AddressList;
                if (iplist != null && iplist.Length > 0)
                {
                    foreach (IPAddress ip in iplist)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            localIp = ip.ToString();
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(localIp))
                    localIp = IPAddress.Loopback.ToString();
            }
            catch (Exception)
            {

            }

            return localIp;
        }

        //停止服务主线程
        private static void StopThread()
        {
            // The WCF hosts are closed before the remoting channel is unregistered.
            StopWcf();
            StopRemoting();
        }

        /// <summary>
        /// 停止Remoting
        /// </summary>
        private static void StopRemoting()
        {
            // Every registered channel with the fixed name is stopped and unregistered, then the
            // field is cleared so StartRemoting can register a new channel.
            IChannel[] channel = ChannelServices.RegisteredChannels;
            foreach (IChannel ic in channel)
            {
                if (ic.ChannelName == _tcpChennelName)
                {
                    TcpChannel tc = (TcpChannel)ic;
                    tc.StopListening(null);
                    ChannelServices.UnregisterChannel(tc);
                    _remoteChannel.StopListening(null);
                }
            }
            _remoteChannel = null;
        }

        /// <summary>
        /// 停止wcf
        /// </summary>
        private static void StopWcf()
        {
            try
            {
                foreach (ServiceHost host in _wcfHostList)
                {
                    host.Close();
                }
            }
            catch (Exception ex)
            {
                string err = string.Format("关闭服务异常:{0}", ex.Message);
            }
        }

        private static int GetSetValueByAppConfig(string objectType)
        {
            // TryParse sets port to 0 on failure, hence the reset. A null or empty key, a missing
            // setting or text such as abc all give 200, while 8080 gives 8080.
            int port = 200;
            if (string.IsNullOrEmpty(objectType)) return port;
            string setValue = ConfigurationManager.AppSettings[objectType];
            bool result = int.TryParse(setValue, out port);
            if (!result) port = 200;
            return port;
        }
    }
}
