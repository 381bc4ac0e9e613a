/*
 * Represents one login session to a server through NP_NetSDK. ServerLogin first initialises the
 * net, play, file and MD libraries until one attempt succeeds for this instance. It then logs in
 * by password or by finger-vein image, depending on GlobalSDKData.LoginTypeIsZJM, and stores the
 * returned handle that IsConnected and ServerLogout use afterwards. After login, a callback
 * registered with NP_NET_GetOnlineUsers updates the user's level when the server reports the
 * user's own name. Sub-servers in SubServerList are logged out together with this one, and
 * ServerCleanUp releases the play and MD libraries.
 */
using BELLETO.Model.ISDK;
using System;
using System.Collections.Generic;
using System.Linq;
using BELLETO.Model.Common;
using ValroRio.Log;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// Server节点类
    /// </summary>
    [Serializable]
    public class MServer : MIServer
    {

        /// <summary>
        /// Set only when the net and file initialisations both succeed; until then every login
        /// attempt calls all four init functions again.
        /// </summary>
        private bool _isInit;
        //主界面的PVGI主机类
        public List<MServer> PVGIHostServerList;
        /// <summary>
        /// The list reference never changes; ServerLogout empties it after logging each entry out.
        /// </summary>
        public readonly List<MServer> SubServerList = new List<MServer>();
        private Int32 handle;
        public Int32 Handle
        {
            get { return handle; }
            set { handle = value; }
        }
        public string HandleString
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
     
        public MLoginInfo LoginInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 是否处于连接状态，查询失败时视为已连接
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool isConnected = true;
                // A non-zero return means the query itself failed, and the property then reports
                // true, so only a successful query that says disconnected yields false.
                int iRet = NP_NetSDK.NP_NET_IsConnected(Handle, out isConnected);
                if (iRet != 0)
                {
                    isConnected = true;
                }
                return isConnected;
            }
        }

        /// <summary>
        /// 以指定的登录信息登录服务器
        /// </summary>
        /// <returns>成功：true</returns>
        public bool ServerLogin(MLoginInfo loginInfo)
        {
            // Stored first because the private overload and the online-users callback both read
            // LoginInfo.
            LoginInfo = loginInfo;
            return ServerLogin();
        }

        /// <summary>
        /// 以当前登录信息登录服务器
        /// </summary>
        /// <returns>成功：true</returns>
        private bool ServerLogin()
        {
            if (!ServerInit())
                return false;
            try
            {
                int iResult;
                string ack = string.Empty;
                ack = LoginInfo.UserPassword;
                int ret = -1;
                if (GlobalSDKData.LoginTypeIsZJM)
                {
                    // Finger login sends an empty user name with the stored vein image and its
                    // length; UserName is still used afterwards for HandleString and the
                    // callback's name match.
                    ret = NP_NetSDK.NP_NET_LoginByFingerModel(out iResult, LoginInfo.ServerIP, LoginInfo.ServerPort, string.Empty, LoginInfo.UserFingerImg, LoginInfo.UserFingerImg.Length);
                }
                else
                {
                    ret = NP_NetSDK.NP_NET_Login(out iResult, LoginInfo.ServerIP, LoginInfo.ServerPort, LoginInfo.UserName, ack);
                }

                if (ErrorHelper.TestErrorNum(ret, ""))
                {
                    // The delegate is created once and held in a field, so the instance handed to
                    // native code stays referenced for as long as this object lives.
                    if (_getOnlineUsers == null)
                        _getOnlineUsers = new NP_NetSDK.CallBack_OnGetOnlineUsers(GetOnlineUsers);
                    //登录成功
                    Handle = iResult;
                    HandleString = string.Concat(LoginInfo.ServerIP, "_"
                                                                   , LoginInfo.ServerPort, "_"
                                                                   , LoginInfo.UserName);
                    //登录成功，初始化变量
                    GlobalManager.DebugLogM.AddLog(LogTypes.Log, LogLevels.Trace, DateTime.Now, "登录成功");
                    // GetUserLevel yields a fixed 100; the online-users callback may replace it
                    // when the server reports this user.
                    LoginInfo.UserLevel = this.GetUserLevel(Handle);
                    NP_NetSDK.NP_NET_GetOnlineUsers(Handle, LoginInfo.ServerIP, _getOnlineUsers, 0);
                    // Each successful login replaces any earlier host list with a new empty one.
                    PVGIHostServerList = new List<MServer>();
                    return true;
                }
                GlobalManager.DebugLogM.AddLog(LogTypes.Log, LogLevels.Trace, DateTime.Now, "登录失败");
                return false;
            }
            catch (Exception ex)
            {
                ErrorMsgCom.SetErrorStr(ex.Message);
                GlobalManager.DebugLogM.AddLog(LogTypes.Log, LogLevels.Trace, DateTime.Now, "登录异常");
                return false;
            }
        }
        /// <summary>
        /// 获取用户级别
        /// </summary>
        /// <param name="handle"></param>
        private int GetUserLevel(int handle)
        {
            try
            {
                int level = 100;
                return level;
            }
            catch (Exception ex)
            {
                ErrorMsgCom.SetErrorStr(ex.Message);
                GlobalManager.DebugLogM.AddLog(LogTypes.Log, LogLevels.Trace, DateTime.Now, "获取用户级别失败");
                return -1;
            }
        }
        /// <summary>
        /// 获取服务器的在线用户
        /// </summary>
        /// <param name="userParam"></param>
        /// <param name="userName"></param>
        /// <param name="userDomain"></param>
        /// <param name="authServe"></param>
        /// <param name="rank"></param>
        /// <param name="role"></param>
        /// <param name="userLocal"></param>
        /// <param name="level"></param>
        private void GetOnlineUsers(int userParam, string userName, string userDomain, string authServe, string rank, String role, string userLocal, int level)
        {
            try
            {
                MOnlineUserInfo modelLocal = new MOnlineUserInfo { UserName = userName, UserDomain = userDomain, AuthServe = authServe, Rank = rank, Role = role, UserLocal = userLocal, Level = level };
                // Only the entry whose name equals the logged-in user, compared case-sensitively,
                // changes LoginInfo.UserLevel; other users are ignored.
                if (LoginInfo.UserName.Equals(modelLocal.UserName))
                {
                    LoginInfo.UserLevel = modelLocal.Level;
                    GlobalManager.DebugLogM.AddLog(LogTypes.Log, LogLevels.Trace, DateTime.Now, "当前登录用户" + LoginInfo.UserName + "用户级别为:" + LoginInfo.UserLevel);
                }
            }
            catch (Exception ex)
            {
                ErrorMsgCom.SetErrorStr(ex.Message);
                GlobalManager.DebugLogM.AddLog(LogTypes.Log, LogLevels.Trace, DateTime.Now, "获取当前用户级别失败");
            }
        }
        /// <summary>
        /// 取消连接，参数见连接
        /// </summary>
        /// <returns></returns>
        public bool CancleLogin()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// 注销子服务器及本服务器的登录
        /// </summary>
        /// <returns>成功：true</returns>
        public bool ServerLogout()
        {
            // Sub-server logout results are ignored; the return value reflects only this server's
            // own logout, where 0 counts as success.
            foreach (var item in SubServerList)
            {
                NP_NetSDK.NP_NET_Logout(item.Handle);
            }
            SubServerList.Clear();
            var iResult = NP_NetSDK.NP_NET_Logout(Handle);
            return iResult == 0 ? true : false;
        }

        /// <summary>
        /// 修改密码，当前不支持
        /// </summary>
        /// <param name="password">string，修改后的新密码</param>
        /// <returns>始终返回false</returns>
        public bool ChangePassword(string password)
        {
            return false;
        }

        /// <summary>
        /// PVGIHostServerList is assigned only by a successful login, so this must be called after
        /// one.
        /// </summary>
        public void PVGIHostLogout()
        {
            foreach (var host in PVGIHostServerList)
            {
                host.ServerLogout();
            }
        }

        /// <summary>
        /// 初始化SDK库
        /// </summary>
        /// <remarks>非第一次初始化无效</remarks>
        /// <returns>成功：true</returns>
        private bool ServerInit()
        {
            if (_isInit)
                return true;
            var iRet = NP_NetSDK.NP_NET_Init();
            var playRet = NP_PlaySDK.NP_PLAY_Init();
            var fileRet = NP_FileSDK.NP_FILE_Init();
            var nRet = MDFinder.MD_Init();

            // Only the net and file results decide success; the play and MD results are not
            // checked.
            if (ErrorHelper.TestErrorNum(iRet, "初始化程序集出错：") && ErrorHelper.TestErrorNum(fileRet, "初始化程序集出错："))
            {
                _isInit = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 系统清除
        /// </summary>
        /// <remarks>结束时调用，以释放资源</remarks>
        /// <returns></returns>
        public bool ServerCleanUp()
        {
            // Returns true at once if this instance never completed initialisation.
            if (!_isInit)
                return true;
            NP_PlaySDK.NP_PLAY_Cleanup();
            var nRet = MDFinder.MD_UnInit();
            return false;
        }
        #region 回调函数
        
        /// <summary>
        /// Created on first successful login and reused, so repeated logins register the same
        /// delegate.
        /// </summary>
        private NP_NetSDK.CallBack_OnGetOnlineUsers _getOnlineUsers;

        #endregion
    }
}
