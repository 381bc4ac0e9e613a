/*
 * Keeps the user's favorites as two linked trees: a JSON-serialized tree of MFavoritesData nodes
 * (groups and camera channels) and a runtime tree of MEntity objects, with data nodes holding an
 * Entity link to their entity. InitRoot builds an empty root. After stored data has been loaded,
 * InitEntityRoot rebuilds the entity tree from the data tree. The add, delete and modify methods
 * edit both trees together, and the plain versions then raise Update so that subscribers can save.
 * Group and root handle strings have the form name@server-handle.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using BELLETO.Model.ISDK;


namespace BELLETO.Model.PVGSDK
{
    public class MFavorites : MIFavorites
    {
        private string _rootHandleString;
        /// <summary>
        /// Holds the target of the running FindFavoritesData search, shared with
        /// RecursiveFindFavoritesData. It is overwritten at the start of each search, so searches
        /// must not overlap.
        /// </summary>
        private string _currentHandleString;
        private MIServer _fServer;
        private MIEntity _rootEntity;
        private MIFavoritesData _rootFavorites;
        [JsonIgnore]
        public MIServer FServer
        {
            get { return _fServer; }
            set { _fServer = value; }
        }
        [JsonIgnore]
        public MIEntity RootEntity
        {
            get { return _rootEntity; }
            set { _rootEntity = value; }
        }
        /// <summary>
        /// Serialized with type names and a custom converter so the interface-typed tree can be
        /// read back. FServer and RootEntity are left out of the JSON and are restored by InitRoot
        /// or InitEntityRoot.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Objects)]
        [JsonConverter(typeof(MIFavoritesDataConverter))]
        public MIFavoritesData RootFavorites
        {
            get { return _rootFavorites; }
            set { _rootFavorites = value; }
        }

        /// <summary>
        /// Starts an empty tree for this server: root data and root entity share the handle
        /// fixed-name@server-handle, and the root's GroupName is empty. No Update is raised.
        /// </summary>
        public void InitRoot(MIServer server)
        {
            FServer = server;
            _rootHandleString = CreateHandleString(FServer.HandleString, "收藏夹");
            RootEntity = new MEntity("收藏夹",
                                            NPNetObjectType.DEFINEFAVGROUP,
                                     _rootHandleString,
                                            FServer);
            RootEntity.HandleString = _rootHandleString;
            RootFavorites = new MFavoritesData();
            RootFavorites.GroupName = "";
            RootFavorites.HandleString = _rootHandleString;
            RootFavorites.Title = "收藏夹";
            RootFavorites.Entity = RootEntity;
        }

        /// <summary>
        /// Rebuilds the entity tree after RootFavorites has been filled from stored JSON, and
        /// throws if RootFavorites is null. The root entity takes the stored title and handle.
        /// </summary>
        public void InitEntityRoot(MIServer server)
        {
            FServer = server;
            _rootHandleString = CreateHandleString(FServer.HandleString, "收藏夹");
            RootEntity = new MEntity(RootFavorites.Title,
                                            NPNetObjectType.DEFINEFAVGROUP,
                                     RootFavorites.HandleString,
                                            FServer);
            RootEntity.HandleString =RootFavorites.HandleString;
            RootFavorites.Entity = RootEntity;
            InitChildEntity(RootFavorites, RootEntity);
            // Subscribes the save-and-reload handler only when no handler is attached at all, so
            // repeated loads do not stack it.
            if (_delegate_Update == null)
                Update += MFavorites_Update;
        }

        /// <summary>
        /// Asks the global user-data object to save the user data and then load it again.
        /// </summary>
        void MFavorites_Update()
        {
            GlobalSDKData.UserDataA.AddUserData();
            GlobalSDKData.UserDataA.InitUserData();
        }
    
        /// <summary>
        /// Walks one data level: it sets each child's Parent, builds and attaches an MEntity for
        /// each kept child, and recurses into it. Skipped children stay in the data tree but get no
        /// entity node and keep their old Entity.
        /// </summary>
        void InitChildEntity(MIFavoritesData data, MIEntity parent)
        {
            string entityHandle,orgPVG,parentHandleString;
              foreach ( var user in data.Child)
            {
                MIEntity me = null;
                user.Parent = data;
                // A group whose handle lacks this server's IP stays in the data but is left out of
                // the entity tree.
                if (user.IsGroup)
                {
                    if (!user.HandleString.Contains(FServer.LoginInfo.ServerIP))
                        continue;
                    data.IsHasGroupChild = true;
                    me = new MEntity(user.Title,
                        NPNetObjectType.DEFINEFAVGROUP,
                               user.HandleString
                        , FServer);
                    me.HandleString = user.HandleString;
                    parent.ChildEntitys.Add(me);
                    me.ParentEntity = parent;
                    InitChildEntity(user, me);
                }
                else
                {
                    //通道
                    if (string.IsNullOrEmpty(user.HandleString))
                        continue;
                    //如果存在通道
                    if (GlobalSDKData.EntityA.TreeType == EntityTreeTypes.ORG)
                    {
                        // In the ORG tree the lookup key is handle + '&' + an orgPVGInfoDic value,
                        // keyed by the part between the first and second '@', or by the server IP
                        // when there is no '@'. Example: cam@hostA with hostA mapped to P gives
                        // cam@hostA&P. A missing key leaves orgPVG null, which gives cam@hostA&.
                        entityHandle = user.HandleString;
                        orgPVG = string.Empty;
                        if (user.HandleString.Contains("@"))
                        {
                            var splitStr = user.HandleString.Split(new char[] { '@' })[1];
                            GlobalSDKData.EntityA.orgPVGInfoDic.TryGetValue(splitStr, out orgPVG);
                        }
                        else
                        {
                            GlobalSDKData.EntityA.orgPVGInfoDic.TryGetValue(FServer.LoginInfo.ServerIP, out orgPVG);
                        }
                        entityHandle = entityHandle + "&" + orgPVG;
                        // A channel with no matching entity in the global entity list is dropped
                        // from the entity tree.
                        if (GlobalSDKData.EntityA.GetEntityByHandle(entityHandle) == null)
                             continue;
                    }
                    else
                    {
                        if (GlobalSDKData.EntityA.GetEntityByHandle(user.HandleString) == null)
                            continue;
                    }
                 // The object name is the handle up to the first '&' (cam@hostA&P gives
                 // cam@hostA), while HandleString keeps the full text.
                 parentHandleString = user.HandleString.Split(new char[] { '&' })[0];
                    me = new MEntity(user.Title,
                            NPNetObjectType.NPNET_TYPE_CAMERA,
                            parentHandleString,
                            FServer) { IsPTZ = user.IsPTZ, IPAddress = user.IPAddress, Place = user.Place };
                    me.HandleString = user.HandleString;
                    parent.ChildEntitys.Add(me);
                    me.ParentEntity = parent;
                    // Channels are recursed into as well, so any children stored under a channel
                    // are processed too.
                    InitChildEntity(user, me);
                }
                  user.Entity = me;
             }
        }

        /// <summary>
        /// Adds a group to both trees and raises Update. The handle is name@server-handle, so two
        /// groups with the same name share one handle, and FindFavoritesData returns whichever is
        /// found first.
        /// </summary>
        public MIFavoritesData AddGroup(string name,
            MIEntity parent, MIFavoritesData parentData)
        {
            string HandleString = CreateHandleString(FServer.HandleString, name);
            var group = new MEntity(name,
                        NPNetObjectType.DEFINEFAVGROUP,
                        HandleString,
                        FServer);
            group.HandleString = HandleString;
            group.ParentEntity = parent;
            parent.ChildEntitys.Add(group);
            var data = new MFavoritesData() {
                Title = name,
                GroupName = parentData.HandleString,
                HandleString = HandleString,
                Parent = parentData,
                Entity = group,
                IsGroup = true,
                IPAddress = FServer.LoginInfo.ServerIP
            };
            parentData.Child.Add(data);
            parentData.IsHasGroupChild = true;
            OnUpdate();

            return data;
        }

        /// <summary>
        /// Makes the same edits as AddGroup but raises no Update, so this call on its own triggers
        /// no save.
        /// </summary>
        public MIFavoritesData AddGroupNotRefresh(string name,
                         MIEntity parent, MIFavoritesData parentData)
        {
            string HandleString = CreateHandleString(FServer.HandleString, name);
            var group = new MEntity(name,
                        NPNetObjectType.DEFINEFAVGROUP,
                        HandleString,
                        FServer);
            group.HandleString = HandleString;
            group.ParentEntity = parent;
            parent.ChildEntitys.Add(group);
            var data = new MFavoritesData()
            {
                Title = name,
                GroupName = parentData.HandleString,
                HandleString = HandleString,
                Parent = parentData,
                Entity = group,
                IsGroup = true,
                IPAddress = FServer.LoginInfo.ServerIP
            };
            parentData.Child.Add(data);
            parentData.IsHasGroupChild = true;

            return data;
        }

        /// <summary>
        /// Example: item fav with server handle S gives fav@S.
        /// </summary>
        private string CreateHandleString(string handle, string itemName)
        {
             return string.Format("{0}@{1}", itemName, handle);
         
        }

        /// <summary>
        /// Keeps the text before the first '@' and re-bases it on this server's handle, so fav@old
        /// with server S gives fav@S. A handle with no '@' makes Substring throw.
        /// </summary>
        private string CreateHandleString(string handle)
        {
             string itemName = handle.Substring(0, handle.IndexOf('@'));
             return string.Format("{0}@{1}", itemName, FServer.HandleString);
       
        }

        /// <summary>
        /// A null parent means child is the root: the root's children are cleared in both trees and
        /// the root itself stays. Otherwise child is removed from both trees, and IsHasGroupChild
        /// is recomputed from the remaining data children.
        /// </summary>
        public void DeleteGroup(MIEntity parent, MIEntity child, MIFavoritesData parentData, MIFavoritesData childData)
        {
            if (parent == null)
            {//根节点
                child.ChildEntitys.Clear();
                childData.Child.Clear();
                OnUpdate();
                return;
            }
            parent.ChildEntitys.Remove(child);
            parentData.Child.Remove(childData);
            if (!parentData.Child.Exists(x => x.IsGroup))
                parentData.IsHasGroupChild = false;
            OnUpdate();
        }

        /// <summary>
        /// Makes the same edits as DeleteGroup, and its non-root branch raises no Update.
        /// </summary>
        public void DeleteGroupNotRefresh(MIEntity parent, MIEntity child, MIFavoritesData parentData, MIFavoritesData childData)
        {
            if (parent == null)
            {//根节点
                child.ChildEntitys.Clear();
                childData.Child.Clear();
                OnUpdate();
                return;
            }
            parent.ChildEntitys.Remove(child);
            parentData.Child.Remove(childData);
            if (!parentData.Child.Exists(x => x.IsGroup))
                parentData.IsHasGroupChild = false;
        }

        /// <summary>
        /// Renames a group in place: parent is the group's own entity and parentData its own data
        /// node. The handle is rebuilt from the new name, so lookups by the old handle no longer
        /// match.
        /// </summary>
        public MIFavoritesData ModifyGroup(string newName, MIEntity parent, MIFavoritesData parentData)
        {
         string HandleString = CreateHandleString(FServer.HandleString, newName);
            parent.HandleString = HandleString;
            parent.Name = newName;
            parentData.HandleString = HandleString;
            parentData.Title = newName;
            OnUpdate();
            return parentData;
        }

        public MIFavoritesData ModifyGroupNotRefresh(string newName, MIEntity parent, MIFavoritesData parentData)
        {
            string HandleString = CreateHandleString(FServer.HandleString, newName);
            parent.HandleString = HandleString;
            parent.Name = newName;
            parentData.HandleString = HandleString;
            parentData.Title = newName;
            return parentData;
        }

        /// <summary>
        /// Attaches the given entity object itself and stores its full handle string, with this
        /// server's IP as AddHostIp. It then raises Update.
        /// </summary>
        public MIFavoritesData AddEncoder(MIEntity item, MIEntity parent, MIFavoritesData parentData)
        {
            item.ParentEntity = parent;
            parent.ChildEntitys.Add(item);
            MFavoritesData data = new MFavoritesData(){ Title = item.Name, HandleString = item.HandleString, 
                GroupName =parentData.HandleString,Parent = parentData,
                       Entity = item, IsPTZ = item.IsPTZ, IPAddress = item.IPAddress, Place = item.Place,  AddHostIp = FServer.LoginInfo.ServerIP
            };
            parentData.Child.Add(data);
            OnUpdate();
            return data;
        }

        /// <summary>
        /// Unlike AddEncoder, this builds a new entity and cuts the handle at the first '&amp;' and
        /// trims it, so cam@hostA&amp;P is stored as cam@hostA. It raises no Update.
        /// </summary>
        public MIFavoritesData AddEncoderNotRefresh(MIEntity item, MIEntity parent, MIFavoritesData parentData)
        {
            var localItem = new MEntity(item.Name,
                           NPNetObjectType.NPNET_TYPE_CAMERA,
                           item.ObjName,
                           item.HostServer) { HandleString = item.HandleString.Split(new char[] { '&' })[0].Trim(), IsPTZ = item.IsPTZ, IPAddress = item.IPAddress, Place = item.Place };
                localItem.ParentEntity = parent;
                parent.ChildEntitys.Add(localItem);
                var data = new MFavoritesData();
                data.Title = item.Name;
                data.HandleString = item.HandleString.Split(new char[] { '&' })[0].Trim();
                
                data.GroupName = parentData.HandleString;
                data.Parent = parentData;
                data.Entity = localItem;
                data.IsPTZ = item.IsPTZ;
                data.IPAddress = item.IPAddress;
                data.Place = item.Place;
                data.AddHostIp = FServer.LoginInfo.ServerIP;
            parentData.Child.Add(data);
            return data;
        }
        /// <summary>
        /// Renames the entity and the first data child of parentData with the same handle. If no
        /// child matches, Find returns null and the assignment throws.
        /// </summary>
        public void ModifyEncoder(MIEntity item, string newName, MIEntity parent, MIFavoritesData parentData)
        {
            item.Name = newName;
            parentData.Child.Find(x => x.HandleString == item.HandleString).Title = newName;
            OnUpdate();
            return;
        }
        /// <summary>
        /// Here parentData is the channel's own data node, and it is removed from its Parent's
        /// Child list. Its Parent must therefore be set, as the add methods and InitChildEntity do.
        /// </summary>
        public void DeleteEncoder(MIEntity item, MIEntity parent, MIFavoritesData parentData)
        {
            parent.ChildEntitys.Remove(item);

            parentData.Parent.Child.Remove(parentData);
            OnUpdate();
        }

        public void DeleteEncoderNotRefresh(MIEntity item, MIEntity parent, MIFavoritesData parentData)
        {
            parent.ChildEntitys.Remove(item);

            parentData.Parent.Child.Remove(parentData);
        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="item"></param>
        /// <param name="newParentHandleString"></param>
        public void MoveEncoder(MIEntity item, string newParentHandleString)
        {
            OnUpdate();
            return;
        }


        #region UpdateDelegate
        Action _delegate_Update;
        /// <summary>
        /// Adds and removes handlers without a lock. Each accessor reads the delegate, builds the
        /// combined or reduced one, and swaps it in with CompareExchange, retrying when another
        /// thread changed the field in between.
        /// </summary>
        public event Action Update
        {
            add
            {
                Action t_action = _delegate_Update;
                Action action;
                do
                {
                    action = t_action;
                    Action action_merge = (Action)Delegate.Combine(action, value);
                    t_action = System.Threading.Interlocked.CompareExchange(ref _delegate_Update, action_merge, action);
                } while (t_action != action);
            }
            remove
            {
                Action t_action = _delegate_Update;
                Action action;
                do
                {
                    action = t_action;
                    Action action_remove = (Action)Delegate.Remove(action, value);
                    t_action = System.Threading.Interlocked.CompareExchange(ref _delegate_Update, action_remove, action);
                } while (t_action != action);
            }
        }
        /// <summary>
        /// Handlers run synchronously on the calling thread; with none attached, nothing happens.
        /// </summary>
        private void OnUpdate()
        {
            if (_delegate_Update != null)
                _delegate_Update();
        }

        #endregion

        /// <summary>
        /// Runs a depth-first search from RootFavorites for the first data node whose handle equals
        /// the entity's, returning null when none matches.
        /// </summary>
        public MIFavoritesData FindFavoritesData(MIEntity item)
        {
             _currentHandleString = item.HandleString;
            return RecursiveFindFavoritesData(RootFavorites);
        }

       /// <summary>
       /// Checks the node itself, then compares each child's handle before descending into that
       /// child. A null target matches the first node whose handle is also null.
       /// </summary>
       private MIFavoritesData RecursiveFindFavoritesData(MIFavoritesData itemData)
        {
            if (itemData.HandleString == _currentHandleString)
                return itemData;
            if (itemData.Child.Count == 0)
                return null;
            MIFavoritesData findData=null;
            foreach (MIFavoritesData data in itemData.Child)
            {
                if (data.HandleString == _currentHandleString)
                {
                    return data;
                }
                findData=RecursiveFindFavoritesData(data);
                if (findData != null)
                    return findData;
            }
            return findData;
        }
    }

    /// <summary>
    /// A serializable favorites node, either a group or a channel. Entity and IsHasGroupChild are
    /// excluded from JSON and are set again by MFavorites.InitChildEntity.
    /// </summary>
    public class MFavoritesData : MIFavoritesData
    {
        private string _groupName;
        private string _title;
        private String _handleString;
        private String _ipAddress;
        private String _place;
        string _addHost;
        private MIFavoritesData _parent;
        private List<MIFavoritesData> _child;
        private MIEntity _entity;
        private MIEntity _parentEntity;
        private List<MIEntity> _childEntity;
        private bool isPTZ;
        private bool _isgroup;
        private bool _isHasGroupChild;
        public MFavoritesData()
         {
             // Child starts empty so nodes can be added at once, while ChildEntity is left null.
             _child = new List<MIFavoritesData>(0);
         }
        public  string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }
        public  string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public  string HandleString
        {
            get { return _handleString; }
            set { _handleString = value; }
        }
        public  String IPAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        public  string Place
        {
            get { return _place; }
            set { _place = value; }
        }
        public string AddHostIp
        {
            get { return _addHost; }
            set { _addHost = value; }
        }
 
        /// <summary>
        /// Serialized through the converter with type names, and set again by InitChildEntity on
        /// load.
        /// </summary>
        [JsonConverter(typeof(MIFavoritesDataConverter))]
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Objects)]
        public  MIFavoritesData Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public  List<MIFavoritesData> Child
        {
            get { return _child; }
            set { _child = value; }
        }
        [JsonIgnore]
        public  MIEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }
        [JsonIgnore]
        public  MIEntity ParentEntity
        {
            get { return _parentEntity; }
            set { _parentEntity = value; }
        }
        [JsonIgnore]
        public  List<MIEntity> ChildEntity
        {
            get { return _childEntity; }
            set { _childEntity = value; }
        }
        public  bool IsPTZ
        {
            get { return isPTZ; }
            set { isPTZ = value; }
        }
        public  bool IsGroup
        {
            get { return _isgroup; }
            set { _isgroup = value; }
        }
        [JsonIgnore]
        public bool IsHasGroupChild
        {
            get { return _isHasGroupChild; }
            set { _isHasGroupChild = value; }
        }
    }
}
