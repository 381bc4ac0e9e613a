/*
 * Represents one node of a server's object tree, keyed by ObjName and tied to the MIServer whose
 * handle the native status calls use. EntityType is worked out from ObjectType on every read.
 * Setting ParentEntity rebuilds NamePath, setting IsUpdate true also marks the parent, and setting
 * IsOnLine on a Device pushes the value to its children while other kinds raise StatusNotifyEvent.
 * OnLineCount sums online encoders through the child tree, and GetSetState and GetSetCameraStatus
 * ask the network SDK for the status of this object or of the host's cameras.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using System.Windows;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MEntity : MIEntity
    {
        #region Constructors

        /// <summary>
        /// NamePath stays null until ParentEntity is assigned, even if it is assigned null.
        /// IsUpdate is set while no parent exists, so only this entity is flagged. HostServer must
        /// be non-null before either status query.
        /// </summary>
        public MEntity(string name, NPNetObjectType objectType, string objName, MIServer server)
        {
            this.Name = name;
            this.ObjectType = objectType;
            this.ObjName = objName;

            this.HostServer = server;

            IsUpdate = true;
            IsDelete = true;

        }

        #endregion

        #region Members

        private EntityTypes _entityType;
        protected MIEntity _parentEntity;
        private List<MIEntity> _childEntitys;
        private MIEncoderControl _encoderCtrl;
        private MIServerRecordAssist _serverRecordA;

        /// <summary>
        /// 操作通知事件
        /// </summary>
        public event InfoUpdateHandler EntityUpdateEvent;
        /// <summary>
        /// The sender argument is passed through as given, not replaced by this entity, and the
        /// update type is always UpdateSingle; with no subscribers nothing happens.
        /// </summary>
        public void OnEntityUpdateEvent(object sender)
        {
            if (EntityUpdateEvent != null)
            {
                EntityUpdateEvent(sender, new InfoUpdateEventArgs() { InfoUpdateType = InfoUpdateTypes.UpdateSingle });
            }
        }

        /// <summary>
        /// 状态更新事件
        /// </summary>
        public event EventHandler StatusNotifyEvent;
        /// <summary>
        /// Called only from IsOnLine's setter, with this entity as sender and null event args.
        /// </summary>
        private void OnStatusNotifyEvent()
        {
            if (StatusNotifyEvent != null)
            {
                StatusNotifyEvent(this, null);
            }
        }

        /// <summary>
        /// 帧标签变化事件
        /// </summary>
        public event EventHandler FrameTagChangeEvent;
        /// <summary>
        /// Public, so callers outside this class can raise it; event args are null.
        /// </summary>
        public void OnFrameTagChangeEvent()
        {
            if (FrameTagChangeEvent != null)
            {
                FrameTagChangeEvent(this, null);
            }
        }

        #endregion

        #region IEntity 成员

        private MIServer _hostServer;
        /// <summary>
        /// 设备的宿主服务器
        /// </summary>
        public MIServer HostServer
        {
            get { return _hostServer; }
            set { _hostServer = value; }
        }

        private string _handleString;
        /// <summary>
        /// SDK对象句柄
        /// </summary>
        public string HandleString
        {
            get { return _handleString; }
            set { _handleString = value; }
        }


        private string _name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Server and gateway objects both map to Server, DEFINERoot and DEFINESERVER to Root,
        /// cameras to Encoder and monitors to Decoder. Any type not listed falls to Empty.
        /// </summary>
        private EntityTypes GetEntityType(NPNetObjectType objType)
        {
            EntityTypes entityType = EntityTypes.Empty;
            switch (objType)
            {
                case NPNetObjectType.NPNET_TYPE_SERVER:
                case NPNetObjectType.NPNET_TYPE_GATEWAY:
                    entityType = EntityTypes.Server;
                    break;
                case NPNetObjectType.DEFINERoot:
                case NPNetObjectType.DEFINESERVER:
                    entityType = EntityTypes.Root;
                    break;
                case NPNetObjectType.NPNET_TYPE_DEVICE:
                    entityType = EntityTypes.Device;
                    break;
                case NPNetObjectType.NPNET_TYPE_CAMERA:
                    entityType = EntityTypes.Encoder;
                    break;
                case NPNetObjectType.DEFINEPVGGROUP:
                    entityType = EntityTypes.PVGGroup;
                    break;
                case NPNetObjectType.DEFINEORGGROUP:
                    entityType = EntityTypes.ORGGroup;
                    break;
                case NPNetObjectType.DEFINEFAVGROUP:
                    entityType = EntityTypes.FavoritesGroup;
                    break;
                case NPNetObjectType.NPNET_TYPE_AUDIO:
                    entityType = EntityTypes.AudioTwoWay;
                    break;
                case NPNetObjectType.NPNET_TYPE_MONITOR:
                    entityType = EntityTypes.Decoder;
                    break;
                case NPNetObjectType.NPNET_TYPE_ALARMIN:
                    entityType = EntityTypes.AlarmIn;
                    break;
                case NPNetObjectType.NPNET_TYPE_ALARMOUT:
                    entityType = EntityTypes.AlarmOut;
                    break;
                default:
                    break;

            }
            return entityType;
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public EntityTypes EntityType
        {
            get
            {
                return this.GetEntityType(ObjectType);
            }
            set
            {
                _entityType = value;
            }
        }

        private NPNetObjectType _objectType;
        /// <summary>
        /// 对象类型
        /// </summary>
        public NPNetObjectType ObjectType
        {
            get { return _objectType; }
            set
            {
                _objectType = value;
            }
        }

        private string _objName;
        /// <summary>
        /// 对象名称(唯一键值)
        /// </summary>
        public string ObjName
        {
            get { return _objName; }
            set
            {
                _objName = value;
            }
        }

        /// <summary>
        /// The parent's NamePath is read at assignment time only. For parent path Root/Area and
        /// Name Cam1 the result is Root/Area/Cam1. A later rename or reparenting of the parent, or
        /// a change of Name, leaves it stale until ParentEntity is set again.
        /// </summary>
        private void ParentEntityChange()
        {
            if (ParentEntity == null) NamePath = this.Name;
            else NamePath = ParentEntity.NamePath + "/" + this.Name;
        }

        private string _namePath;
        /// <summary>
        /// 实体名称全路径
        /// </summary>
        public string NamePath
        {
            get { return _namePath; }
            set { _namePath = value; }
        }

        private string _host;
        /// <summary>
        /// 所属主机地址
        /// </summary>
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        /// <summary>
        /// 父实体
        /// </summary>
        public MIEntity ParentEntity
        {
            get
            {
                return _parentEntity;
            }
            set
            {
                _parentEntity = value;
                ParentEntityChange();
            }
        }

        /// <summary>
        /// 子实体集
        /// </summary>
        public List<MIEntity> ChildEntitys
        {
            // Created on first read so children can be added straight away; OnLineCount reads the
            // field instead, so counting never allocates a list.
            get { return _childEntitys ?? (_childEntitys = new List<MIEntity>()); }
        }

        /// <summary>
        /// 编码器控制器
        /// </summary>
        public MIEncoderControl EncoderCtrl
        {
            // Built once on first read with this entity and reused for later reads.
            get { return _encoderCtrl ?? (_encoderCtrl = new MEncoderControl(this)); }
        }

        /// <summary>
        /// 服务器录像计划任务管理器
        /// </summary>
        public MIServerRecordAssist ServerRecordA
        {
            // Likewise created once from this entity and cached.
            get { return _serverRecordA ?? (_serverRecordA = new MServerRecordAssist(this)); }
        }

        /// <summary>
        /// 子设备中在线设备数量
        /// </summary>
        public int OnLineCount
        {
            // Children that are encoders add 1 when online; every other child adds its own
            // OnLineCount, so groups and devices recurse. A device with three encoders, two of
            // them online, plus a group holding one online encoder gives 3. An entity with no
            // children, an encoder included, gives 0.
            get
            {
                if (_childEntitys == null || _childEntitys.Count == 0)
                {
                    return 0;
                }
                else
                {
                    int count = 0;
                    foreach (MIEntity entity in _childEntitys)
                    {
                        if (entity.EntityType != EntityTypes.Encoder)
                        {
                            count += entity.OnLineCount;
                        }
                        else if (entity.EntityType == EntityTypes.Encoder)
                        {
                            count += entity.IsOnLine ? 1 : 0;
                        }
                    }
                    return count;
                }
            }
        } 

        private string _remark;
        /// <summary>
        /// 设备备注
        /// </summary>
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        /// <summary>
        /// Entities start online until a status query or an assignment says otherwise.
        /// </summary>
        private bool _isOnLine = true;
        /// <summary>
        /// 工作状态
        /// </summary>
        public bool IsOnLine
        {
            get { return _isOnLine; }
            // For a Device the value goes to every child through ChildEntitys, which creates an
            // empty list if none exists, and the device itself raises no event. Any other type
            // raises StatusNotifyEvent on every assignment, even when the value is unchanged.
            set
            {
                _isOnLine = value;
                if (EntityType == EntityTypes.Device)
                {
                    foreach (MIEntity item in ChildEntitys)
                    {
                        // Each MEntity child runs this same setter: a non-Device child raises its
                        // own StatusNotifyEvent and a Device child cascades further down.
                        item.IsOnLine = _isOnLine;
                    }
                }
                else
                {
                    OnStatusNotifyEvent();
                }
            }
        }

        private bool _isPTZ;
        /// <summary>
        /// 支持云台控制
        /// </summary>
        public bool IsPTZ
        {
            get { return _isPTZ; }
            set { _isPTZ = value; }
        }

        private string _pinYin;
        /// <summary>
        /// 拼音结果
        /// </summary>
        public string PinYin
        {
            get { return _pinYin; }
            set { _pinYin = value; }
        }

        private string _pinYinFirst;
        /// <summary>
        /// 拼音首字母结果
        /// </summary>
        public string PinYinFirst
        {
            get { return _pinYinFirst; }
            set { _pinYinFirst = value; }
        }

        private int _audioIn;
        /// <summary>
        /// 音频输入端
        /// </summary>
        public int AudioIn
        {
            get { return _audioIn; }
            set { _audioIn = value; }
        }

        private int _audioOut;
        /// <summary>
        /// 音频输出端
        /// </summary>
        public int AudioOut
        {
            get { return _audioOut; }
            set { _audioOut = value; }
        }


        private bool _isAudioInAccupied;
        /// <summary>
        /// 音频输入端是否被占用
        /// </summary>
        public bool IsAudioInAccupied
        {
            get { return _isAudioInAccupied; }
            set { _isAudioInAccupied = value; }
        }

        private bool _isAudioOutAccupied;
        /// <summary>
        /// 音频输出端是否被占用
        /// </summary>
        public bool IsAudioOutAccupied
        {
            get { return _isAudioOutAccupied; }
            set { _isAudioOutAccupied = value; }
        }

        private string _ipAddress;
        /// <summary>
        /// 通道ip地址
        /// </summary>
        public string IPAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        private string _place;
        /// <summary>
        /// 通道所属地
        /// </summary>
        public string Place
        {
            get { return _place; }
            set { _place = value; }
        }

        private bool _isPVGIHost;
        /// <summary>
        /// DIP主机
        /// </summary>
        public bool IsPVGIHost
        {
            get { return _isPVGIHost; }
            set { _isPVGIHost = value; }
        }

        private bool _isUpdate;
        /// <summary>
        /// 是否更新
        /// </summary>
        public bool IsUpdate
        {
            get { return _isUpdate; }
            // Setting false touches only this entity and never clears the parent's flag; setting
            // true continues upward as far as parents keep propagating it.
            set {
                _isUpdate = value;
                if(_isUpdate)
                {
                    //本级设备默认父级设备一起刷新
                    if (ParentEntity != null) ParentEntity.IsUpdate = true;
                }
            }
        }

        private bool _isDelete;
        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDelete
        {
            get { return _isDelete; }
            set { _isDelete = value; }
        }

        private string _Addr;
        /// <summary>
        /// 地址
        /// </summary>
        public string Addr
        {
            get { return _Addr; }
            set { _Addr = value; }
        }

        private MIEntity _subFlowEntity;
        /// <summary>
        /// 对应的第二码流实体
        /// </summary>
        public MIEntity SubFlowEntity
        {
            get { return _subFlowEntity; }
            set { _subFlowEntity = value; }
        }

        private string _nationalStandardInfo;
        /// <summary>
        /// 上级级联平台信息
        /// </summary>
        public string NationalStandardInfo
        {
            get { return _nationalStandardInfo; }
            set { _nationalStandardInfo = value; }
        }

        #endregion

        /// <summary>
        /// Only monitors and cameras are queried; other types return untouched. A zero return code
        /// with status 0 sets online and any other status offline. A nonzero return code leaves
        /// IsOnLine as it was, and any exception during the query sets IsOnLine true. Each
        /// assignment goes through the IsOnLine setter and so raises StatusNotifyEvent.
        /// </summary>
        public void GetSetState()
        {
            try
            {
                if (this.ObjectType == NPNetObjectType.NPNET_TYPE_MONITOR||
                    this.ObjectType == NPNetObjectType.NPNET_TYPE_CAMERA)
                {
                    int iStatus = 0;
                    int ur = NP_NetSDK.NP_NET_GetObjectStatus(HostServer.Handle, this.ObjectType, this.ObjName, out iStatus);
                    if (ur == 0)
                    {
                        if (iStatus != 0)
                        {
                            this.IsOnLine = false;
                        }
                        else
                        {
                            this.IsOnLine = true;
                        }
                    }
                }
            }
            catch
            {
                this.IsOnLine = true;
            }
        }

        /// <summary>
        /// Returns camera name mapped to status code as reported in the SDK's JSON. A nonzero
        /// return code gives an empty dictionary. Any exception gives null instead, such as
        /// malformed JSON, a missing field, a non-integer status, or a duplicate name hitting
        /// Dictionary.Add.
        /// </summary>
        public Dictionary<string, int> GetSetCameraStatus()
        {
            Dictionary<string, int> rtnDict = null;
            try
            {
                rtnDict = new Dictionary<string, int>();
                // The first attempt uses a 65535-character buffer.
                int len = ushort.MaxValue;
                StringBuilder sb = new StringBuilder(len);
                int lenNeed;

                //设备状态JSON获取
                int ur = NP_NetSDK.NP_NET_GetCameraStatus(HostServer.Handle, string.Empty, sb, len, out lenNeed);
                // When the reported need reaches the capacity, the query is repeated once with one
                // character more than needed: lenNeed 70000 gives a 70001 buffer. The retry's
                // result code replaces the first.
                if (lenNeed >= len)
                {
                    len = lenNeed + 1;
                    sb = new StringBuilder(len);
                    ur = NP_NetSDK.NP_NET_GetCameraStatus(HostServer.Handle, string.Empty, sb, len, out lenNeed);
                }

                if (ur == 0)
                {
                    string data = sb.ToString();
                    // The top level must be a JSON array; each element must carry name and status,
                    // and status must parse as an int.
                    JArray jArray = (JArray)JsonConvert.DeserializeObject(data);
                    if (jArray.Count > 0)
                    {

                        for (int i = 0; i < jArray.Count; i++)
                        {
                            string chlName = jArray[i]["name"].ToString();
                            int status = int.Parse(jArray[i]["status"].ToString());

                            rtnDict.Add(chlName, status);
                        }
                    }
                }

            }
            catch (Exception)
            {
                rtnDict = null;
            }
            return rtnDict;
        }
    }
}
