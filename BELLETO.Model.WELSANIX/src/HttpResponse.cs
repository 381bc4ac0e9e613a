/*
 * Sends a single HTTP request to the device and records its outcome. The constructor parses a
 * "key=value;key=value" cookie string into a list, and either ExecuteResponseWithGet or
 * ExecuteResponseWithPost then attaches those cookies, sends the request and fills one
 * MDHttpResponseInfo with status, body, command name and returned cookies. Errors do not
 * propagate: they are caught and written into that same info object, and both send methods return
 * 1 in every case. Callers therefore read the result only through ResponseInfo after the call.
 * MDClient creates a fresh instance for each command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace BELLETO.Model.WELSANIX
{
    /// <summary>
    /// NVR的HTTP请求类
    /// </summary>
    public class MDHttpResponse
    {

      

        #region 私有成员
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

        /// <summary>
        /// 发送命令请求
        /// </summary>
        private string _htmlCookies;


        /// <summary>
        /// COOKIE信息
        /// </summary>
        private List<CgiCookieInfo> _cookieList;

        /// <summary>
        /// HTTP响应信息
        /// </summary>
        private MDHttpResponseInfo _responseInfo;

        /// <summary>
        /// 回调参数定义，实现回调参数定义，实现异步请求
        /// </summary>
        private SendOrPostCallback _funcCallback;

        /// <summary>
        /// 客户端与服务端连接请求描述
        /// </summary>
        private string _postCmd;

        /// <summary>
        /// 返回消息类型名称
        /// </summary>
        private string _postCmdName;

        /// <summary>
        /// Get Or Post
        /// </summary>
        private bool _blnPost;

        #endregion

        #region 公开的属性

        /// <summary>
        /// 响应信息
        /// </summary>
        internal MDHttpResponseInfo ResponseInfo
        {
            get { return _responseInfo; }
        }

        /// <summary>
        /// 请求指令
        /// </summary>
        public string RequestCmd { get; set; }


        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="port"></param>
        /// <param name="cookies"></param>
        public MDHttpResponse(string ipAddr, int port,string cookies)
        {
            _ipAddr = ipAddr;
            _port = port;
            _cookieList = new List<CgiCookieInfo>();
            _responseInfo = new MDHttpResponseInfo();
            _htmlCookies = cookies;
            // Runs after _htmlCookies is assigned because it parses that field; the cookies
            // argument must not be null, since it is passed straight to Split.
            GetCookies();
            
        }
        #endregion

        public HttpWebRequest _request;

        #region 公开方法（处理对设备HTTP请求的响应）
        /// <summary>
        /// 发送HTTP请求
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public int ExecuteResponseWithGet(string json)
        {
            HttpWebRequest request = null;
            StringBuilder sb = new StringBuilder();
            try
            {

                sb.Append("http://");
                sb.Append(_ipAddr);
                if (_port != 80)
                {
                    sb.AppendFormat(":{0}", _port);
                }
                // Holds only scheme, host and port, and is used as the scope the cookies are added
                // under.
                var baseUri = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
                sb.Append(json);

                var reqUri = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);

                request = WebRequest.Create(reqUri) as HttpWebRequest;
                request.Timeout = 5000;
                request.Method = "GET";
                request.KeepAlive = true;
                request.Proxy = null;
                request.CookieContainer = new CookieContainer();
                CookieCollection cc = new CookieCollection();
                foreach (var cg in _cookieList)
                {
                    // Keys are trimmed because splitting "a=1; b=2" on ';' leaves a leading space
                    // in " b".
                    cc.Add(new Cookie(cg.Key.Trim(), cg.Value));
                }
                request.CookieContainer.Add(baseUri, cc);
                request.ContentType = "application/json";

                string retXml = string.Empty;
                var response = request.GetResponse() as HttpWebResponse;
                if (response != null)
                {
                    // HttpWebRequest.GetResponse throws a WebException for most error statuses, so
                    // those reach the catch block. Only the OK branch copies the returned cookies
                    // into NvrCookiesCollection.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        _responseInfo.CommandName = _postCmdName;
                        _responseInfo.Command = sb.ToString();
                        _responseInfo.StatusCode = response.StatusCode;
                        //获取返回数据
                        using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            _responseInfo.Result = sr.ReadToEnd();
                        }
                    }
                    else
                    {
                        _responseInfo.CommandName = _postCmdName;
                        _responseInfo.NvrCookiesCollection = response.Cookies;
                        _responseInfo.Command = sb.ToString();
                        _responseInfo.StatusCode = response.StatusCode;
                        //获取返回数据
                        using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            _responseInfo.Result = sr.ReadToEnd();
                        }
                    }
                    response.Close();
                }
                else
                {
                    // A response that is not an HttpWebResponse is recorded as NotFound with an
                    // empty result.
                    _responseInfo.CommandName = _postCmdName;
                    _responseInfo.Command = sb.ToString();
                    _responseInfo.StatusCode = HttpStatusCode.NotFound;
                    _responseInfo.Result = retXml;
                }
            }
            catch (Exception ex)
            {
                // Timeouts, connection errors and thrown error statuses all end up here, stored as
                // NotFound with the exception message as the result.
                _responseInfo.CommandName = _postCmdName;
                _responseInfo.Command = sb.ToString();
                _responseInfo.StatusCode = HttpStatusCode.NotFound;
                _responseInfo.Result = ex.Message;
            }
            finally
            {
                if (request != null)
                {
                    // Runs on success and failure alike, after the response has already been read
                    // and closed.
                    request.Abort();
                }
                request = null;
            }
            // The return value carries no outcome; callers must inspect ResponseInfo.
            return 1;
        }


        /// <summary>
        /// 发送HTTP请求
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public int ExecuteResponseWithPost(string json)
        {
            try
            {
                // Unlike the GET path, the port is always written, even when it is 80.
                string url = string.Format("http://{0}:{1}", _ipAddr, _port);
                var baseUri = new Uri(url, UriKind.RelativeOrAbsolute);

                // Every POST goes to the fixed "/api/" endpoint, and the command itself travels in
                // the body.
                HttpWebRequest request = WebRequest.Create(string.Format("{0}/api/", url)) as HttpWebRequest;

                request.KeepAlive = false;
                request.ReadWriteTimeout = 5000;//读取超时
                // The body is sent at once instead of waiting for a 100-Continue reply first.
                request.ServicePoint.Expect100Continue = false;//无100-continue问题，否则POST失败
                request.Timeout = 5000;//访问数据超时
                // This sets a process-wide default that applies to every service point created
                // afterwards, not only to this request.
                ServicePointManager.DefaultConnectionLimit = 20;//连接超时
                request.Method = "POST";
                request.Proxy = null;

                request.CookieContainer = new CookieContainer();
                CookieCollection myCookieCollectionObj = new CookieCollection();
                foreach (var cg in _cookieList)
                {
                    myCookieCollectionObj.Add(new Cookie(cg.Key.Trim(), cg.Value));
                }
                request.CookieContainer.Add(baseUri, myCookieCollectionObj);

                // The writer is flushed and closed before GetResponse so that the request body is
                // complete when the reply is awaited.
                using (StreamWriter swObj = new StreamWriter(request.GetRequestStream()))
                {
                    swObj.Write(json);
                    swObj.Flush();
                    swObj.Close();

                    HttpWebResponse rp = (HttpWebResponse) request.GetResponse();

                    // With no encoding given, StreamReader reads UTF-8 unless a byte order mark
                    // says otherwise.
                    using (StreamReader sr = new StreamReader(rp.GetResponseStream()))
                    {
                        _responseInfo.Result = sr.ReadToEnd();
                    }

                    _responseInfo.StatusCode = rp.StatusCode;
                    _responseInfo.CommandName = _postCmdName;
                    // Unlike the GET path, cookies are recorded for any status that GetResponse
                    // returns without throwing.
                    _responseInfo.NvrCookiesCollection = rp.Cookies;


                }
                request.Abort();
                request = null;
            }
            catch (Exception ex)
            {
                _responseInfo.CommandName = _postCmdName;
                 _responseInfo.Result = ex.Message;
                // POST failures are marked ExpectationFailed, whereas GET failures are marked
                // NotFound.
                _responseInfo.StatusCode = HttpStatusCode.ExpectationFailed;
            }

            return 1;
        }
        #endregion

        #region 私有成员
        /// <summary>
        /// 获取Cookie信息
        /// </summary>
        public void GetCookies()
        {
            // Cleared first so that calling this again does not duplicate entries.
            _cookieList.Clear();

            string cookies = _htmlCookies;
            // For example "sid=ab=c; lang=en" splits into "sid=ab=c" and " lang=en"; a segment
            // with no '=' is dropped.
            string[] cookstr = cookies.Split(';');
            foreach (string str in cookstr)
            {
                string[] cookieInfo = str.Split('=');
                if (cookieInfo.Length == 2)
                {
                    var cookieItem = new CgiCookieInfo();
                    cookieItem.Key = cookieInfo[0];
                    cookieItem.Value = cookieInfo[1];
                    _cookieList.Add(cookieItem);
                }
                else
                    if (cookieInfo.Length > 2)
                    {
                        var cookieItem = new CgiCookieInfo();
                        cookieItem.Key = cookieInfo[0];
                        cookieItem.Value = str.Substring(cookieItem.Key.Length + 1);
                        _cookieList.Add(cookieItem);
                    }
            }
        }
        /// <summary>
        /// One parsed cookie. The key is stored untrimmed and is trimmed only when the request is
        /// built.
        /// </summary>
        private struct CgiCookieInfo
        {
            public string Key;
            public string Value;
        }
        #endregion

    }

    /// <summary>
    /// Result of one exchange. Until a request fills it, the status reads NotImplemented and the
    /// strings are empty.
    /// </summary>
    class MDHttpResponseInfo
    {
        public MDHttpResponseInfo()
        {
            NvrCookiesCollection = new CookieCollection();
            Command = "";
            CommandName = "";
            StatusCode = HttpStatusCode.NotImplemented;
            Result = "";
        }

        public string CommandName;
        public string Command;
        public CookieCollection NvrCookiesCollection;
        public System.Net.HttpStatusCode StatusCode;
        public string Result;
    }
}
