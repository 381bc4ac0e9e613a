/*
 * Builds and keeps up to date an in-memory tree of entities for one logged-in server, using the
 * NP_NetSDK native calls. InitEntitys first flags every known entity as deleted and makes sure a
 * root exists. It then optionally loads organization groups, and enumerates each object type
 * through NP_NET_ListObjects, whose callback OnPVGCallback creates or refreshes entities and
 * un-flags the ones it sees. Every lookup and update shares one key scheme in _entityDic: the
 * handle string "objName@serverIP", with "&orgID" appended in ORG mode. After enumeration, empty
 * server nodes are pruned and entities still flagged deleted are collected. Separately,
 * UpdateState runs a background thread that polls the online status of EncoderList in chunks, and
 * a transfer-status callback gathers occupied channel targets.
 */
using ValroRio.Log;
using Newtonsoft.Json;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Text.RegularExpressions;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// PVG(48间,init)内部实体是以PVG为基础构建。为了符合目录挂载,参考认证服务
    /// </summary>
    [Serializable]
    public class MEntityAssist : MIEntityAssist
    {
        //服务器列表
        private const string _tempEntityName = "服务器列表";
        /// <summary>
        /// 按SDK主机名(node)展开话路的委托
        /// </summary>
        private NP_NetSDK.CallBack_OnListObj _onCallBackOnListObj;
        /// <summary>
        /// The delegates handed to NP_NetSDK are kept in fields, so the same instances stay
        /// referenced for as long as native code may call back into them.
        /// </summary>
        private NP_NetSDK.CallBack_OnGetTransferStatus _onGetTransferStatus;
        /// <summary>
        /// Every entity known to this assistant, keyed by HandleString. The server root is keyed by
        /// the login server IP and the synthetic PVG top node by "tempEntity". Organization groups
        /// use their org id, and devices and channels use "objName@ip", plus "&amp;orgID" in ORG
        /// mode.
        /// </summary>
        private readonly Dictionary<string, MIEntity> _entityDic;
        /// <summary>
        /// Entities that were still flagged IsDelete at the end of the previous
        /// FindAllDeleteEntity; the next run sets their IsUpdate to true again before refilling
        /// this map.
        /// </summary>
        private Dictionary<string, MIEntity> _lastEntitysDic;
        /// <summary>
        /// key={PVG服务器IP}
        /// </summary>
        private readonly Dictionary<string, string> _orgPVGInfoDic;
        /// <summary>
        /// Target names added by GetTransferStatus_CallBack under the obj lock; the
        /// PVGOccupyedChannel getter clears it before each query.
        /// </summary>
        private List<string> _PVGOccupyedChannel;
        /// <summary>
        /// Set by InitEntitys; GetHandleString, OnPVGCallback and the group builders all branch on
        /// it, so it must be set before enumeration starts.
        /// </summary>
        private EntityTreeTypes _treeType;
        /// <summary>
        /// 不需要反序列化的变量
        /// </summary>
        private readonly List<string> _existGateWay;
        /// <summary>
        /// Child assistants created by GetPVGIHostDevice, one for each PVGIHost server logged into
        /// successfully; InitPVGIHostDevice merges their DeviceList into this one.
        /// </summary>
        private readonly List<MIEntityAssist> _entityAList;
        /// <summary>
        /// Only set by the two-argument constructor; when it is non-null, IsDhasLoop checks its
        /// PVGIHostServerList before anything else.
        /// </summary>
        private readonly MServer _parentS;
        /// <summary>
        /// Maps "Host@addrPrefix", where the prefix is the part of Addr before '#', to the first
        /// stream entity seen for that key; IsSubFlowEntity uses it to pair main and sub streams.
        /// </summary>
        private readonly Dictionary<string, MIEntity> _mainSubFLowDic;
        private MIEntity _rootEntity;
        private Thread _controlEntityState;
        private MIServer hostServer;
        private ORGNodeMountModels mountModel;
        private List<MIEntity> encoderList;
        private List<MIEntity> deviceList;
        /// <summary>
        /// UpdateEntitysState的时间间隔单元
        /// </summary>
        private static int UPDATE_UNIT = 5000;

        #region 属性
        public Dictionary<string, string> orgPVGInfoDic { get { return _orgPVGInfoDic; } }
        public List<string> PVGOccupyedChannel 
        {
            // Returns the same list instance each time, after clearing it and asking the SDK for
            // transfer status. Any caller holding an earlier reference therefore sees its contents
            // replaced.
            get 
            {
                //只需要清空 _PVGOccupyedChannel 列表即可
                _PVGOccupyedChannel.Clear();
                GetTransferStatus();
                return _PVGOccupyedChannel; 
            } 
        }
        public EntityTreeTypes TreeType { get { return _treeType; } }
        #endregion
        /// <summary>
        /// Static, so it is shared by every MEntityAssist instance. It maps the part of a
        /// HandleString before the first '@' or '&amp;' to an '@'-joined list of the parts that
        /// followed. ClearData on any instance empties it for all of them.
        /// </summary>
        private static Dictionary<string, string> DhasLoop = new Dictionary<string, string>();
        /// <summary>
        /// 锁定，避免数据出错
        /// </summary>
        private object obj = new object();
        /// <summary>
        /// 为了兼容老版本说保留原来构造方法
        /// </summary>
        /// <param name="server"></param>
        public MEntityAssist(MIServer server)
        {
            // All collections are created here, so every method can assume they are non-null;
            // _parentS stays null unless the two-argument constructor is used.
            HostServer = server;
            _entityDic = new Dictionary<string, MIEntity>();
            _orgPVGInfoDic = new Dictionary<string, string>();
            _entityAList = new List<MIEntityAssist>();
            _existGateWay = new List<string>();
            EncoderList = new List<MIEntity>();
            DeviceList = new List<MIEntity>();
            _lastEntitysDic = new Dictionary<string, MIEntity>();
            _PVGOccupyedChannel = new List<string>();
            _mainSubFLowDic = new Dictionary<string, MIEntity>();
        }

        /// <summary>
        /// IPVGIHost 主机列表初始化目录用
        /// </summary>
        /// <param name="parentS"></param>
        public MEntityAssist(MIServer server, MServer parentS) : this(server)
        {
            _parentS = parentS;
        }
        #region 【接口-字段】
        /// <summary>
        /// AssitEntityStruct所绑定的服务器实例
        /// </summary>
        public MIServer HostServer { get => hostServer; set => hostServer = value; }
        /// <summary>
        /// 根节点
        /// </summary>
        public MIEntity RootEntity
        {
            get
            {
                // Reading RootEntity is not a plain getter. If no root exists yet, InitRootNode
                // queries the server title over the SDK, and on SDK failure the result is still
                // null.
                InitRootNode();
                return _rootEntity;
            }
            set
            {
                _rootEntity = value;
            }
        }
        /// <summary>
        /// 组织结构的挂载方式(根据挂载的PVG服务器IP)
        /// </summary>
        public ORGNodeMountModels MountModel { get => mountModel; set => mountModel = value; }
        /// <summary>
        /// 设备列表数据(编码器)
        /// </summary>
        public List<MIEntity> EncoderList { get => encoderList; set => encoderList = value; }
        /// <summary>
        /// 视频设备列表
        /// </summary>
        public List<MIEntity> DeviceList { get => deviceList; set => deviceList = value; }
        /// <summary>
        /// 监控手动轮询设备状态方法线程
        /// </summary>
        public Thread ControlEntityState
        {
            get
            {
                return _controlEntityState;
            }
        }
        #endregion

        #region 【接口-方法】
        /// <summary>
        /// 根据不同的目录树结构，构建目录
        /// </summary>
        public bool InitEntitys(EntityTreeTypes treeType)
        {
            // Every entity is marked deleted before enumeration. The callback and the Update*Node
            // helpers set IsDelete to false for every object the server still reports, so those
            // still flagged afterwards are the ones that disappeared.
            foreach (KeyValuePair<string, MIEntity> keyValuePair in _entityDic)
            {
                keyValuePair.Value.IsDelete = true;
            }
            // The RootEntity getter has already tried InitRootNode once; this makes a second
            // attempt before giving up with an error message.
            if (null == RootEntity)
            {
                if (!InitRootNode())
                {
                    ErrorMsgCom.SetErrorStr("创建根节点失败");
                    return false;
                }
            }
            _treeType = treeType;
            if (treeType == EntityTreeTypes.PVG)
            {
                // In PVG mode a synthetic top node is inserted once above the server root, and the
                // old root becomes its child with EntityType Server. Later runs find it by the
                // "tempEntity" key and only clear its delete flag.
                MIEntity tempEntity = null;
                if (!_entityDic.TryGetValue("tempEntity", out tempEntity))
                {
                    tempEntity = new MEntity(_tempEntityName, NPNetObjectType.DEFINERoot, "tempEntity", HostServer);
                    tempEntity.HandleString = "tempEntity";
                    tempEntity.IsDelete = false;
                    _entityDic.Add("tempEntity", tempEntity);
                    var _rootEntityOld = _rootEntity;
                    _rootEntityOld.EntityType = EntityTypes.Server;
                    // From here on _rootEntity is the synthetic node, so NPNET_TYPE_SERVER objects
                    // in OnPVGCallback attach beside the login server node rather than under it.
                    _rootEntity = tempEntity;
                    _rootEntityOld.ParentEntity = tempEntity;
                    _rootEntity.ChildEntitys.Add(_rootEntityOld);
                }
                else
                {
                    tempEntity.IsDelete = false;
                }
            }

            return _treeType == EntityTreeTypes.PVG ? InitEntitysByPVG() : InitEntitysByORG();
        }
        /// <summary>
        /// 刷新工作
        /// </summary>
        public void Refresh()
        {
        }
        /// <summary>
        /// 根据对象名获取句柄字符串
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="serverIP"></param>
        /// <returns></returns>
        public string GetHandleString(string objName, string serverIP = null)
        {
            // Names that contain none of the substrings "av", "ai" or "ao" are returned unchanged
            // and used directly as their own handle string.
            if((!objName.Contains("av")) && (!objName.Contains("ai")) && (!objName.Contains("ao"))) return objName;
            if (string.IsNullOrEmpty(serverIP))
            {
                // The server IP is taken from the text after '@', or from the login IP when there
                // is no '@'. Anything from '&' onward is then cut, so "av/cam@H&G" yields "H".
                serverIP = objName.Contains("@") ?
                    objName.Substring(objName.IndexOf('@') + 1) : 
                    HostServer.LoginInfo.ServerIP;
                //兼容wrapper后添加的IP处理
                if (serverIP.Contains("&")) serverIP = serverIP.Substring(0, serverIP.IndexOf('&'));
            }
            // In PVG mode the handle is just objName@ip. In ORG mode the org id mapped to that IP
            // is appended after '&'. The result is null when the IP is not in _orgPVGInfoDic or
            // the tree type is neither mode.
            string strOut = objName.Contains("@") ? objName : objName + "@" + serverIP;
            if (_treeType == EntityTreeTypes.PVG) return strOut;
            else if (_treeType == EntityTreeTypes.ORG)
            {
                string userParam;
                if (!_orgPVGInfoDic.TryGetValue(serverIP, out userParam)) return null;
                return strOut + "&" + userParam;
            }
            else return null;
        }
        /// <summary>
        /// 根据Pvg Obj获取对应的实体
        /// </summary>
        /// <param name="objName"></param>
        /// <returns></returns>
        public MIEntity GetEntityByObj(string objName)
        {
            // Returns null when GetHandleString returns null, which happens for an unmounted
            // server in ORG mode.
            string handleString = GetHandleString(objName);
            return GetEntityByHandle(handleString);
        }
        /// <summary>
        /// 根据Handle获取指定的实体
        /// </summary>
        /// <param name="handleString"></param>
        /// <returns></returns>
        public MIEntity GetEntityByHandle(string handleString)
        {
            // Dictionary.TryGetValue throws on a null key, so null and empty handles are answered
            // with null here instead.
            if (string.IsNullOrEmpty(handleString)) return null;
            MIEntity entity;
            _entityDic.TryGetValue(handleString, out entity);
            return entity;
        }
        /// <summary>
        /// 根据编码器地址获取指定的实体
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public MIEntity GetEntityByAddr(string addr)
        {
            // List.Find returns the first encoder with an equal Addr, or null when none matches.
            return EncoderList.Find(x => x.Addr == addr);
        }
        /// <summary>
        /// 根据设备ID获取指定的实体
        /// </summary>
        /// <param name="devideid"></param>
        /// <returns></returns>
        public MIEntity GetEntityBydeviceid(string devideid)
        {
            // This is a substring match, not equality: the first encoder whose ObjName contains
            // the given text wins.
            return EncoderList.Find(x => x.ObjName.Contains(devideid));
        }
        #endregion
        #region PVGID（解析后为SDK资源全称）对应实体(会话根节点部分等None对象) 根节点的创建和更新
        /// <summary>
        /// (参考MEntityAssist::InitRootNode)
        /// 根据SDK句柄创建一个会话的根节点,存放在字典中，SDKToEntityDic
        /// </summary>
        /// <returns></returns>
        private bool InitRootNode()
        {

            // Once a root exists, this returns true at once without any SDK call; ClearData resets
            // _rootEntity so that the next call rebuilds it.
            if (null == _rootEntity)
            {
                int nGetTitleLen;
                StringBuilder pTitle = new StringBuilder(256);
                // The title is read into a 256-character buffer. Any nonzero SDK result leaves no
                // root and makes callers such as InitEntitys fail.
                int err = NP_NetSDK.NP_NET_GetServerTitle(HostServer.Handle, "", pTitle, 256, out nGetTitleLen);
                if (err != 0)
                {
                    return false;
                }
                HostServer.Name = pTitle.ToString();
                if (null != _rootEntity)
                {
                    _rootEntity.Name = HostServer.Name;
                    _rootEntity.IsDelete = false;
                }
                else
                {
                    // The root's handle is the login server IP. This is the same key OnPVGCallback
                    // uses to find the parent of NPNET_TYPE_DEVICE objects and CreatePVGChildGroup
                    // uses as its starting parent.
                    _rootEntity = new MEntity(HostServer.Name, NPNetObjectType.DEFINESERVER, HostServer.LoginInfo.ServerIP, HostServer);
                    _rootEntity.HandleString = HostServer.LoginInfo.ServerIP;
                    _rootEntity.ParentEntity = null;
                    _rootEntity.IsDelete = false;
                    _entityDic.Add(_rootEntity.HandleString, _rootEntity);
                }
            }
            return true;
        }
        #endregion

        #region PVG目录树结构
        /// <summary>
        /// (参考FilterTreeStruct::init)
        /// </summary>
        private bool InitEntitysByPVG()
        {
            GlobalManager.DebugLogM.AddLog(LogTypes.Common, LogLevels.Info, DateTime.Now, "按PVG结构构建目录");
            return InitEntitys();
        }
        #endregion

        #region 组织结构挂载和目录树
        /// <summary>
        /// (参考FilterTreeStruct::initORG)
        /// 组织结构初始化工作
        /// </summary>
        private bool InitEntitysByORG()
        {
            GlobalManager.DebugLogM.AddLog(LogTypes.Common, LogLevels.Info, DateTime.Now, "按认证服务组织结构构建目录");
            // Short-circuit evaluation: if the organization cannot be loaded, no objects are
            // enumerated and false is returned.
            return InitOrganization() && InitEntitys();
        }
        /// <summary>
        /// (参考FilterTreeStruct::InitOrganization)
        /// 获取组织结构,并更新字段，注意还有没组织结构的变化
        /// </summary>
        private bool InitOrganization()
        {
            int lengthNeeded = 0;
            // The first call passes a null buffer only to learn the sizes and counts. The value
            // returned in ver, plus 10, becomes the buffer capacity for the second call. An SDK
            // error or zero groups ends initialization.
            int err = NP_NetSDK.NP_NET_GetOrganization(HostServer.Handle, null, ref lengthNeeded, out var ver, out var nGroupCount, out var nPVGCount);
            if (!ErrorHelper.TestErrorNum(err, "") || nGroupCount == 0) return false;
            int iMaxGroup = ver + 10;
            StringBuilder szGroupInfo = new StringBuilder(iMaxGroup);
            err = NP_NetSDK.NP_NET_GetOrganization(HostServer.Handle, szGroupInfo, ref iMaxGroup, out ver, out nGroupCount, out nPVGCount);
            //组织结构:二次解析
            StringBuilder textId = new StringBuilder(128);
            StringBuilder TextTile = new StringBuilder(128);
            StringBuilder parentId = new StringBuilder(128);
            //------------------建立树型-----------
            int i;
            int nMaxBytes;
            // Groups are read from section 1 of the organization text (fields id, title and
            // parentid). A parent is only found if it was already added, so a group listed before
            // its parent is attached to the root instead.
            for (i = 0; i < nGroupCount; i++)
            {
                NP_NetSDK.NP_NET_ParseOrganizationInfo(szGroupInfo.ToString(), 1, i, "id", textId, 128, out nMaxBytes);
                NP_NetSDK.NP_NET_ParseOrganizationInfo(szGroupInfo.ToString(), 1, i, "title", TextTile, 128, out nMaxBytes);
                NP_NetSDK.NP_NET_ParseOrganizationInfo(szGroupInfo.ToString(), 1, i, "parentid", parentId, 128, out nMaxBytes);
                MIEntity parentEntity;
                _entityDic.TryGetValue(parentId.ToString(), out parentEntity);
                //以防挂载到了不支持的对象下面，直接挂载到根下
                if (null == parentEntity) parentEntity = _rootEntity;
                MEntity node = new MEntity(TextTile.ToString(), NPNetObjectType.DEFINEORGGROUP, textId.ToString(), HostServer);
                node.HandleString = textId.ToString();
                // UpdateGroupNode adds the group under its org id, or refreshes the existing node
                // with that id.
                UpdateGroupNode(node, parentEntity);
            }
            //------------------建立PVG对象的组织结构并生成组织结构的字典-----------
            _orgPVGInfoDic.Clear();
            //组织结构:二次解析
            StringBuilder addr = new StringBuilder(128);
            // Section 2 maps each mounted server's addr to its org group id. _orgPVGInfoDic is
            // rebuilt from scratch; a repeated addr is logged as an error and the first mapping is
            // kept.
            for (i = 0; i < nPVGCount; i++)
            {
                NP_NetSDK.NP_NET_ParseOrganizationInfo(szGroupInfo.ToString(), 2, i, "id", textId, 128, out nMaxBytes);
                NP_NetSDK.NP_NET_ParseOrganizationInfo(szGroupInfo.ToString(), 2, i, "addr", addr, 128, out nMaxBytes);
                var strPvgIDOrgGroup = textId.ToString();
                var strPvgIPorPVGName = addr.ToString();
                string tempStr;
                if (_orgPVGInfoDic.TryGetValue(strPvgIPorPVGName, out tempStr))
                {
                    string strErrorMsg = string.Format("PVG服务器（{0}）,重复挂载", strPvgIPorPVGName);
                    GlobalManager.DebugLogM.AddLog(LogTypes.Common, LogLevels.Error, DateTime.Now, strErrorMsg);
                }
                else _orgPVGInfoDic.Add(strPvgIPorPVGName, strPvgIDOrgGroup);
            }
            return true;
        }
        #endregion
        #region 构建目录树结构  InitEntitys     解析device及子节点并赋值 OnPVGCallback
        /// <summary>
        /// 根据组织结构构建目录结构 (参考FilterTreeStruct::Init)
        /// 1）  ListObjects  创建空服务器节点
        /// 2）  FindAllDeleteEntity    找出所有的删除的节点
        /// </summary>
        /// <returns></returns>
        private bool InitEntitys()
        {
            // Enumeration needs a root to hang nodes on; InitEntitys(EntityTreeTypes) ensures one
            // before getting here.
            if (_rootEntity == null) return false;
            // The delegates are created once and reused on every refresh, so the SDK always
            // receives the instances stored in the fields.
            if (_onCallBackOnListObj == null) _onCallBackOnListObj = OnPVGCallback;
            if (_onGetTransferStatus == null) _onGetTransferStatus = GetTransferStatus_CallBack;
            int datalen;
            //FilterTreeStruct.InitEntitys-->CGateList::init() 初始化所有的网关挂载
            string strServerIP = HostServer.LoginInfo.ServerIP;
            // Object types are listed in a fixed order. Devices must come before cameras,
            // monitors, audio and alarm I/O, because those look up their device by host to copy
            // its IPAddress. The login IP is passed as user data and reaches OnPVGCallback as
            // userParam. OnPVGCallback has no case for gateway objects, so this first call creates
            // no entities.
            NP_NetSDK.NP_NET_ListObjects(HostServer.Handle,
                NPNetObjectType.NPNET_TYPE_GATEWAY, strServerIP, out datalen, _onCallBackOnListObj, strServerIP);
            //创建所有PVG服务器节点
            if (_treeType == EntityTreeTypes.PVG)
                NP_NetSDK.NP_NET_ListObjects(HostServer.Handle,
                NPNetObjectType.NPNET_TYPE_SERVER, strServerIP, out datalen, _onCallBackOnListObj, strServerIP);
            //创建所有的设备编码器
            NP_NetSDK.NP_NET_ListObjects(HostServer.Handle,
                NPNetObjectType.NPNET_TYPE_DEVICE, strServerIP, out datalen, _onCallBackOnListObj, strServerIP);
            //创建所有的话路
            NP_NetSDK.NP_NET_ListObjects(HostServer.Handle,
                NPNetObjectType.NPNET_TYPE_CAMERA, strServerIP, out datalen, _onCallBackOnListObj, strServerIP);
            //创建所有的监控点
            NP_NetSDK.NP_NET_ListObjects(HostServer.Handle,
                NPNetObjectType.NPNET_TYPE_MONITOR, strServerIP, out datalen, _onCallBackOnListObj, strServerIP);
            //创建所有的音频节点
            NP_NetSDK.NP_NET_ListObjects(HostServer.Handle,
                NPNetObjectType.NPNET_TYPE_AUDIO, strServerIP, out datalen, _onCallBackOnListObj, strServerIP);
            //创建所有的告警输入节点
            NP_NetSDK.NP_NET_ListObjects(HostServer.Handle,
                NPNetObjectType.NPNET_TYPE_ALARMIN, strServerIP, out datalen, _onCallBackOnListObj, strServerIP);
            //创建所有的告警输出节点
            NP_NetSDK.NP_NET_ListObjects(HostServer.Handle,
                NPNetObjectType.NPNET_TYPE_ALARMOUT, strServerIP, out datalen, _onCallBackOnListObj, strServerIP);
            //删除服务器下面没有相关节点的过滤服务器
            FindEmptyServerNode();
            // This must run after all enumeration, because only then do the IsDelete flags reflect
            // which entities the server no longer reports.
            FindAllDeleteEntity();
            return true;
        }

        /// <summary>
        /// 找到没用服务器的节点
        /// </summary>
        private void FindEmptyServerNode()
        {
            if (_entityDic.Count == 0)
            {
                return;
            }
            List<String> delPath = new List<string>();
            // Server and gateway nodes without children are detached from the tree first. Their
            // keys are collected and removed from _entityDic afterwards, because changing a
            // Dictionary while enumerating it throws.
            foreach (MEntity entity in _entityDic.Values)
            {
                if (entity.EntityType == EntityTypes.Server || entity.EntityType == EntityTypes.GatewayServer)
                {
                    if (entity.ChildEntitys.Count == 0)
                    {
                        if (DelEmptyServerNode(entity.ObjName, RootEntity))
                        {
                            delPath.Add(entity.HandleString);
                        }
                    }
                }
            }
            foreach (var item in delPath)
            {
                _entityDic.Remove(item);
            }
        }
        /// <summary>
        /// FilterTreeStruc DelEmptyServerNode递归删除
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="Root"></param>
        /// <returns></returns>
        public bool DelEmptyServerNode(string objName, MIEntity Root)
        {
            // Depth-first search by ObjName below Root; Root itself is never matched. The method
            // returns right after Remove, so the modified ChildEntitys list is never enumerated
            // again.
            foreach (MIEntity entiity in Root.ChildEntitys)
            {
                if (entiity.ObjName == objName)
                {
                    entiity.ParentEntity.ChildEntitys.Remove(entiity);
                    return true;
                }
                if (entiity.ChildEntitys.Count > 0)
                {
                    if (DelEmptyServerNode(objName, entiity)) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 解析device及子节点并赋值 
        /// </summary>
        /// <param name="userParam"></param>
        /// <param name="userHD"></param>
        /// <param name="objType"></param>
        /// <param name="objName"></param>
        /// <param name="objInfo"></param>
        /// <returns></returns>
        private bool OnPVGCallback(string userParam, int userHD, NPNetObjectType objType, string objName, string objInfo)
        {
            //解析到本地局域网络 时会有子系统暴露出来（前置机服务），记得过滤掉
            if (objName.Contains("av/enc")) return true;
            //挂载方式：  XX/@IP
            string serverIP = objName.Contains("@") ?
                objName.Substring(objName.IndexOf('@') + 1) : userParam;
            // In ORG mode, objects from servers that are not mounted in the organization are
            // ignored entirely.
            if (_treeType == EntityTreeTypes.ORG && !_orgPVGInfoDic.ContainsKey(serverIP)) return true;

            string mountValue;
            // mountValue stays null when the IP is not mounted, which is always the case in PVG
            // mode unless InitOrganization ran earlier.
            _orgPVGInfoDic.TryGetValue(serverIP, out mountValue);
            // This is the base key for devices and channels; the branches below may extend or
            // rebuild it.
            string strHandleStirng = objName.Contains("@") ? objName : objName + "@" + serverIP;
            try
            {
                MIEntity parentEntity;
                switch (objType)
                {
                    //创建视频服务器
                    case NPNetObjectType.NPNET_TYPE_SERVER:
                        // The server node uses the bare objName as its handle and is only added to
                        // the tree in PVG mode; in ORG mode it is built and discarded.
                        parentEntity = _rootEntity;
                        var title = objInfo.GetSDKValueByKey("title");
                        var server = new MEntity(title, objType, objName, HostServer);
                        server.HandleString = objName;
                        if (_treeType == EntityTreeTypes.PVG)
                            UpdateGroupNode(server, parentEntity);
                        break;
                    //创建设备编码器
                    case NPNetObjectType.NPNET_TYPE_DEVICE://编码器时即指定父亲节点为根节点
                        // userParam is the login IP passed to NP_NET_ListObjects, so the parent
                        // found is the server root; if it is missing, the current root is used.
                        serverIP = userParam;
                        _entityDic.TryGetValue(serverIP, out parentEntity);
                        //以防挂载到了不支持的对象下面，直接挂载到根下
                        if (null == parentEntity) parentEntity = _rootEntity;
                        if (_treeType == EntityTreeTypes.ORG) strHandleStirng = strHandleStirng + "&" + mountValue;
                        string strTitle = objInfo.GetSDKValueByKey("title");
                        MIEntity device;
                        // A known device is refreshed in place and un-deleted. A new device is
                        // added to _entityDic and DeviceList, but not to EncoderList.
                        if (_entityDic.TryGetValue(strHandleStirng, out device))
                        {
                            device.Name = strTitle;
                            device.ObjName = objName;
                            device.ParentEntity = parentEntity;
                            device.IsDelete = false;
                        }
                        else
                        {
                            //创建实体
                            device = new MEntity(strTitle, objType, objName, HostServer);
                            device.HandleString = strHandleStirng;
                            device.ParentEntity = parentEntity;
                            device.IsDelete = false;
                            _entityDic.Add(strHandleStirng, device);
                            DeviceList.Add(device);
                        }
                        // This parses the device's url into IPAddress and IsPVGIHost, and reads
                        // Place from its param text.
                        CreateDeviceInfo(objInfo, device);
                        break;
                    //创建设备话路,监控点,音频,告警I/O,  创建子节点(话路，监控点,音频,告警I/O)
                    case NPNetObjectType.NPNET_TYPE_CAMERA:
                    case NPNetObjectType.NPNET_TYPE_MONITOR:
                    case NPNetObjectType.NPNET_TYPE_AUDIO:
                    case NPNetObjectType.NPNET_TYPE_ALARMIN:
                    case NPNetObjectType.NPNET_TYPE_ALARMOUT:
                        // avType equal to 1 marks the channel as PTZ; a name containing "fy"
                        // overrides this further down.
                        string strName = objInfo.GetSDKValueByKey("title");
                        int isPTZ = objInfo.GetSDKIntValueByKey("avType");
                        // Objects whose name contains "mount" get a handle rebuilt from their path
                        // and title, "av/path/title@ip", instead of their own name.
                        if (objName.Contains("mount"))
                        {
                            string path = objInfo.GetSDKValueByKey("path");
                            strHandleStirng = "av/" + path + "/" + strName + "@" + serverIP;
                        }
                        if (_treeType == EntityTreeTypes.ORG) strHandleStirng = strHandleStirng + "&" + mountValue;
                        MIEntity parentGroupEntity;
                        // Builds or finds the chain of path group nodes and returns the deepest
                        // one, which becomes the channel's parent.
                        if (_treeType == EntityTreeTypes.PVG)
                            parentGroupEntity = CreatePVGChildGroup(strHandleStirng, objInfo, serverIP);
                        else
                            parentGroupEntity = CreateORGChildGroup(strHandleStirng, objInfo, serverIP, mountValue);
                        //创建子节点
                        int bAudioIn = -1, bAudioOut = -1;
                        // Audio direction flags are only read for audio objects; every other type
                        // keeps -1 for both.
                        if (objType == NPNetObjectType.NPNET_TYPE_AUDIO)
                        {
                            bAudioIn = objInfo.GetSDKIntValueByKey("isAudioIn");
                            bAudioOut = objInfo.GetSDKIntValueByKey("isAudioOut");
                        }
                        string host = objInfo.GetSDKValueByKey("host");
                        // The '@' suffix of the handle is reattached to the host name to form the
                        // owning device's key. For example, handle "av/A/cam@H" with host "dev1"
                        // gives "dev1@H", and in ORG mode the "&org" suffix is carried along as
                        // well. A handle without '@' throws here and is handled by the catch
                        // below.
                        string strHandleStirngTemp = strHandleStirng.Substring(strHandleStirng.IndexOf('@'));
                        strHandleStirngTemp = host + strHandleStirngTemp;
                        MIEntity entityAssitFound;
                        _entityDic.TryGetValue(strHandleStirngTemp, out entityAssitFound);

                        string Addr = objInfo.GetSDKValueByKey("addr");

                        MEntity stPVGIHostServer = new MEntity(strName, objType, objName, HostServer)
                        {
                            HandleString = strHandleStirng,
                            IsPTZ = isPTZ == 1,
                            Host = host,
                            AudioIn = bAudioIn,
                            AudioOut = bAudioOut,
                            Addr = Addr

                        }
                        ;
                        if (objName.Contains("fy"))
                        {
                            stPVGIHostServer.IsPTZ = false;
                        }
                        // The IP is copied from the device found by host; it stays unset when that
                        // device has not been enumerated.
                        if (entityAssitFound != null)
                            stPVGIHostServer.IPAddress = entityAssitFound.IPAddress;
                        // Place must be filled in before UpdateChildNode compares fields. Next,
                        // entities that IsSubFlowEntity treats as sub streams are linked to their
                        // main stream and kept out of the tree.
                        CreateNodeInfo(objInfo, stPVGIHostServer);
                        //是否已经有相同的流了
                        if (!IsSubFlowEntity(stPVGIHostServer))
                            UpdateChildNode(stPVGIHostServer, parentGroupEntity);

                        break;

                }
            }

            catch (Exception ex)
            {
                // Any parsing error is logged at Info level and passed to
                // GlobalManager.ThrowException; the callback still returns true.
                GlobalManager.DebugLogM.AddLog(LogTypes.Common, LogLevels.Info, DateTime.Now, "ListObjects节点解析异常");
                GlobalManager.ThrowException(ex);
            }

            
            return true;
        }
        /// <summary>
        /// 是否已经有相同流了(构建目录时操作)
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private bool IsSubFlowEntity(MIEntity entity)
        {
            // Only an Addr containing '#' takes part in pairing, and the key is Host plus the Addr
            // text before '#'. For example, host "d1" with Addr "c3#1" gives the key "d1@c3".
            string addr = entity.Addr;
            if (!string.IsNullOrEmpty(addr) && addr.Contains("#"))
            {
                entity.Addr = addr;
                string entityAddrKey = entity.Host + "@" + entity.Addr.Split(new char[] { '#' })[0];
                MIEntity cameraSubEntity = null;
                _mainSubFLowDic.TryGetValue(entityAddrKey, out cameraSubEntity);
                //查找是否有运行流，并检查子码流，如果已经有运行的主流，所有子码流列表加入主流列表
                if (entity.Addr.Contains("#1"))
                {
                    if (cameraSubEntity != null)
                    {
                        cameraSubEntity.SubFlowEntity = entity;
                    }
                    else
                        _mainSubFLowDic.Add(entityAddrKey, entity);
                    return true;
                }
                else if (entity.Addr.Contains("#0"))
                {
                    // A "#0" entity is a main stream. If its sub stream arrived first, that entity
                    // becomes its SubFlowEntity. It returns false, so the main stream is added to
                    // the tree.
                    if (cameraSubEntity != null)
                    {
                        entity.SubFlowEntity = cameraSubEntity;
                    }
                    else
                        _mainSubFLowDic.Add(entityAddrKey, entity);
                    return false;
                }
            }
            return false;
        }
        #endregion
        #region 通道占用状态
        /// <summary>
        /// 通道占用状态回调,记录被占用的目标通道
        /// </summary>
        private void GetTransferStatus_CallBack(int userParam, string source, string target, string users, string trunkin, string trunkout, string gateway)
        {
            // Access to the shared list goes through the obj lock. Empty targets, targets
            // containing "iscm" and duplicates are skipped, so each target appears at most once.
            lock (obj)
            {
                if (!string.IsNullOrEmpty(target))
                {
                    if (!target.Contains("iscm"))
                    {
                        if (!_PVGOccupyedChannel.Contains(target))
                        {
                            _PVGOccupyedChannel.Add(target);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取通道占用状态
        /// </summary>
        public void GetTransferStatus()
        {
            // Results arrive through GetTransferStatus_CallBack. Called directly rather than
            // through PVGOccupyedChannel, new targets accumulate on top of whatever the list
            // already holds.
            int err = NP_NetSDK.NP_NET_GetTransferStatus(HostServer.Handle, "", _onGetTransferStatus, 0);
        }
        #endregion
        #region 组织结构和PVG下的分组节点
        /// <summary>
        /// 创建组织结构件路径中PVGID结构化节点,
        /// 比如映射到根下，存储的是服务器IP
        /// (参考 FilterTreeStruct::CreateORGChildGroup)
        /// </summary>
        /// <param name="handleString"></param>
        /// <param name="objInfo"></param>
        /// <param name="serverIP"></param>
        /// <returns></returns>
        private MIEntity CreatePVGChildGroup(string handleString, string objInfo, string serverIP)
        {
            // The starting parent is the entity keyed by the server IP, which is the root node for
            // the login server.
            MIEntity parentEntity; _entityDic.TryGetValue(serverIP, out parentEntity);
            string path = objInfo.GetSDKValueByKey("path");
            // For the login server the whole path is split on '/'. For other servers the first
            // segment, up to the first '/', is dropped, so "X/A/B" becomes ["A","B"].
            string[] pathArry;
            //解析的路径
            if (serverIP == HostServer.LoginInfo.ServerIP)
                pathArry = path.Split(new char[] { '/' });
            else
            {
                //去除掉云平台的IP
                string strPath1 = path.Substring(path.IndexOf('/') + 1);
                pathArry = strPath1.Split(new char[] { '/' });
            }
            //去除掉IP 端口…… 之后的路径
            string strBreakPath = handleString.Substring(0, handleString.IndexOf('@'));
            // An empty first segment, as from an empty path, creates no groups, and the starting
            // parent is returned.
            if (!string.IsNullOrEmpty(pathArry[0]))
            {
                for (int i = 0; i < pathArry.Length; i++)
                {
                    if (string.IsNullOrEmpty(pathArry[i])) continue;
                    // Each group's key is the handle prefix up to slash match number i+1, counted
                    // from 0. For "av/A/B/cam" with path ["A","B"], i=0 cuts at index 4 to give
                    // "av/A", and i=1 cuts at index 6 to give "av/A/B", each followed by "@ip".
                    int iPos = GetStringIndex(strBreakPath, "/", i + 1);
                    string strCutPath = strBreakPath.Substring(0, iPos);
                    strCutPath = string.Format("{0}@{1}", strCutPath, serverIP);
                    string strName = pathArry[i];

                    MEntity node = new MEntity(strName, NPNetObjectType.DEFINEPVGGROUP, strCutPath, HostServer);
                    node.HandleString = strCutPath;
                    MIEntity groupEntity = node;
                    // When the group already exists, UpdateGroupNode returns false and the stored
                    // instance is used as the next parent, so children attach to the node that is
                    // actually in the tree.
                    if (!UpdateGroupNode(node, parentEntity))
                    {
                        _entityDic.TryGetValue(strCutPath, out groupEntity);
                    }
                    parentEntity = groupEntity;
                }
            }

            // Returns the deepest group on the path, or the starting parent when no group was
            // built.
            return parentEntity;
        }
        /// <summary>
        /// 创建组织结构件路径中PVGID结构化节点
        /// 已经映射到目录树,已经使用socable增删绑定工作
        /// (参考 FilterTreeStruct::CreateORGChildGroup)
        /// </summary>
        /// <param name="handleString"></param>
        /// <param name="objInfo"></param>
        /// <param name="serverIP"></param>
        /// <param name="orgID"></param>
        /// <returns></returns>
        private MIEntity CreateORGChildGroup(string handleString, string objInfo, string serverIP, string orgID)
        {
            MIEntity parentEntity;
            // The chain starts at the organization group whose id the server is mounted under.
            _entityDic.TryGetValue(orgID, out parentEntity);
            string path = objInfo.GetSDKValueByKey("path");
            string[] pathArry;
            if (serverIP == HostServer.LoginInfo.ServerIP)
                pathArry = path.Split(new char[] { '/' });
            else
            {
                //去除掉云平台的IP
                string strPath1 = path.Substring(path.IndexOf('/') + 1);
                pathArry = strPath1.Split(new char[] { '/' });
            }
            //去除掉IP 端口…… 之后的路径
            string strBreakPath = handleString.Substring(0, handleString.IndexOf('@'));
            
            if (!string.IsNullOrEmpty(pathArry[0]))
            {
                for (int i = 0; i < pathArry.Length; i++)
                {
                    if (string.IsNullOrEmpty(pathArry[i])) continue;
                    int iPos = GetStringIndex(strBreakPath, "/", i + 1);
                    // Appending "@ip&orgID" keeps the same device path distinct under different
                    // servers and org groups.
                    string strCutPath = strBreakPath.Substring(0, iPos);
                    //组合是为了组成不重复的节点,防止  i=0 的时候 重复了。
                    strCutPath = strCutPath + "@" + serverIP + "&" + orgID;
                    MIEntity entity2;
                    //已经有了就不创建了，直接跳过这部分
                    if (_entityDic.ContainsKey(strCutPath))
                        _entityDic.TryGetValue(strCutPath, out entity2);
                    else
                    {
                        string strName = pathArry[i];
                        entity2 = new MEntity(strName, NPNetObjectType.DEFINEPVGGROUP, strCutPath, HostServer);
                        entity2.HandleString = strCutPath;
                    }

                    // Groups here go through UpdateChildNode, not UpdateGroupNode. New group nodes
                    // are therefore also appended to EncoderList, and existing ones get their
                    // IsUpdate recalculated.
                    UpdateChildNode(entity2, parentEntity);
                    parentEntity = entity2;
                }
            }
            return parentEntity;
        }
        #endregion
        #region UpdateChildNode     UpdateGroupNode  赋值上下文关系
        /// <summary>
        /// 考虑域和设备过滤,是否要增加到树中，不能放在Parent的设置后，因为已经Add到父对象中了
        /// 指定父亲对象与绑定,新设备、话路、监控点、音频
        /// </summary>
        /// <param name="child"></param>
        /// <param name="parentEntity"></param>
        /// <returns></returns>
        private void UpdateChildNode(MIEntity child, MIEntity parentEntity)
        {
            //笔记：这属于计算自身IsUpdate和IsDelete状态的分支，其中IsUpdate最后会冒泡状态标记给父亲节点
            child.ParentEntity = parentEntity;
            // When the handle is unknown, the entity is new. The parent is set before
            // IsParentUpdate, so the IsUpdate flag bubbles up through every ancestor.
            MIEntity entity;
            //没有找到找到增加,根据HandleString字符串一致的必要性IP,ObjName,和属性状态的变化
            if (!_entityDic.TryGetValue(child.HandleString, out entity))
            {
                IsParentUpdate(child, true);
                entity = child;
                _entityDic.Add(child.HandleString, entity);
                // A new child is linked into its parent's ChildEntitys, announced with
                // OnEntityUpdateEvent and appended to EncoderList, which the polling thread later
                // scans.
                parentEntity.ChildEntitys.Add(entity);
                parentEntity.OnEntityUpdateEvent(entity);
                EncoderList.Add(entity);
                entity.IsDelete = false;
                return;
            }
            //以下是配置信息有更新的话，先获取最后的创建实体，在更新实体内部属性
            
            bool isUpdated = false;

            // For a known entity, only the fields below are compared and copied onto the stored
            // instance. The stored instance keeps its own place in the tree; the temporary child
            // is dropped.
            if (entity.Name != child.Name)
            {
                entity.Name = child.Name;
                isUpdated = true;
            }
            if (entity.ObjName != child.ObjName)
            {
                entity.ObjName = child.ObjName;
                isUpdated = true;
            }
            if (entity.AudioIn != child.AudioIn)
            {
                entity.AudioIn = child.AudioIn;
                isUpdated = true;
            }
            if (entity.AudioOut != child.AudioOut)
            {
                entity.AudioOut = child.AudioOut;
                isUpdated = true;
            }
            if (entity.IsPTZ != child.IsPTZ)
            {
                entity.IsPTZ = child.IsPTZ;
                isUpdated = true;
            }
            if (entity.Host != child.Host)
            {
                entity.Host = child.Host;
                isUpdated = true;
            }
            if (entity.IPAddress != child.IPAddress)
            {
                entity.IPAddress = child.IPAddress;
                isUpdated = true;
            }
            if (entity.Place != child.Place)
            {
                entity.Place = child.Place;
                isUpdated = true;
            }
            if (isUpdated)
            {
                IsParentUpdate(entity, isUpdated);
            }
            // IsUpdate is rewritten on every refresh, so an unchanged entity goes back to false.
            // Ancestors are only flagged when a change was found.
            entity.IsUpdate = isUpdated;

            entity.IsDelete = false;
        }
        /// <summary>
        /// 组织关系和前提，有变动的实体向顶层设置，变更状态
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isUpdate"></param>
        private void IsParentUpdate(MIEntity entity, bool isUpdate)
        {
            // Sets the flag on the entity and then recursively on each ParentEntity until one is
            // null; every caller here passes true.
            entity.IsUpdate = isUpdate;
            if (null != entity.ParentEntity)
                IsParentUpdate(entity.ParentEntity, isUpdate);
        }
        /// <summary>
        /// 写入组织结构树中的单位和PVG结构等
        /// </summary>
        /// <param name="child"></param>
        /// <param name="parentEntity"></param>
        private bool UpdateGroupNode(MIEntity child, MIEntity parentEntity)
        {            
            // Returns true only when the node was newly added. Unlike UpdateChildNode, it does not
            // set IsUpdate for changed fields and does not touch EncoderList.
            child.ParentEntity = parentEntity;
            bool isNew;
            MIEntity entityAssitFound;
            if (!_entityDic.TryGetValue(child.HandleString, out entityAssitFound))
            {
                isNew = true;
                IsParentUpdate(child, true);
                entityAssitFound = child;//构建PVGInfo数组
                _entityDic.Add(child.HandleString, entityAssitFound);
                parentEntity.ChildEntitys.Add(entityAssitFound);
                parentEntity.OnEntityUpdateEvent(entityAssitFound);
            }
            else {
                isNew = false;
                if (entityAssitFound.Name != child.Name)
                {
                    entityAssitFound.Name = child.Name;
                }
                if (entityAssitFound.ObjName != child.ObjName)
                {
                    entityAssitFound.ObjName = child.ObjName;
                }
                //IsPTZ         作为目录组织的情况下，首要由前面的代码判断是否要更新实体
                if (entityAssitFound.AudioIn != child.AudioIn)
                {
                    entityAssitFound.AudioIn = child.AudioIn;
                }
                if (entityAssitFound.AudioOut != child.AudioOut)
                {
                    entityAssitFound.AudioOut = child.AudioOut;
                }
                if (entityAssitFound.IsPTZ != child.IsPTZ)
                {
                    entityAssitFound.IsPTZ = child.IsPTZ;
                }
                if (entityAssitFound.Host != child.Host)
                {
                    entityAssitFound.Host = child.Host;
                }
                if (entityAssitFound.IPAddress != child.IPAddress)
                {
                    entityAssitFound.IPAddress = child.IPAddress;
                }
                if (entityAssitFound.Place != child.Place)
                {
                    entityAssitFound.Place = child.Place;
                }
                // Only the ParentEntity reference is reassigned; the node is not moved between the
                // two parents' ChildEntitys lists.
                if (entityAssitFound.ParentEntity != child.ParentEntity)
                {
                    entityAssitFound.ParentEntity = child.ParentEntity;
                }
            }
            entityAssitFound.IsDelete = false;
            return isNew;
        }
        #endregion

        /// <summary>
        /// 批量更新Entity状态
        /// </summary>
        private void ThreadPoolUpdateEntitysState(object part)
        {
            try
            {
                // part is one chunk of EncoderList. The status map is fetched once, through the
                // first entity in the chunk, and applied to all of them: value 0 means online and
                // any other value offline. Names missing from the map, or a null map, leave
                // IsOnLine unchanged.
                List<MIEntity> Entitys = part as List<MIEntity>;
                Dictionary<string, int> cameraStatus = new Dictionary<string, int>();
                if (Entitys.Count != 0)
                {
                    cameraStatus = Entitys[0].GetSetCameraStatus();
                }
                foreach (MIEntity entity in Entitys)
                {
                    if (cameraStatus != null)
                    {
                        if (cameraStatus.Keys.Contains(entity.ObjName))
                        {
                            if (cameraStatus[entity.ObjName] == 0)
                            {
                                entity.IsOnLine = true;
                            }
                            else
                            {
                                entity.IsOnLine = false;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors are rethrown on the WPF dispatcher thread when an Application exists;
                // otherwise they are dropped.
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        throw exp;
                    }));
                }
            }
        }
        /// <summary>
        /// 开启或运行更新状态
        /// </summary>
        /// <param name="isOpen"></param>
        public void UpdateState(bool isOpen)
        {
            if (isOpen == true)
            {
                // Any running poll thread is aborted first, so at most one poll thread per
                // assistant is running.
                if (null != _controlEntityState)
                {
                    _controlEntityState.Abort();
                    _controlEntityState = null;
                }
                _controlEntityState = new Thread(() =>
                {
                    // The interval is read once per thread start, in milliseconds, with a default
                    // of "300000".
                    string strTimeConfig = GlobalManager.ParamM["CheckDeviceStatusTime", "300000"];   // 读取配置文件中的检查间隔时间
                    List<MIEntity> _entitysLiu = null;
                    // Any exception, including the abort raised by UpdateState(false) or
                    // ClearData, ends the loop without being reported.
                    try
                    {
                        List<Task> taskPop = new List<Task>();
                        while (true)
                        {
                            bool lockTaken = false;
                            try
                            {
                                // The EncoderList instance stays locked for the whole batch,
                                // including the wait for all chunk tasks; the sleep happens only
                                // after the lock is released.
                                Monitor.Enter(_entitysLiu = EncoderList, ref lockTaken);
                                #region 并行执行更新设备状态
                                int entityCount = EncoderList.Count;
                                // MathCountUnit sets the static chunk size before the chunk count
                                // is computed. With 4500 encoders the unit is 2000, giving 2 + 1 =
                                // 3 chunks: 0–1999, 2000–3999 and 4000–4499. With 12000 the unit
                                // is 5000, again giving 3 chunks. With 0 encoders there are no
                                // chunks.
                                MathCountUnit(entityCount);
                                int ctCount = entityCount / UPDATE_UNIT + (entityCount % UPDATE_UNIT == 0 ? 0 : 1);

                                for (int i = 0; i < ctCount; i++)
                                {
                                    // ToList runs the filter immediately, so each chunk holds the
                                    // index range for the current i rather than the final value of
                                    // i.
                                    List<MIEntity> partEntitys = EncoderList.Where((x, y) =>
                                    y >= i * UPDATE_UNIT && y < (i + 1) * UPDATE_UNIT).ToList();
                                    // Tasks are created unstarted; TaskExUpdateState starts them,
                                    // waits for them and then clears this list so it can be reused
                                    // next cycle.
                                    taskPop.Add(new Task(x => ThreadPoolUpdateEntitysState(x), partEntitys));
                                }
                                TaskExUpdateState(taskPop);
                                #endregion
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(_entitysLiu);
                            }
                            Thread.Sleep(int.Parse(strTimeConfig));
                        }
                    }
                    catch { }
                });
                // As a background thread it does not keep the process alive; it is also set to STA
                // before Start, as SetApartmentState requires.
                _controlEntityState.IsBackground = true;
                _controlEntityState.SetApartmentState(ApartmentState.STA);
                _controlEntityState.Start();
            }
            else
            {
                if (null != _controlEntityState)
                {
                    _controlEntityState.Abort();
                    _controlEntityState = null;
                }
            }
        }


        /// <summary>
        /// 编码器数量不超过5000时按2000分组处理
        /// 编码器数量超过5000时按5000分组处理
        /// </summary>
        /// <param name="entityCount"></param>
        private static void MathCountUnit(int entityCount)
        {
            // UPDATE_UNIT is static, so this affects every instance. Counts up to 5000 use chunks
            // of 2000, larger counts use chunks of 5000, and a count of 0 or less keeps the
            // previous value.
            if (entityCount > 0 && entityCount <= 5000)
            {
                UPDATE_UNIT = 2000;
            }
            else if (entityCount > 5000)
            {
                UPDATE_UNIT = 5000;
            }
        }
        #region mod at 20200723

        /// <summary>
        /// 通用线程池并行调用和绝对等待
        /// </summary>
        /// <param name="taskPop"></param>
        private static void TaskExUpdateState(List<Task> taskPop)
        {
            // All chunks run in parallel, and GetEntityOnLineStatusEvent is published only once
            // all of them have finished.
            for (int i = 0; i < taskPop.Count; i++)
            {
                taskPop[i].Start();
            }
            Task.WaitAll(taskPop.ToArray());
            GlobalManager.EventAggreator.GetEvent<GetEntityOnLineStatusEvent>().Publish(true);
            taskPop.Clear();

        }
        #endregion mod at 20200723
        /// <summary>
        /// 返回子字符串第count次(从0计)匹配的位置
        /// </summary>
        /// <param name="input"></param>
        /// <param name="query"></param>
        /// <returns>匹配位置,找不到时返回-1</returns>
        public static int GetStringIndex(string input, string query, int count)
        {
            try
            {

                // query is treated as a regular expression and count is a zero-based match index;
                // ("av/A/B", "/", 1) returns 4. An out-of-range count ends up in the catch and
                // returns -1.
                MatchCollection collection = Regex.Matches(input, query);

                return collection[count].Index;
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// 编码器节点写入属性
        /// </summary>
        /// <param name="objInfo"></param>
        /// <param name="device"></param>
        private void CreateDeviceInfo(string objInfo, MIEntity device)
        {
            try
            {
                // The host part is the text between the first ':' and the first '/', or up to the
                // end when there is no '/'. For example, "proto:H:9/x" gives "H:9";
                // GetPVGIHostDevice strips the ":9" later.
                string strUrl = objInfo.GetSDKValueByKey("url");
                var hostStart = strUrl.IndexOf(':') + 1;
                int hostEnd = strUrl.IndexOf('/');
                var Ip = hostEnd != -1 ? strUrl.Substring(hostStart, hostEnd - hostStart) : strUrl.Substring(hostStart, strUrl.Length - hostStart);
                device.IPAddress = Ip;
                //判断选在PVGIHost结构表中
                var protocol = strUrl.Substring(0, hostStart - 1);
                // The protocol is the text before the first ':', compared case-insensitively with
                // "pvgihost"; a match marks the device as a PVGIHost for InitPVGIHostDevice.
                if (protocol.ToLower() == "pvgihost")
                    device.IsPVGIHost = true;


            }
            catch (Exception ex)
            {
                GlobalManager.ThrowException(ex);
            }
            try
            {
                // A url failure is passed to ThrowException, and this second block still runs.
                // Items are split on '&', and the first one containing "Place" supplies the text
                // after its '='. "Place=P1&k=v" gives "P1", and an item without '=' is taken
                // whole.
                string strParam = objInfo.GetSDKValueByKey("param");
                if (string.IsNullOrEmpty(strParam) || !strParam.Contains("Place")) return;
                //<param>Place=No.1|1#0</param>  
                string[] items = Regex.Split(strParam, "&");
                if (items.Length == 0) return;

                foreach (var item in items)
                {
                    if (item.Contains("Place"))
                    {
                        string strPlace = item;
                        strPlace = strPlace.Substring(strPlace.IndexOf("=") + 1);
                        device.Place = strPlace;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalManager.ThrowException(ex);
            }

        }
        /// <summary>
        /// 话路子节点写入节点属性
        /// </summary>
        /// <param name="objInfo"></param>
        /// <param name="device"></param>
        private void CreateNodeInfo(string objInfo, MIEntity device)
        {
            try
            {
                // The same Place parsing as CreateDeviceInfo, read from the channel's customInfo
                // instead of param.
                string customInfo = objInfo.GetSDKValueByKey("customInfo");
                if (string.IsNullOrEmpty(customInfo) || !customInfo.Contains("Place")) return;
                string[] items = Regex.Split(customInfo, "&");
                if (items.Length == 0) return;

                foreach (var item in items)
                {
                    if (item.Contains("Place"))
                    {
                        string strPlace = item;
                        strPlace = strPlace.Substring(strPlace.IndexOf("=") + 1);
                        device.Place = strPlace;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalManager.ThrowException(ex);
            }

        }
        /// <summary>
        /// 主机配置的服务器是否有自连接
        /// </summary>
        /// <param name="miEntity"></param>
        /// <returns>如果是返回true 否则false</returns>
        private bool IsDhasLoop(MIEntity miEntity)
        {
            // Returns true at once when this assistant's own host IP is already among the parent
            // server's PVGIHost servers.
            if (_parentS != null && _parentS.PVGIHostServerList.Exists(x => x.LoginInfo.ServerIP == HostServer.LoginInfo.ServerIP))
            {
                return true;
            }
            if ((miEntity.EntityType == EntityTypes.GatewayServer || miEntity.EntityType == EntityTypes.Server))
            {
                return false;
            }
            //去重
            string key = string.Empty, value = string.Empty;
            // The key is the HandleString part before the first '@' or '&', and the value is the
            // next part; for example, "dev1@H" gives key "dev1" and value "H".
            key = miEntity.HandleString.Split(new char[] { '@', '&' })[0].Trim();
            value = miEntity.HandleString.Split(new char[] { '@', '&' })[1].Trim();
            string item;
            if (DhasLoop == null)
            {
                return false;
            }
            else if (DhasLoop.Count == 0)
            {
                DhasLoop.Add(key, value);
                return false;
            }
            else if (DhasLoop.ContainsKey(key))
            {
                //存在
                item = DhasLoop[key];
                // A value already recorded under the key counts as a loop. Otherwise the value is
                // recorded, so a repeated key/value pair is reported on its second check, across
                // all instances, because DhasLoop is static.
                if (item.Split(new char[] { '@' }).Contains(value))//自连接
                {
                    return true;
                }
                DhasLoopMethodAdd(key, value);
                return false;
            }
            else
            {
                DhasLoopMethodAdd(key, value);
                return false;
            }
        }
        /// <summary>
        /// PVG IHost 服务器挂载
        /// </summary>
        private void InitPVGIHostDevice()
        {
            // Logs into each PVGIHost device that is not a loop. The child device lists are merged
            // only after the first loop, so DeviceList is not modified while it is being
            // enumerated.
            foreach (var item in DeviceList)
            {
                if (item.IsPVGIHost)
                {
                    if (IsDhasLoop(item) == true)
                    {
                        continue;
                    }
                    GetPVGIHostDevice(item);
                }
            }
            foreach (var item in _entityAList)
            {
                if (item.DeviceList != null && item.DeviceList.Count > 0)
                    DeviceList.AddRange(item.DeviceList);
            }
        }
        /// <summary>
        /// 根据编码器IP等获取分域方式的设备
        /// </summary>
        /// <param name="device"></param>
        private void GetPVGIHostDevice(MIEntity device)
        {
            // Any ":port" suffix is removed from the device IP before login. The port is fixed,
            // and the user name and password come from GlobalManager.ParamM with fallback
            // defaults.
            string strAddr = device.IPAddress;
            //PVGIHost主机连接
            string strLoginIP = strAddr.Contains(":") ? strAddr.Substring(0, strAddr.IndexOf(":")) : strAddr;
            MServer serverStruct = new MServer();
            MLoginInfo loginInfo = new MLoginInfo()
            {
                ServerIP = strLoginIP,
                ServerPort = 2100,
                UserName = GlobalManager.ParamM["PVGIHostUserName", "admin"],
                UserPassword = GlobalManager.ParamM["PVGIHostUserPassword", "admin"]
            };
            // Only a successful login registers the server with the parent MServer and builds a
            // child assistant in PVG mode; a failed login adds nothing.
            if (serverStruct.ServerLogin(loginInfo))
            {
                MServer parentS = HostServer as MServer;
                parentS.PVGIHostServerList.Add(serverStruct);
                MEntityAssist s = new MEntityAssist(serverStruct, parentS);
                s.InitEntitys(EntityTreeTypes.PVG);
                _entityAList.Add(s);
            }
        }
        /// <summary>
        /// 获取所有要删除的实体(更新时使用了)  
        /// 注意：调用此方法的时机，一定是当前更新完成之后，进行调用
        /// </summary>
        private void FindAllDeleteEntity()
        {
            //1:重新创建此次更新过程中，所有已经删除的设备列表
            #region 如果设备IsDelete字段为true说明需要变更信息，重新推送服务器的前端
            foreach (var item in _lastEntitysDic)
            {
                // Entities reported deleted last time are flagged IsUpdate once more. The map is
                // then rebuilt from the current IsDelete flags, each of which also gets IsUpdate
                // set to true.
                item.Value.IsUpdate = true;
            }
            _lastEntitysDic.Clear();

            foreach (var item in _entityDic)
            {
                if (item.Value.IsDelete)
                {
                    item.Value.IsUpdate = true;
                    _lastEntitysDic.Add(item.Key, item.Value);
                }
            }
            #endregion
        }
        /// <summary>
        /// DhasLoop 计入字典
        /// </summary>
        /// <param name="DhasLoopKey">判定键值</param>
        /// <param name="DhasLoopValue">判定值</param>
        private void DhasLoopMethodAdd(string DhasLoopKey, string DhasLoopValue)
        {
            // An existing key gets the value appended with '@' as separator, so "H1" then "H2"
            // gives "H1@H2".
            if (DhasLoop != null)
            {
                if (DhasLoop.ContainsKey(DhasLoopKey))
                {
                    DhasLoop[DhasLoopKey] = DhasLoop[DhasLoopKey] + "@" + DhasLoopValue;
                }
                else
                {
                    DhasLoop.Add(DhasLoopKey, DhasLoopValue);
                }
            }


        }


        /// <summary>
        /// 清除数据
        /// </summary>
        public void ClearData()
        {
            // Clears the tree, the lists, the stream pairing map and the shared DhasLoop, and
            // stops the poll thread. _orgPVGInfoDic, _lastEntitysDic, _entityAList and the
            // occupied-channel list are left as they are. The next RootEntity read rebuilds the
            // root from the SDK.
            _entityDic.Clear();
            _rootEntity = null;
            if (null != _controlEntityState)
            {
                _controlEntityState.Abort();
                _controlEntityState = null;
            }
            DhasLoop.Clear();
            EncoderList.Clear();
            DeviceList.Clear();
            _mainSubFLowDic.Clear();
        }
    }
}
