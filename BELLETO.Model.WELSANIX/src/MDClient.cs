/*
 * Represents one device connection that commands are executed through. It keeps the address, port,
 * dispatcher, credentials and connected flag, with setters restricted to this assembly. Each
 * Execute builds a fresh MDHttpResponse that carries the current cookie string and hands it to the
 * command. After a LoginCommand, the cookies that exchange recorded are joined into the string the
 * next requests will send, so login has to run before other commands for them to carry the
 * session.
 */
using System.Net;
using System.Windows.Threading;
using Newtonsoft.Json;
using BELLETO.Model.WELSANIX;

namespace BELLETO.Model.WELSANIX
{
    /// <summary>
    /// 设备客户端类
    /// </summary>
    public class MDClient
    {
        /// <summary>
        /// 设备IP地址
        /// </summary>
        private string _ipAddr;

        /// <summary>
        /// 端口号
        /// </summary>
        private int _port;

        /// <summary>
        /// 主程序调度线程
        /// </summary>
        private Dispatcher _mainAppDispatcher;

        private string _cookies = "";
        private CookieCollection _nvrCookiesCollection;

        private MDHttpResponse _mdHttpResponse;

        #region 公开的属性

        public string UserName
        {
            get { return _userName; }
            internal set
            {
                _userName = value;
            }
        }

        public string Password
        {
            get { return password; }
            internal set
            {
                password = value;
            }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            internal set
            {

                _isConnected = value;
            }
        }
        #endregion



        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="port"></param>
        /// <param name="appDispatcher"></param>
        public MDClient(string ipAddr, int port = 80, Dispatcher appDispatcher = null)
        {
            _nvrCookiesCollection = new CookieCollection();
            // Dispatcher.CurrentDispatcher belongs to the thread running the constructor and is
            // created for that thread if it has none.
            _mainAppDispatcher = appDispatcher ?? Dispatcher.CurrentDispatcher;
            _ipAddr = ipAddr;
            _port = port;
            _cookies = "";
        }
        #endregion

        /// <summary>
        /// 初始化HTTP请求
        /// </summary>
        private void InitHttpResponse()
        {
            // A new instance per command, so one command's ResponseInfo never carries over to the
            // next.
            _mdHttpResponse = new MDHttpResponse(_ipAddr, _port, _cookies);
        }

        private string _userName = "";
        private string password = "";
        private bool _isConnected = false;

        /// <summary>
        /// 命令执行
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public T Execute<T>(CommandBase<T> cmd) where T : class
        {
            InitHttpResponse();
            var ret = cmd.ExCommand(_mdHttpResponse);

            // Only a login updates the cookies. They are replaced with whatever that exchange
            // recorded, which can be an empty collection.
            if (cmd is LoginCommand)
            {
                _nvrCookiesCollection = _mdHttpResponse.ResponseInfo.NvrCookiesCollection;
                GetCookies();
            }
            return ret;
        }


        /// <summary>
        /// 获取Cookie信息
        /// </summary>
        private string GetCookies()
        {
            _cookies = "";
            if (_nvrCookiesCollection != null)
            {
                if (_nvrCookiesCollection.Count > 0)
                {
                    // Cookies are joined with ';', e.g. sid=1 and lang=en give "sid=1;lang=en",
                    // which MDHttpResponse.GetCookies splits back into pairs.
                    _cookies = _nvrCookiesCollection[0].ToString();
                }

                for (int i = 1; i < _nvrCookiesCollection.Count; i++)
                {
                    _cookies = _cookies + ";" + _nvrCookiesCollection[i];
                }
            }

            return _cookies;
        }

    }
}
