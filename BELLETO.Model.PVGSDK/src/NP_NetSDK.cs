/*
 * Exposes a native network library's exported functions to managed code as static extern methods,
 * with delegate types for the functions that library calls back into. Calls follow a chain of
 * handles. The library is initialized, a login writes out a user handle, and that handle feeds the
 * object, recording, PTZ, event, log and tag calls. Stream, playback, download and audio starts
 * then write out their own handles, which later stop, seek, speed and progress calls take. Results
 * come back in two ways: as an int status plus out values or caller-sized text buffers with a
 * reported real length, or through callbacks that echo a caller-chosen userParam. No managed state
 * links the calls, so every handle and every callback delegate is owned and kept alive by the
 * caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// Holds only static extern imports, so no instance is needed and the native call order is the
    /// only thing tying the calls together. NP_NET_Init comes first, then a login fills userHD, and
    /// NP_NET_Logout ends it. Each stream or audio start writes a handle that its matching Stop
    /// call ends. A helpHD from NP_NET_InfoHelperCreate feeds AddKeyValue, AddIntKeyValue and
    /// GetData until NP_NET_InfoHelperRelease. No EntryPoint or CharSet is given, so each import
    /// binds to the export of its own name, and string and StringBuilder marshal as ANSI text in
    /// the system code page.
    /// </summary>
    public class NP_NetSDK
    {
        /// <summary>
        /// 客户端按SDK返回码的形式给出的结果（取值见ErrorHelper的错误代码表）
        /// </summary>
        public enum RET
        {
            NPERR_TALKBACK_NOT_SUPPORTED = -20001,
        }

        #region 回调方法
        /// <summary>
        /// Handler type for NP_NET_SubscribeEvent, which stays active until
        /// NP_NET_CancelEventSubscription. Hold the delegate instance in a field for that whole
        /// time. The marshaler keeps nothing alive once the subscribe call returns, and after a
        /// collection the library would call into a freed thunk and crash the process. userHD names
        /// the session, so one handler can serve several logins. happenTime arrives as text here,
        /// unlike the long in CallBack_OnEventEx.
        /// </summary>
        public delegate void CallBack_OnEvent(int userParam, int userHD, string happenTime, string objName, string objInfo, NPNetEventType eventType, int status);
        /// <summary>
        /// Handler type for NP_NET_SubscribeEvent2, ended by NP_NET_CancelEventSubscription2. This
        /// pair is separate from the plain and Ex subscriptions, so each kind must be cancelled by
        /// its own call. The same lifetime rule applies: keep the delegate referenced until the
        /// cancel returns. Parameters marshal by position, not by name, so their order must follow
        /// the native signature even where it differs from the sibling event delegates.
        /// </summary>
        public delegate void CallBack_OnEvent2(int ueserParam, int userHD, string objName, IntPtr data, int datalen);
        /// <summary>
        /// Handler type for NP_NET_SubscribeEventEx, which filters by an object-name string and an
        /// NPNetEventType and is ended by NP_NET_CancelEventSubscriptionEx. Here happenTime is a
        /// 64-bit long rather than text. That subscribe call also takes userParam before the
        /// callback, the reverse of NP_NET_SubscribeEvent, so arguments cannot be copied across
        /// between the two. Keep the instance referenced until the cancel call, for the same
        /// collection reason as CallBack_OnEvent.
        /// </summary>
        public delegate void CallBack_OnEventEx(int userParam, int userHD, string objName, NPNetEventType eventType, long happenTime, int data, int datalen);
        /// <summary>
        /// Receives online-user fields for NP_NET_GetOnlineUsers: name, domain, authServe, rank,
        /// role, userLocal and a numeric level, with userParam echoed back. Each string is an ANSI
        /// copy turned into a fresh managed string, so non-ASCII names decode through the system
        /// code page. The void return gives the handler no way to stop the listing early, unlike
        /// the bool-returning list delegates. Keep the instance referenced at least until
        /// NP_NET_GetOnlineUsers returns.
        /// </summary>
        public delegate void CallBack_OnGetOnlineUsers(int userParam, string userName, string userDomain, string authServe, string rank, string role, string userLocal, int level);
        /// <summary>
        /// Used by NP_NET_GetTagNames, which also reports the total through nameCount. Here
        /// userParam is the last parameter, while most other delegates put it first. Marshaling is
        /// positional, so reordering this to match the others would hand the tag name to an int and
        /// break every call. Comparing the number of names the handler collects with nameCount is a
        /// simple consistency check.
        /// </summary>
        public delegate void CallBack_OnGetTagNames(string tagName, int userParam);
        /// <summary>
        /// Result handler for NP_NET_GetTransferStatus, reporting transfer state as six text fields
        /// (source, target, users, trunkin, trunkout and gateway) plus the echoed userParam. Each
        /// string reaches managed code as a new managed string built from the native text, so it
        /// can be stored past the callback without touching native memory. The parameter order is
        /// positional and must match the native signature.
        /// </summary>
        public delegate void CallBack_OnGetTransferStatus(int userParam, string source, string target, string users, string trunkin, string trunkout, string gateway);
        /// <summary>
        /// Per-object handler for NP_NET_ListObjects, which also writes the total into count.
        /// userParam is a string here and on NP_NET_ListObjects, not an int as elsewhere, so the
        /// two declarations must change together. That text goes out as an ANSI copy and comes back
        /// as a fresh managed string. objInfo matches the objInfo input of NP_NET_InfoParseKeyValue
        /// and NP_NET_InfoParseIntKeyValue, which pull single keys out of such text. The bool
        /// result returns to the library as a 4-byte Win32 BOOL.
        /// </summary>
        public delegate bool CallBack_OnListObj(string userParam, int userHD, NPNetObjectType objType, string objName, string objInfo);
        /// <summary>
        /// Segment handler shared by NP_NET_QueryRecord, NP_NET_QueryRecordExp and
        /// NP_NET_QueryProtectionRecord. Each call carries avPath plus beginTime and endTime as
        /// strings. Those values can be passed straight to NP_NET_ProtectRecord,
        /// NP_NET_UnprotectRecord or the playback and download starts, which also take avPath and
        /// string times. The bool result marshals as a 4-byte BOOL, and the parameter order must
        /// match the native signature exactly.
        /// </summary>
        public delegate bool CallBack_OnListSegments(int userParam, int userHD, string avPath, string beginTime, string endTime);
        /// <summary>
        /// Variant used only by NP_NET_QueryRecordEx, adding a segType int to each segment. A
        /// CallBack_OnListSegments instance cannot be passed where this type is expected, even
        /// though the leading parameters match, because C# never converts between distinct delegate
        /// types. The handler must be written, or wrapped, for this exact signature.
        /// </summary>
        public delegate bool CallBack_OnListSegmentsEx(int userParam, int userHD, string avPath, string beginTime, string endTime, int segType);
        /// <summary>
        /// Log-entry handler for NP_NET_QueryLog, with logType, the entry text and userParam last.
        /// NP_NET_QueryLog writes isEnd, and its doc says false means call again. Collecting a full
        /// result is therefore a loop: call, let this handler gather entries, and stop once isEnd
        /// comes back true. The same delegate instance can be passed on every round, and it must
        /// stay referenced across all of them.
        /// </summary>
        public delegate bool CallBack_OnQueryLog(NPNetLogType logType, string logInfo, int userParam);
        /// <summary>
        /// Record handler for NP_NET_QueryTag, where tagInfo is one text record and userParam comes
        /// last. NP_NET_QueryTag's isEnd is documented with the opposite sense to
        /// NP_NET_QueryLog's: there, true means more records remain and another call is needed. A
        /// paging loop written for logs cannot serve tags without flipping that test. For example,
        /// keep calling while isEnd is true and stop when it turns false.
        /// </summary>
        public delegate bool CallBack_OnQueryTag(string tagInfo, int userParam);
        /// <summary>
        /// Status handler passed as fnMsg to NP_NET_StartPlaybackStream, NP_NET_StartDownloadStream
        /// and their Ex and Exp forms. streamHD is the handle those calls write out, so one handler
        /// can tell concurrent playback and download sessions apart. Keep the delegate referenced
        /// until the matching stop call, such as NP_NET_StopPlaybackStream or
        /// NP_NET_StopDownloadStream, has returned.
        /// </summary>
        public delegate void CallBack_OnStreamMsg(int userParam, int streamHD, int flag);
        /// <summary>
        /// Stream-loss handler passed as fnRobbed to every live, playback and download start.
        /// robUser and robNode arrive as text naming who took the stream. streamHD lets one shared
        /// handler find which of several open streams was lost, so callers usually key their
        /// per-stream state by that handle. The delegate must stay referenced for as long as any of
        /// those streams is open.
        /// </summary>
        public delegate void CallBack_OnStreamRobbed(int userParam, int streamHD, string robUser, string robNode);
        /// <summary>
        /// Registered through NP_NET_SetTransferRobbedCallBack, which takes a userHD and not a
        /// transfer. One registration therefore covers every transfer on that session. target is
        /// what identifies which transfer begun by NP_NET_StartTransfer was cut, and robUser and
        /// robNode arrive as text. The delegate must outlive every transfer on the session, since
        /// its registration is not tied to any single start call.
        /// </summary>
        public delegate void CallBack_OnTransferRobbed(int userParam, int userHD, string target, string robUser, string robNode);
        /// <summary>
        /// Handler type passed only to NP_NET_StartBroadcast as fnCallBack. That call writes out an
        /// audioHD, while this delegate's second parameter is named streamHD. objName, user and
        /// level come in as text and int values, and userParam is the value given to
        /// NP_NET_StartBroadcast. Keep the delegate referenced until NP_NET_StopBroadcast on that
        /// audioHD has returned.
        /// </summary>
        public delegate void CallBack_fnGrab(int userParam, int streamHD, string objName, string user, int level);
        /// <summary>
        /// Data sink for NP_NET_StartStream, NP_NET_StartStreamByAsync, the playback starts, the
        /// non-Ex download starts, NP_NET_StartAudio and NP_NET_StartTalkBack. data is an unmanaged
        /// pointer to dataLen bytes, so reading means copying: for dataLen 1400, allocate
        /// byte[1400] and call Marshal.Copy(data, buf, 0, 1400). Use dataLen rather than looking
        /// for a terminator, since media payloads can contain zero bytes. Keep the delegate
        /// referenced until the matching stop call, because calls can arrive until then.
        /// </summary>
        public delegate void Callback_OnStreamData(int userParam, int streamHD, IntPtr data, int dataLen);
        /// <summary>
        /// Used only by NP_NET_StartDownloadStreamEx. It needs the same pointer-and-length copying
        /// as Callback_OnStreamData, plus packageSeriNum, a 64-bit package number. That start call
        /// takes Int64 beginThisPackage and beginNextPackage, so keeping the last packageSeriNum
        /// seen supplies values of the same type for a later start. A Callback_OnStreamData handler
        /// cannot be passed here, because the two delegate types are distinct.
        /// </summary>
        public delegate void Callback_OnStreamDataEx(int userParam, int streamHD, IntPtr data, int dataLen, Int64 packageSeriNum);
        #endregion

        /// <summary>
        /// Must be const, because DllImport arguments have to be compile-time constants. Every
        /// import shares this one path, so relocating the DLL needs only this edit. The DLL loads
        /// on the first call to any import rather than at startup, so a wrong path shows up at that
        /// call as DllNotFoundException. A DLL whose bitness differs from the process shows up
        /// there as BadImageFormatException. The path is relative, so where it resolves depends on
        /// the process's search and current directory, not only the executable's folder.
        /// </summary>
        const string libPath = @".\PVGSDK\np_netsdk.dll";

        #region 初始化
        /// <summary>
        /// sdk获取版本
        /// </summary>
        /// <param name="infoBuf">返回的版本号</param>
        /// <param name="len">缓冲区长度</param>
        /// <param name="realLen">数据的真实长度</param>
        [DllImport(libPath)]
        public static extern int NP_NET_GetSDK_Version(StringBuilder infoBuf, int len, out int realLen);
        /// <summary>
        /// 网络通讯组件加载时，必须初始化。
        /// </summary>
        [DllImport(libPath)]
        public static extern int NP_NET_Init();

        /// <summary>
        /// 网络通讯组件卸载时，必须反初始化。
        /// </summary>
        [DllImport(libPath)]
        public static extern int NP_NET_Cleanup();
        #endregion

        #region 操作用户

        /// <summary>
        /// 同NP_NET_LoginEx。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="ipOrHost">登录主服务器IP</param>
        /// <param name="port">端口,使用值为80的端口</param>
        /// <param name="userName">用户名</param>
        /// <param name="passwd">用户密码</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_Login(out int userHD, string ipOrHost, int port, string userName, string passwd);

        /// <summary>
        /// 同NP_NET_LoginByFingerModel。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="ipOrHost">登录主服务器IP</param>
        /// <param name="port">端口,使用值为80的端口</param>
        /// <param name="domain">用户域名</param>
        /// <param name="img">指纹数据缓冲区</param>
        /// <param name="len">缓冲区长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_LoginByFingerModel(out int userHD, string ipOrHost, int port, string domain, byte[] img, int len);

        /// <summary>
        /// 获取一个登录时使用的代理令牌。
        /// </summary>
        /// <param name="ipOrHost">对端的IP或域名</param>
        /// <param name="port">端口,使用值为80的端口</param>
        /// <param name="userName">用户名</param>
        /// <param name="passwd">用户密码</param>
        /// <param name="infoBuf">用于返回的令牌的缓冲区, 如果缓冲区长度不够，SDK将自动分配缓冲区。</param>
        /// <param name="len">缓冲区长度</param>
        /// <param name="realLen">数据的真实长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetTicket(string ipOrHost, int port, string userName, string passwd, byte[] infoBuf, int len, out int realLen);

        /// <summary>
        /// 使用Ticket登录NP服务器。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="ipOrHost">对端的IP或域名</param>
        /// <param name="port">端口,使用值为80的端口</param>
        /// <param name="ticket">由NP_NET_GetTicket获得的有效令牌</param>
        /// <param name="len">令牌长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
         [DllImport(libPath)]
        public static extern int NP_NET_LoginByTicket(out int userHD, string ipOrHost, int port, byte[] ticket, int len);

        /// <summary>
        /// 用户退出登录NP。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_Logout(int userHD);
        #endregion

        #region 基本信息

        /// <summary>
        ///  获取服务器型号。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="serverName">对端服务器名称（如果为空字符串，则是主控服务器。现阶段只取主控服务器）</param>
        /// <param name="infoBuf">用于返回服务器型号的缓冲区</param>
        /// <param name="len">缓冲区长度</param>
        /// <param name="realLen">数据的真实长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetServerTitle(int userHD, string serverName, StringBuilder infoBuf, int len, out int realLen);

        /// <summary>
        /// 获取连接的NP服务器名。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="infoBuf">用于返回服务器名称的缓冲区</param>
        /// <param name="len">缓冲区长度</param>
        /// <param name="realLen">数据的真实长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetServerName(int userHD, StringBuilder infoBuf, int len, out int realLen);

        /// <summary>
        /// 服务器是否在线。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="connect">判断结果，true为连接，false为非连接</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_IsConnected(int userHD, out bool connect);
        #endregion

        #region V2.0

        #region 时间设置
        /// <summary>
        /// 获取服务器当前时间。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="dateTime">数据缓冲区，存放时间日期信息</param>
        /// <param name="len">缓冲区长度</param>
        /// <param name="realLen">数据的真实长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetServerTime(int userHD, StringBuilder dateTime, int len, out int realLen);

        /// <summary>
        /// 设置服务器当前的时间日期。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="dateTime">设置的时间日期</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetServerTime(int userHD, string dateTime);

        /// <summary>
        /// 同步某个设备的系统时间为当前NP服务端的系统时间。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="serName">服务器名</param>
        /// <param name="hostName">需同步时间的设备主机名称</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SyncDeviceTime(IntPtr userHD, string serName, string hostName);
        #endregion

        #region 通用信息设置
        /// <summary>
        /// 获取用户附加描述。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="buf">返回附加信息的缓冲区，如果长度不够将重新分配。</param>
        /// <param name="bufLen">传入表示输入缓冲区的长度，返回表示输出缓冲区的实际长度</param>
        /// <param name="dataLen">返回数据的实际长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetUserDescription(int userHD, StringBuilder buf, ref int bufLen, out int dataLen);

        /// <summary>
        /// 获取用户登录所用角色的优先级。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="level">优先级</param>
        [DllImport(libPath)]
        public static extern int NP_NET_GetUserLevel(int userHD, out int level);

        /// <summary>
        /// 获取在线用户列表。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="serName">服务器名（目前为空值）</param>
        /// <param name="fnOnUsers">返回用户列表的回调函数</param>
        /// <param name="userParam">用户自定义参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetOnlineUsers(int userHD, string serName, CallBack_OnGetOnlineUsers fnOnUsers, int userParam);

        /// <summary>
        /// 获取用户预置数据。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="buf">返回数据的缓冲区</param>
        /// <param name="bufLen">输入缓冲区长度</param>
        /// <param name="dataLen">返回数据的真实长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetUserData(int userHD, StringBuilder buf, int bufLen, out int dataLen);

        /// <summary>
        /// 设置用户预置数据。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="data">待设置的数据</param>
        /// <param name="dataLen">数据长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetUserData(int userHD, StringBuilder data, int dataLen);

        /// <summary>
        /// 获取转发状态。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="serName">服务器名（目前为空）</param>
        /// <param name="fnOnStatus">查询结果返回的回调函数</param>
        /// <param name="userParam">用户自定义参数，此参数在获取结果的回调函数中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetTransferStatus(int userHD, string serName, CallBack_OnGetTransferStatus fnOnStatus, int userParam);

        /// <summary>
        /// 获取服务信息。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="serviceType">服务类型</param>
        /// <param name="infoBuf">返回服务信息的缓冲区</param>
        /// <param name="len">输入缓冲区长度</param>
        /// <param name="realLen">返回数据的实际长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetServiceStatus(int userHD, NPNetServiceType serviceType, StringBuilder infoBuf, int len, out int realLen);

        /// <summary>
        /// 获取服务的Ip地址。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="serviceType">服务类型</param>
        /// <param name="buf">返回服务信息的缓冲区</param>
        /// <param name="len">输入缓冲区长度</param>
        /// <param name="realLen">返回数据的实际长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetServiceAddrs(int userHD, NPNetServiceType serviceType, StringBuilder buf, int len, out int realLen);

        /// <summary>
        /// 列出子对象。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="objType">对象类型</param>
        /// <param name="serName">服务名</param>
        /// <param name="count">返回查询到的对象数目</param>
        /// <param name="fnOnListObj">列表返回的回调函数</param>
        /// <param name="userParam">用户自定义参数，此参数在获取结果的回调函数中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_ListObjects(int userHD, NPNetObjectType objType, string serName, out int count, CallBack_OnListObj fnOnListObj, string userParam);
        #endregion

        #region 对象参数设置
        /// <summary>
        /// 增加一个对象。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="objType">对象类型</param>
        /// <param name="parent">父对象</param>
        /// <param name="objInfo">对象的信息，用于修改对象的参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_AddObject(int userHD, NPNetObjectType objType, string parent, string objInfo);

        /// <summary>
        /// 删除一个对象。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="objType">对象类型</param>
        /// <param name="objName">对象名称</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_DelObject(int userHD, NPNetObjectType objType, string objName);

        /// <summary>
        /// 获取节点空间分配。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="buf">用来装返回组织树信息的缓冲区</param>
        /// <param name="bufLen">缓冲区长度</param>
        /// <param name="dataLen">数据的实际长度</param>
        /// <param name="orgCount">组织单位的数量</param>
        /// <param name="pvgCount">编码器的数量</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetOrganization(int userHD, StringBuilder buf, ref int bufLen, out int dataLen, out int orgCount, out int pvgCount);

        /// <summary>
        /// 获取指定对象状态。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="objType">对象类型</param>
        /// <param name="ojbName">对象名</param>
        /// <param name="status">对象状态</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetObjectStatus(int userHD, NPNetObjectType objType, string ojbName, out int status);

        /// <summary>
        /// 得到设备的基本信息。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="ojbName">设备对象名</param>
        /// <param name="buf">Ch相关的信息</param>
        /// <param name="len">Ch相关的信息长度</param>
        /// <param name="realLen">Ch相关的信息实际长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetCameraStatus(int userHD, string ojbName, StringBuilder buf, int len, out int realLen);
        /// <summary>
        /// 设置摄像机优先级
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像资源路径</param>
        /// <param name="level">优先级</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetCameraLevel(int userHD, string avPath, int level);
        #endregion

        #region 硬盘录像操作
        /// <summary>
        /// 开始录像。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartRecord(int userHD, string avPath);

        /// <summary>
        /// 停止录像。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopRecord(int userHD, string avPath);

        /// <summary>
        /// 查询存储的录像信息。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="vodType">录像类型</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <param name="fnOnListSegment">录像查找结果回调函数</param>
        /// <param name="userParam">用户自定义参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_QueryRecord(int userHD, string avPath, short vodType, string beginTime, string endTime, CallBack_OnListSegments fnOnListSegment, int userParam);

        /// <summary>
        /// 查询保存录像(扩展)。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <param name="fnOnListSegment">录像查找结果回调函数</param>
        /// <param name="userParam">用户自定义参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_QueryRecordExp(int userHD, string avPath, string beginTime, string endTime, CallBack_OnListSegments fnOnListSegment, int userParam);

        /// <summary>
        /// 查询保存录像(支持报警录像)。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="vodType">录像类型</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <param name="fnOnListSegment">录像查找结果回调函数</param>
        /// <param name="userParam">用户自定义参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_QueryRecordEx(int userHD, string avPath, short vodType, string beginTime, string endTime, CallBack_OnListSegmentsEx fnOnListSegment, int userParam);

        /// <summary>
        /// 保护录像段。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_ProtectRecord(int userHD, string avPath, string beginTime, string endTime);

        /// <summary>
        /// 取消保护录像。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_UnprotectRecord(int userHD, string avPath, string beginTime, string endTime);

        /// <summary>
        /// 查询保护的录像段。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="fnOnListSegment">录像查找结果回调函数</param>
        /// <param name="userParam">用户自定义参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_QueryProtectionRecord(int userHD, string avPath, CallBack_OnListSegments fnOnListSegment, int userParam);

        /// <summary>
        /// 查询录像状态。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="status">录像状态</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetVodStatus(int userHD, out int status);
        #endregion

        #region 云台控制操作
        /// <summary>
        /// PTZ控制。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="cmd">PTZ控制命令</param>
        /// <param name="param">云台参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_PtzControl(int userHD, string avPath, NPNetPTZCommand cmd, int param);

        /// <summary>
        /// 辅助开关。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="num">辅助开光的编号</param>
        /// <param name="control">开关</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_PtzAuxControl(int userHD, string avPath, int num, bool control);

        /// <summary>
        /// 3D定位能力控制。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="direct">3D定位命令,0－缩小,1－拉近</param>
        /// <param name="x">定位点坐标(百分比)</param>
        /// <param name="y">定位点坐标(百分比)</param>
        /// <param name="w">定位框宽高(百分比)</param>
        /// <param name="h">定位框宽高(百分比)</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_PtzControl3D(int userHD, string avPath, int direct, float x, float y, float w, float h);

        /// <summary>
        /// 云台锁定。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="lockTime">锁定时间,以秒为单位,为０时，表示解除用户绑定</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_PtzLock(int userHD, string avPath, int lockTime);

        /// <summary>
        /// PTZ控制。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像机对象路径</param>
        /// <param name="cmd">PTZ控制命令</param>
        /// <param name="param">云台参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_PtzControlEx(int userHD, string avPath, NPNetPTZCommand cmd, string param);

        /// <summary>
        /// 获取PTZ设置状态。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="camPath">摄像机对象路径</param>
        /// <param name="statusBuf">返回PTZ状态的缓冲区</param>
        /// <param name="bufLen">缓冲区长度</param>
        /// <param name="realLen">返回数据的实际长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetPtzStatus(int userHD, string camPath, StringBuilder statusBuf, int bufLen, out int realLen);
        #endregion

        #region 视频参数操作
        /// <summary>
        /// 摄像头设备复位。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="camPath">摄像机对象路径</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_CameraReset(int userHD, string camPath);

        /// <summary>
        /// 获取摄像头的色彩信息。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="camPath">摄像机对象路径</param>
        /// <param name="brightness">亮度</param>
        /// <param name="contrast">对比度</param>
        /// <param name="saturation">饱和度</param>
        /// <param name="hue">色度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_CameraGetVideoColor(int userHD, string camPath, out int brightness, out int contrast, out int saturation, out int hue);

        /// <summary>
        /// 设置摄像机的色彩信息。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="camPath">摄像机对象路径</param>
        /// <param name="brihtness">亮度</param>
        /// <param name="contrast">对比度</param>
        /// <param name="saturation">饱和度</param>
        /// <param name="hue">色度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_CameraSetVideoColor(int userHD, string camPath, int brihtness, int contrast, int saturation, int hue);

        /// <summary>
        /// 获取摄像头设备视频编码参数。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="camPath">摄像机对象路径</param>
        /// <param name="standard">获取码流格式, 0 为PAL, 1 为NTSC</param>
        /// <param name="frameRate">获取帧率</param>
        /// <param name="width">获取分辨率宽度</param>
        /// <param name="height">获取分辨率高度</param>
        /// <param name="bitRate">获取输出码率</param>
        /// <param name="quality">获取图象质量 1-10 由CIF的１－８或D1的１－１０映射</param>
        /// <param name="iFrameInterval">获取I帧间隔</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_CameraGetVideoEncoder(int userHD, string camPath, out int standard, out int frameRate, out int width, out int height, out int bitRate, out int quality, out int iFrameInterval);

        /// <summary>
        /// 设置摄像头设备视频编码参数。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="camPath">摄像机对象路径</param>
        /// <param name="standard">设置码流格式, 0 为PAL, 1 为NTSC</param>
        /// <param name="frameRate">设置帧率</param>
        /// <param name="width">设置分辨率宽度</param>
        /// <param name="height">设置分辨率高度</param>
        /// <param name="bitRate">设置输出码率</param>
        /// <param name="quality">设置图象质量 1-10 由CIF的１－８或D1的１－１０映射</param>
        /// <param name="iFrameInterval">设置I帧间隔</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_CameraSetVideoEncoder(int userHD, string camPath, int standard, int frameRate, int width, int height, int bitRate, int quality, int iFrameInterval);
        #endregion                       

        #region 事件接收操作
        /// <summary>
        /// 注册WebEvents事件。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="fnOnEvent">事件响应回调函数</param>
        /// <param name="userParam">用户自定义参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SubscribeEvent(int userHD, CallBack_OnEvent fnOnEvent, int userParam);

        /// <summary>
        /// 脚本执行（只加载脚本，不执行）。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="scriptType">脚本类型</param>
        /// <param name="script">脚本内容</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_ExecuteScript(int userHD, string scriptType, string script);

        /// <summary>
        /// 取消WebEvents事件注册。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_CancelEventSubscription(int userHD);

        /// <summary>
        /// 注册EVENT事件(透传)。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="fnOnEvent">事件响应回调函数</param>
        /// <param name="userParam">用户自定义参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SubscribeEvent2(int userHD, CallBack_OnEvent2 fnOnEvent, int userParam);

        /// <summary>
        /// 取消EVENT事件(透传)。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_CancelEventSubscription2(int userHD);

        /// <summary>
        /// 注册配置项改变事件。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="userParam">用户自定义参数</param>
        /// <param name="fnOnEvent">事件响应回调函数</param>
        /// <param name="obiNames">感兴趣的对象列表</param>
        /// <param name="types">感兴趣的事件类型</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SubscribeEventEx(int userHD, int userParam, CallBack_OnEventEx fnOnEvent, string obiNames, NPNetEventType types);

        /// <summary>
        /// 取消配置项改变事件。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_CancelEventSubscriptionEx(int userHD);
        #endregion

        #region 转发操作
        /// <summary>
        /// 开始转发。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="source">原始数据流来源</param>
        /// <param name="target">转发数据流的目标</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartTransfer(int userHD, string source, string target);

        /// <summary>
        /// 停止转发。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="target">转发源</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopTransfer(int userHD, string target);

        /// <summary>
        /// 设置转发被拉断的回调。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="fnRobbed">转发被拉断的回调</param>
        /// <param name="userParam">自定义参数，此参数在回调中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetTransferRobbedCallBack(int userHD, CallBack_OnTransferRobbed fnRobbed, int userParam);
        #endregion

        #region 外网流访问操作
        /// <summary>
        /// 开始码流访问。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="streamHD">存放创建码流访问得到的句柄</param>
        /// <param name="avPath">摄像资源路径</param>
        /// <param name="fnData">回调函数，用于获取由远端服务器送来的音视频码流</param>
        /// <param name="fnRobbed">回调函数，用于获取关于媒体点码流被拉断的事件（例如被其他更高优先级的用户抢占或由于管理关系被删除）</param>
        /// <param name="userParam">自定义参数，由用户填写，此参数在获取事件的回调函数中返回给用户</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartStream(int userHD, out int streamHD, string avPath, Callback_OnStreamData fnData, CallBack_OnStreamRobbed fnRobbed, int userParam);

        /// <summary>
        /// 异步码流访问。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="streamHD">存放创建码流访问得到的句柄</param>
        /// <param name="avPath">摄像资源路径</param>
        /// <param name="fnData">回调函数，用于获取由远端服务器送来的音视频码流</param>
        /// <param name="fnRobbed">回调函数，用于获取关于媒体点码流被拉断的事件（例如被其他更高优先级的用户抢占或由于管理关系被删除）</param>
        /// <param name="userParam">自定义参数，此参数在回调中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartStreamByAsync(int userHD, out int streamHD, string avPath, Callback_OnStreamData fnData, CallBack_OnStreamRobbed fnRobbed, int userParam);

        /// <summary>
        /// 结束码流访问。
        /// </summary>
        /// <param name="streamHD">码流访问的句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopStream(int streamHD);

        /// <summary>
        /// 向服务器发送请求新的I帧的请求。
        /// </summary>
        /// <param name="streamHD">码流访问的句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StreamRequestIFrame(int streamHD);

        /// <summary>
        /// 开始码流回放（仅面向海康设备）。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="streamHD">存放创建码流回放访问得到的句柄</param>
        /// <param name="avPath">摄像资源路径</param>
        /// <param name="vodType">录像类型</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <param name="fnData">回调函数，用于获取由远端服务器送来的音视频码流</param>
        /// <param name="fnRobbed">回调函数，用于获取关于媒体点码流被拉断的事件（例如被其他更高优先级的用户抢占或由于管理关系被删除）</param>
        /// <param name="fnMsg">回放的消息</param>
        /// <param name="userParam">自定义参数，此参数在回调中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartPlaybackStream(int userHD, out int streamHD, string avPath, short vodType, string beginTime, string endTime, Callback_OnStreamData fnData, CallBack_OnStreamRobbed fnRobbed, CallBack_OnStreamMsg fnMsg, int userParam);

        /// <summary>
        /// 开始下载历史码流（仅面向海康设备）。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="streamHD">存放创建码流回放访问得到的句柄</param>
        /// <param name="avPath">摄像资源路径</param>
        /// <param name="vodType">录像类型</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <param name="fnData">回调函数，用于获取由远端服务器送来的音视频码流</param>
        /// <param name="fnRobbed">回调函数，用于获取关于媒体点码流被拉断的事件（例如被其他更高优先级的用户抢占或由于管理关系被删除）</param>
        /// <param name="fnMsg">下载的消息</param>
        /// <param name="userParam">自定义参数，此参数在回调中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartDownloadStream(int userHD, out int streamHD, string avPath, short vodType, string beginTime, string endTime, Callback_OnStreamData fnData, CallBack_OnStreamRobbed fnRobbed, CallBack_OnStreamMsg fnMsg, int userParam);

        /// <summary>
        /// 开始下载历史码流（扩展）。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="streamHD">存放创建码流回放访问得到的句柄</param>
        /// <param name="avPath">摄像资源路径</param>
        /// <param name="vodType">录像类型</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <param name="beginThisPackage">当前PV包起始编号,为0时表从录像开始时间读取数据包，依赖!isRespondCurrentPackageOnly</param>
        /// <param name="beginNextPackage">下一个PV包起始编号,为0时表从录像开始时间读取数据包，依赖!isRespondCurrentPackageOnly</param>
        /// <param name="fnData">回调函数，用于获取由远端服务器送来的音视频码流</param>
        /// <param name="fnRobbed">回调函数，用于获取关于媒体点码流被拉断的事件（例如被其他更高优先级的用户抢占或由于管理关系被删除）</param>
        /// <param name="fnMsg">下载的消息</param>
        /// <param name="userParam">自定义参数，此参数在回调中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartDownloadStreamEx(int userHD, out int streamHD, string avPath, short vodType, string beginTime, string endTime, Int64 beginThisPackage, Int64 beginNextPackage, Callback_OnStreamDataEx fnData, CallBack_OnStreamRobbed fnRobbed, CallBack_OnStreamMsg fnMsg, int userParam);

        /// <summary>
        /// 停止码流回放。
        /// </summary>
        /// <param name="streamHD">码流回放的句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopPlaybackStream(int streamHD);

        /// <summary>
        /// 停止下载。
        /// </summary>
        /// <param name="streamHD">码流回放的句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopDownloadStream(int streamHD);

        /// <summary>
        /// 获取下载进度。
        /// </summary>
        /// <param name="streamHD">码流回放的句柄</param>
        /// <param name="pos">下载的进度(0.0 ~ 1.0)</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetDownloadStreamPos(int streamHD, out Int64 pos);

        /// <summary>
        /// 获取下载进度。
        /// </summary>
        /// <param name="streamHD">码流回放的句柄</param>
        /// <param name="pos">下载的进度(0.0 ~ 1.0)</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetPlaybackStreamPos(int streamHD, out Int64 pos);

        /// <summary>
        /// 设置回放的时间。
        /// </summary>
        /// <param name="streamHD">码流回放的句柄</param>
        /// <param name="pos">回放的时间,格式(time_t/1000)</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetPlaybackStreamPos(int streamHD, Int64 pos);

        /// <summary>
        /// 开始码流回放（仅面向海康设备）。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="streamHD">存放创建码流回放访问得到的句柄</param>
        /// <param name="acPath">摄像资源完整路径,即<avPath,firstFranme></param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <param name="fnData">回调函数，用于获取由远端服务器送来的音视频码流</param>
        /// <param name="fnRobbed">回调函数，用于获取关于媒体点码流被拉断的事件（例如被其他更高优先级的用户抢占或由于管理关系被删除）</param>
        /// <param name="fnMsg">回放的消息</param>
        /// <param name="userParam">自定义参数，此参数在回调中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartPlaybackStreamExp(int userHD, out int streamHD, string acPath, string beginTime, string endTime, Callback_OnStreamData fnData, CallBack_OnStreamRobbed fnRobbed, CallBack_OnStreamMsg fnMsg, int userParam);

        /// <summary>
        /// 停止码流回放（扩展）。
        /// </summary>
        /// <param name="streamHD">开始下载时的流访问的句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopPlaybackStreamExp(int streamHD);

        /// <summary>
        /// 获取回放（扩展）进度。
        /// </summary>
        /// <param name="streamHD">开始下载时的流访问的句柄</param>
        /// <param name="pos">下载的进度(0.0 ~ 1.0)</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetPlaybackStreamExpPos(int streamHD, out Int64 pos);

        /// <summary>
        /// 设置回放（扩展）的位置。
        /// </summary>
        /// <param name="streamHD">开始下载时的流访问的句柄</param>
        /// <param name="pos">新的位置</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetPlaybackStreamExpPos(int streamHD, Int64 pos);

        /// <summary>
        /// 设置下载位置。
        /// </summary>
        /// <param name="streamHD">开始下载时的流访问的句柄</param>
        /// <param name="pos">新的位置</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetDownloadStreamPos(int streamHD, Int64 pos);

        /// <summary>
        /// 开始下载历史码流（扩展）。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="streamHD">存放创建码流回放访问得到的句柄</param>
        /// <param name="avPath">摄像资源路径</param>
        /// <param name="beginTime">录像开始时间</param>
        /// <param name="endTime">录像结束时间</param>
        /// <param name="fnData">回调函数，用于获取由远端服务器送来的音视频码流</param>
        /// <param name="fnRobbed">回调函数，用于获取关于媒体点码流被拉断的事件（例如被其他更高优先级的用户抢占或由于管理关系被删除）</param>
        /// <param name="fnMsg">下载的消息</param>
        /// <param name="userParam">自定义参数，此参数在回调中返回</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartDownloadStreamExp(int userHD, out int streamHD, string avPath, string beginTime, string endTime, Callback_OnStreamData fnData, CallBack_OnStreamRobbed fnRobbed, CallBack_OnStreamMsg fnMsg, int userParam);

        /// <summary>
        /// 停止下载。
        /// </summary>
        /// <param name="streamHD">开始下载时的流访问的句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopDownloadStreamExp(int streamHD);

        /// <summary>
        /// 获取下载进度。
        /// </summary>
        /// <param name="streamHD">开始下载时的流访问的句柄</param>
        /// <param name="pos">下载的进度(0.0 ~ 1.0)</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetDownloadStreamExpPos(int streamHD, out Int64 pos);

        /// <summary>
        /// 设置回放（扩展）的位置。
        /// </summary>
        /// <param name="streamHD">开始下载时的流访问的句柄</param>
        /// <param name="pos">新的位置</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetDownloadStreamExpPos(int streamHD, Int64 pos);

        /// <summary>
        /// 设置回放（历史码流与录像）时的速度。
        /// </summary>
        /// <param name="streamHD">开始下载时的流访问的句柄</param>
        /// <param name="speed">速度正常速度为１.０</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetPlaybackSpeed(int streamHD, double speed);
        #endregion

        #region 日志操作
        /// <summary>
        /// 插入日志。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="logType">日志类型</param>
        /// <param name="info">插入的日志内容</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InsertLog(int userHD, NPNetLogType logType, string info);
        /// <summary>
        /// 查询日志。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="logType">日志类型</param>
        /// <param name="isEnd">是否结束 false:继续调用接口  true:结束</param>
        /// <param name="queryInfo">查询条件信息</param>
        /// <param name="fnQueryLog">得到的日志信息缓冲区</param>
        /// <param name="userParam">用户自定义参数,用于用户区分多次查询调用</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_QueryLog(int userHD, NPNetLogType logType, out bool isEnd, string queryInfo, CallBack_OnQueryLog fnQueryLog, int userParam);
        #endregion

        #region 标签操作
        /// <summary>
        /// 得到资料标签名。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="nameCount">返回获取到的标签数目</param>
        /// <param name="fnOnNames">得到标签名的回调</param>
        /// <param name="userParam">返回传入的此参数值</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetTagNames(int userHD, out int nameCount, CallBack_OnGetTagNames fnOnNames, int userParam);

        /// <summary>
        /// 资料标签名修改。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="oldTagName">原始标签名</param>
        /// <param name="newTagName">要修改为的资料空间标签名</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_ModifyTagName(int userHD, string oldTagName, string newTagName);

        /// <summary>
        /// 得到ptz的信息。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像资源路径，为空表示不检查tagId的正确性，避免不一致的数据约束</param>
        /// <param name="bufInfo">得到的当前ptz的位置信息,角度为弧度角度－90°只能取(-1.570796)弧度,90°（１.５７０７９６）</param>
        /// <param name="len">输入缓冲区的长度</param>
        /// <param name="realLen">返回实际的长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_GetPtzInfo(int userHD, string avPath, StringBuilder bufInfo, int len, out int realLen);

        /// <summary>
        /// 保存ptz信息随tag一起。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="avPath">摄像资源路径</param>
        /// <param name="ptzinfo">保存ptz的角度 单位：弧度   其中-90°对应的弧度角度为-1.570796弧度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetPtzInfo(int userHD, string avPath, NPNetPTZPos ptzinfo);

        /// <summary>
        /// 增加一个tag。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="tagName">资料标签</param>
        /// <param name="tagTime">资料打标签时间,格式：time_t/1000，如果为空，服务器以自己GetTickCount打标签</param>
        /// <param name="channelName">被打标签的对象, 摄像头节点,指出级别权限
        ///     注：1.摄像头节点需按照摄像头节点路径扩散至根节点,如"root/IP SERVER_8/1/2/10/CAM-123"
        ///         2.目前对摄像头节点的权限控制实现是这样的：需要横向控制摄像头节点权限时，需在需要横向控制的节点路径下新建一个文件夹，然后将摄像头节点存放于刚新建的文件夹中。
        ///           具体实现：在摄像头节点存放最后一个文件夹下，新建一个文件夹(Documents)，然后将摄像头节点直接存放在Documents目录下。
        /// </param>
        /// <param name="description">设置描述信息</param>
        /// <param name="tagType">资料类型,目前系统中所规定资料标签类型的全部如下：
        ///             自定义标记		TAG_BM_USERDEF		1
        ///             自动标记		TAG_BM_AUTO			2
        ///             文件标记		TAG_BM_FILE			3
        ///             文本批注		TAG_BM_TEXT			4
        ///             图像批注		TAG_BM_IMAGE		5
        ///             文件批注		TAG_BM_REPLAYFILE   6
        /// </param>
        /// <param name="level">权限等级 1~8，值越大，优先级越高，管理员拥有最高的优先级，级别低的角色只能看到级别相同或优先级高的标签</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_AddTag(int userHD, string tagName, string tagTime, string channelName, string description, int tagType, int level);

        /// <summary>
        /// tag查询。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="condition">查询条件,为空时则表示查询所有</param>
        /// <param name="recordCount">返回：符合条件的标签记录数量</param>
        /// <param name="isEnd">返回：是否查询完毕,完毕false  未完毕true 未完毕则应该再次调用本函数进行查看</param>
        /// <param name="fnOnQueryTag">返回得到的查询结果回调函数</param>
        /// <param name="userParam">参数 传入的用户参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_QueryTag(int userHD, string condition, out int recordCount, out bool isEnd, CallBack_OnQueryTag fnOnQueryTag, int userParam);

        /// <summary>
        /// tag删除。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="tagIdArray">删除的标签的ID</param>
        /// <param name="arrayLen">要删除的tag数目不规定一次删除的记录上限 建议每次为100条</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_DeleteTags(int userHD, long[] tagIdArray, int arrayLen);

        /// <summary>
        /// tag修改。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="tagId">修改的标签ID</param>
        /// <param name="tagName">修改之后的资料标签</param>
        /// <param name="description">修改之后的描述信息</param>
        /// <param name="level">权限等级 1~8，值越大，优先级越高，管理员拥有最高的优先级，级别低的角色只能看到级别相同或优先级高的标签</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_ModifyTag(int userHD, long tagId, string tagName, string description, int level);
        #endregion

        #region 构建IP组织结构信息
        /// <summary>
        /// 提取组织节点信息。
        /// </summary>
        /// <param name="info">输入的组织信息</param>
        /// <param name="type">输入提取类型， 0xFFC1-组织-域名/名称;0xFFC2-组织-描述 等信息
        ///                                 0xFFC3-编码器-就是组织单元下的AV对象setName-AVPath;0xFFC4-编码器-频道内则表示AV对象的名称
        /// </param>
        /// <param name="index">提取第多少个数据</param>
        /// <param name="key">文本名称,用于检查index是否合法</param>
        /// <param name="valueBuf">用于保存提取的信息的缓冲区</param>
        /// <param name="len">传入表示输入缓冲区的长度</param>
        /// <param name="realLen">返回表示输出缓冲区的实际长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_ParseOrganizationInfo(string info, int type, int index, string key, StringBuilder valueBuf, int len, out int realLen);

        /// <summary>
        /// 获取文本类型的KeyValue。
        /// </summary>
        /// <param name="objInfo">节点所携带的信息</param>
        /// <param name="key">关键词</param>
        /// <param name="valueBuf">关键词对应的值</param>
        /// <param name="len">传入表示输入缓冲区的长度</param>
        /// <param name="realLen">返回表示输出缓冲区的实际长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InfoParseKeyValue(string objInfo, string key, StringBuilder valueBuf, int len, out int realLen);

        /// <summary>
        /// 获取整型类型的KeyValue。
        /// </summary>
        /// <param name="objInfo">节点所携带的信息</param>
        /// <param name="key">关键词</param>
        /// <param name="value">关键词对应的值</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InfoParseIntKeyValue(string objInfo, string key, out int value);

        /// <summary>
        /// 创建组织单元信息句柄。
        /// </summary>
        /// <param name="helpHD">返回信息句柄句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InfoHelperCreate(out int helpHD);

        /// <summary>
        /// 增加一个文本类型关键字。
        /// </summary>
        /// <param name="helpHD">句柄</param>
        /// <param name="key">关键词</param>
        /// <param name="value">关键语</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InfoHelperAddKeyValue(int helpHD, string key, string value);

        /// <summary>
        /// 增加一个整型关键字。
        /// </summary>
        /// <param name="helpHD">句柄</param>
        /// <param name="key">KEY</param>
        /// <param name="value">Value</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InfoHelperAddIntKeyValue(int helpHD, string key, int value);

        /// <summary>
        /// 获取buffer。
        /// </summary>
        /// <param name="helpHD">句柄</param>
        /// <param name="buf">要获取 的指针</param>
        /// <param name="bufLen">长度</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InfoHelperGetData(int helpHD, out IntPtr buf, out int bufLen);

        /// <summary>
        /// 释放句柄。
        /// </summary>
        /// <param name="helpHD">句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InfoHelperRelease(int helpHD);
        #endregion

        #region 回放控制
        /// <summary>
        /// 设置回放的模式。
        /// </summary>
        /// <param name="streamHD">流访问的句柄</param>
        /// <param name="mode">０为录像（强制刷新）；１为码流（码流缓冲与平滑）；２为下载</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_SetPlaybackMode(int streamHD, int mode);
        #endregion

        #region 语音操作

        /// <summary>
        /// 开始对讲(开始接收音频数据)。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="audioHD">音频句柄</param>
        /// <param name="audioPath">音频对象路径</param>
        /// <param name="nData">数据接收回调</param>
        /// <param name="userParam">用户参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartAudio(int userHD, out int audioHD, string audioPath, Callback_OnStreamData nData, int userParam);

        /// <summary>
        /// 发送录音到media(流入音频数据)。
        /// </summary>
        /// <param name="audioHD">音频句柄</param>
        /// <param name="channels">通道</param>
        /// <param name="bitsPerSample">位采样</param>
        /// <param name="samplesPerSec">采样率</param>
        /// <param name="buf">录制数据</param>
        /// <param name="size">数据大小</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_InputAudioData(int audioHD, int channels, int bitsPerSample, int samplesPerSec, IntPtr buf, int size);

        /// <summary>
        /// 停止对讲(停止接收音频数据)。
        /// </summary>
        /// <param name="audioHD">音频句柄</param>
        [DllImport(libPath)]
        public static extern int NP_NET_StopAudio(int audioHD);

        /// <summary>
        /// 开始广播(开始发送音频数据)。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="audioHD">音频句柄</param>
        /// <param name="audioPath">音频对象路径</param>
        /// <param name="fnCallBack">抓取数据缓冲区</param>
        /// <param name="userParam">抓取数据的用户参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartBroadcast(int userHD, out int audioHD, string audioPath, CallBack_fnGrab fnCallBack, int userParam);

        /// <summary>
        /// 停止广播(停止发送音频数据)。
        /// </summary>
        /// <param name="audioHD">音频句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopBroadcast(int audioHD);

        /// <summary>
        /// 开始对讲语音采集(仅支持单向窄带音频)。
        /// </summary>
        /// <param name="userHD">用户通讯句柄</param>
        /// <param name="audioHD">音频句柄</param>
        /// <param name="audioPath">音频对象路径</param>
        /// <param name="fnData">数据接收回调</param>
        /// <param name="userParam">用户参数</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StartTalkBack(int userHD, out int audioHD, string audioPath, Callback_OnStreamData fnData, int userParam);

        /// <summary>
        /// 停止对讲语音采集。
        /// </summary>
        /// <param name="audioHD">音频句柄</param>
        /// <returns>返回NPNetErrorCode类型</returns>
        [DllImport(libPath)]
        public static extern int NP_NET_StopTalkBack(int audioHD);
        #endregion
        #endregion
    }
}
