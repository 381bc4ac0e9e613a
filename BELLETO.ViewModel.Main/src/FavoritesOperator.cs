/*
 * Builds and maintains the favorites tree: the user's favorites model is turned into Entity nodes
 * on the UI dispatcher, with group nodes indexed in RootEntityDic and encoder leaves in
 * ChildEntityDic, and each node gets a context menu. Loading starts at once or when GetEntityEvent
 * arrives; a continuation then marks the load done, selects the root, reorders the tree and
 * recounts online encoders. Add, edit and delete go through the dialogs opened by the Ex*Command
 * methods, which set ConfigType before publishing the window event and reset it to None after
 * Publish returns. Each change is applied to the view tree by UpdateFavOperVMData, which reports
 * deletes through the IsOperSuccess and IsLegal flags that callers read and reset. After that step
 * the change is broadcast with GlobalMethod.OnFavOperUpdataEntity, applied to the model with the
 * *NotRefresh calls and saved with AddUserData.
 */
using ValroRio.Event;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using BELLETO.Model.VideoShare;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// View model for the favorites tree, derived from ConfigControl. After a load its
    /// ObjectControlS holds the root Entity. CurrentObject follows the node selected last, and the
    /// add, edit and delete commands act on that node.
    /// </summary>
    public class FavoritesOperator : ConfigControl
    {

        private Entity _rootEntity;
        /// <summary>
        /// Cancellation source passed to the load task. LoadEntitys creates it when it is null, and
        /// CleanData cancels it and sets it to null, so a reload starts with a new one.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        private string _modeName;
        /// <summary>
        /// Keeps LoadEntitys from running twice. Only the load continuation sets it to true, and
        /// ReLoad sets it back to false.
        /// </summary>
        private bool _isLoad;
        private string _groupName;
        private ControlDataCollection _group;
        private Entity _selectedGroup;
        /// <summary>
        /// Device-tree operator that serves as the picker in the group add and edit dialog.
        /// ExAddCommand and ExEditCommand set it to null, so the EncoderOper getter builds a new
        /// one for each dialog.
        /// </summary>
        private EntityOperator _encoderOper;
        private ICommand _okCommand;
        private ICommand _addFromTreeViewCommand;
        private ICommand _showExplorerCmd;
        /// <summary>
        /// Every Entity built into the tree, groups and leaves alike. It is cleared once each load
        /// finishes, and the add and delete paths keep it up to date afterwards.
        /// </summary>
        private List<Entity> _preSearchList = new List<Entity>(0);
        
        /// <summary>
        /// Group nodes keyed by EntityItem.ObjName, including the root. A key that is already
        /// present is not added again, so the first group with a given ObjName stays indexed.
        /// </summary>
        public Dictionary<string, Entity> RootEntityDic = new Dictionary<string, Entity>();
        /// <summary>
        /// Leaf encoders keyed as ObjName, then "$", then the parent name, so one encoder can sit
        /// in several groups. For example, encoder "cam1" under group "Lobby" gets the key
        /// "cam1$Lobby". During loading, group nodes are also stored here under their bare ObjName.
        /// </summary>
        public Dictionary<string, Entity> ChildEntityDic = new Dictionary<string, Entity>();
        private bool _isRoot = false;
        /// <summary>
        /// Set by the Delete and DeleteAll branches of UpdateFavOperVMData once the view-tree
        /// removal is done. Callers test it before changing the model and set it back to false
        /// afterwards.
        /// </summary>
        private bool IsOperSuccess = false;
        /// <summary>
        /// Set to false by DelGroupIsLegal when an encoder inside a group has live or playback
        /// video open. The DeleteAll branch reads it and restores it to true when it refuses the
        /// delete.
        /// </summary>
        private bool IsLegal = true;
        public List<MIEntity> MEntityInfoList = new List<MIEntity>();
        /// <summary>
        /// Scratch list that the GetEntityByGroupName helpers fill and SetTheTreeChecked reads. It
        /// is cleared before each fill.
        /// </summary>
        private List<MIEntity> MyEntityList = new List<MIEntity>();
        /// <summary>
        /// Running totals shared with GetSearchCount. CountTheOnLineState replaces it with a new,
        /// zeroed instance before each count.
        /// </summary>
        FavoritesOperatorChildCountHelpClass ChildHelp = null;
        private static object objLock = new object();

        public event Action Loaded;
        public string ModeName
        {
            get { return _modeName; }
        }
        /// <summary>
        /// Favorites model taken from the logged-in user's data. It is assigned only during
        /// loading, so LoadGroup and the edit commands need a finished load.
        /// </summary>
        private MIFavorites MFavorites { get; set; }
        /// <summary>
        /// Encoder waiting to be added to favorites. OpenAddEncoderWin sets it and
        /// AddFromTreeViewCommand reads it.
        /// </summary>
        public Entity NeedAddEntity { get; set; }

        public bool IsLoad
        {
            get { return _isLoad; }
            set
            {
                _isLoad = value;
                NotifyChange("IsLoad");
            }
        }
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                NotifyChange("GroupName");
            }
        }
        public ControlDataCollection Group
        {
            // Creates the collection on first read, so bindings and the Clear call in ReLoad never
            // see null.
            get { return _group ?? (_group = new ControlDataCollection()); }
            set
            {
                _group = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// Target group in the add-to-favorites window. OpenAddEncoderWin presets it to the root of
        /// the picker tree.
        /// </summary>
        public Entity SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                _selectedGroup = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Starts loading, either now or when the entity event arrives, and then builds the root
        /// menu. The build runs through a task, so the tree may still be empty when the constructor
        /// returns.
        /// </summary>
        public FavoritesOperator(string modeName)
        {
            _modeName = modeName;
            InitFavoritesOperator(modeName);
            AddRootMeun();
        }

        /// <summary>
        /// When the SDK entity data is already initialised the tree loads at once; otherwise
        /// loading waits for GetEntityEvent. The camera status handler is unsubscribed before it is
        /// subscribed, so repeated calls from ReLoad register it only once. Its events are
        /// delivered on the UI thread.
        /// </summary>
        private void InitFavoritesOperator(string modeName)
        {
            if (GlobalVMData.IsInitMEntity)
            {
                LoadEntitys();
            }
            else
            {
                GlobalManager.EventAggreator.GetEvent<GetEntityEvent>().Subscribe(OnGetEntityEvent);
            }

            if (GlobalVMData.IsGetDeviceStatus)
            {
                GlobalManager.EventAggreator.GetEvent<CameraStatusChangeEvent>()
                    .Unsubscribe(OnCameraStatusDataChangeEvent);
                GlobalManager.EventAggreator.GetEvent<CameraStatusChangeEvent>()
                    .Subscribe(OnCameraStatusDataChangeEvent, ThreadOption.UIThread);
            }
        }

        /// <summary>
        /// Ignores the payload and only loads. CleanData unsubscribes this handler again.
        /// </summary>
        private void OnGetEntityEvent<T>(T x)
        {
            LoadEntitys();
        }

        public bool IsRoot
        {
            get { return _isRoot; }
            set { _isRoot = value; }
        }

        /// <summary>
        /// The whole build runs inside Dispatcher.Invoke because the Entity collections are bound
        /// to the view. The continuation runs after the task ends, whatever its outcome.
        /// </summary>
        private void LoadEntitys()
        {
            if (IsLoad) return;
            if (_cancellationToken == null)
                _cancellationToken = new CancellationTokenSource();
            IsLoad = false;
            Task task = Task.Factory.StartNew(() =>
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Closes video on the nodes of any previous tree and drops the old root
                        // before the rebuild. It also unsubscribes the entity event, so a later
                        // event does not start a second load.
                        CleanData();
                        ObjectControlS.Clear();
                        RootEntityDic.Clear();
                        ChildEntityDic.Clear();
                        MFavorites = GlobalSDKData.UserDataA.UserData.Favorister;
                        // The root wraps the model's root entity and root favorites data.
                        // AddItemMeun is called with isRoot true, so the root gets no edit or
                        // delete entries.
                        MIEntity rootEntity = MFavorites.RootEntity;
                        _rootEntity = new Entity(rootEntity,
                            EntityTypes.Encoder,
                            MFavorites.RootFavorites, _modeName) { RelationObject = this };
                        AddItemMeun(_rootEntity, true);
                        ObjectControlS.Add(_rootEntity);
                        if (_rootEntity != null)
                        {
                            RootEntityDic.Add(_rootEntity.EntityItem.ObjName, _rootEntity);
                        }

                        // Builds the groups and encoders under the root recursively, filling both
                        // dictionaries and the search list.
                        GetChildEntity(_rootEntity, MFavorites.RootFavorites.Child);
                    }));
                }
                catch (Exception exp)
                {
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        throw exp;
                    }));

                    }
                }
            }, _cancellationToken.Token);
            task.ContinueWith(param =>
            {
                // Marks the load done and raises Loaded. Selecting the root fires the selection
                // handler from AddItemMeun, which makes the root CurrentObject. A reorder is then
                // queued, the search list is emptied, ItemChanged fires and the online counts are
                // recomputed from the root.
                InitData();
                IsLoad = true;
                OnLoaded();
                ObjectControlS[0].IsSelected = true;
                UpdateEntityOrder();
                _preSearchList.Clear();
                OnItemChanged();
                CountTheOnLineState(_rootEntity);
            });
        }

        /// <summary>
        /// 分组树（添加到收藏夹窗口的分组，窗口打开时建立）
        /// </summary>
        private void LoadGroup()
        {
            // Rebuilds the groups-only picker tree from the favorites model, with a new root that
            // is selected by default. GetChildGroupEntity skips encoder leaves.
            Group.Clear();
            Entity all = new Entity(MFavorites.RootEntity, EntityTypes.Encoder, _modeName) { RelationObject = this };
            all.IsSelected = true;
            Group.Add(all);
            GetChildGroupEntity(all, MFavorites.RootFavorites.Child);
        }

        /// <summary>
        /// Depth-first build. Each child becomes an Entity under rootEntity, is keyed into
        /// ChildEntityDic and gets its menu. It then recurses when its model entity has children,
        /// or is recorded as a leaf otherwise. A node with children goes into RootEntityDic after
        /// its subtree is built. Children that AddEntity returns as null are skipped.
        /// </summary>
        private void GetChildEntity(Entity rootEntity, List<MIFavoritesData> list)
        {
            _preSearchList.Add(rootEntity);
            foreach (MIFavoritesData data in list)
            {
                Entity entity = rootEntity.AddEntity(data);
                if (entity != null)
                {
                    // An encoder's key includes its parent group's title, so the same encoder in
                    // two groups gets two keys, such as "cam1$Lobby" and "cam1$Gate". A group's
                    // key is its ObjName alone. Only the first entity with a given key is indexed.
                    string KeyStr = string.Empty;
                    if (!entity.FavoritesData.IsGroup)
                        KeyStr = entity.EntityItem.ObjName +"$"+ entity.FavoritesData.Parent.Title;
                    else
                        KeyStr = entity.EntityItem.ObjName;
                    if (!ChildEntityDic.ContainsKey(KeyStr))
                    {
                        ChildEntityDic.Add(KeyStr, entity);
                    }

                    AddItemMeun(entity, false);
                    MIEntity mEntity = data.Entity;
                    entity.RelationObject = this;
                    // Whether a node has children is decided by the model entity's ChildEntitys
                    // count, not by IsGroup. An empty group is therefore handled as a leaf and is
                    // not put into RootEntityDic.
                    if (mEntity.ChildEntitys.Count == 0)
                    {
                        _preSearchList.Add(entity);
                    }
                    else
                    {
                        GetChildEntity(entity, data.Child);
                        if (!RootEntityDic.ContainsKey(entity.EntityItem.ObjName))
                        {
                            RootEntityDic.Add(entity.EntityItem.ObjName, entity);
                        }
                    }
                }
            }
            // Once all children are added, the visible collection is rebuilt from PreData so the
            // tree shows them. The same rebuild follows structural changes throughout this class.
            rootEntity.ObjectControlS = new ControlDataCollection(rootEntity.PreData);
        }

        /// <summary>
        /// Same walk as GetChildEntity, but it skips non-group items and writes to neither
        /// dictionary, which gives the groups-only tree used by LoadGroup. Leaf groups still go
        /// into the search list.
        /// </summary>
        private void GetChildGroupEntity(Entity rootEntity, List<MIFavoritesData> list)
        {
            foreach (MIFavoritesData data in list)
            {
                if (!data.IsGroup) continue;
                Entity entity = rootEntity.AddEntity(data);
                if (entity != null)
                {
                    AddItemMeun(entity, false);
                    MIEntity mEntity = data.Entity;
                    entity.RelationObject = this;
                    if (mEntity.ChildEntitys.Count == 0)
                    {
                        _preSearchList.Add(entity);
                    }
                    else
                        GetChildGroupEntity(entity, data.Child);
                }
            }
            rootEntity.ObjectControlS = new ControlDataCollection(rootEntity.PreData);
        }

        private void UpdateChildEntity()
        {
            ReLoad();
        }

        /// <summary>
        /// Applies one change to the view tree for operMode "Add", "Delete" or "DeleteAll"; any
        /// other value does nothing. Delete and DeleteAll report success only through
        /// IsOperSuccess. When a node is busy they show a message and leave the tree unchanged.
        /// </summary>
        public void UpdateFavOperVMData(MIFavoritesData entity, Entity root, string operMode)
        {
            switch (operMode)
            {
                case "Add":
                    {
                        Entity entityData = root.AddEntity(entity);
                        if (entityData != null)
                        {
                            if (!entity.IsGroup)
                            {
                                // An added encoder's ObjName is first replaced by its
                                // HandleString. Its key then uses the parent's Name, not a
                                // favorites Title.
                                entityData.EntityItem.ObjName = entityData.EntityItem.HandleString;
                                string keyStr = entityData.EntityItem.ObjName + "$" + root.EntityItem.Name;
                                if (!ChildEntityDic.ContainsKey(keyStr))
                                {
                                    ChildEntityDic.Add(keyStr, entityData);
                                }
                            }
                            else
                            {
                                // A new group goes into RootEntityDic by ObjName. The parent's
                                // visible children are rebuilt only when that name was not yet
                                // present.
                                if (!RootEntityDic.ContainsKey(entityData.EntityItem.ObjName))
                                {
                                    RootEntityDic.Add(entityData.EntityItem.ObjName, entityData);
                                    root.ObjectControlS = new ControlDataCollection(root.PreData);
                                }
                            }

                            AddItemMeun(entityData, false);
                            entityData.RelationObject = this;
                            _preSearchList.Add(entityData);
                        }
                    }
                    break;
                case "Delete":
                    // Without favorites data, the root itself is removed through
                    // DeleteEntityInFavEdit, and IsOperSuccess is left unchanged.
                    if (entity == null)
                    {
                        root.DeleteEntityInFavEdit(root);
                    }
                    else
                    {
                        Entity currentDeleteEntity = null;
                        // The key is worked out from the model entity by
                        // GlobalMethod.ChildEntityKey. The checks below refuse the delete, in this
                        // order, when another module holds the node, when live video is open on
                        // it, or when recorded video is playing.
                        string keyStr = GlobalMethod.ChildEntityKey(ChildEntityDic, entity.Entity);
                        ChildEntityDic.TryGetValue(keyStr, out currentDeleteEntity);
                        if (currentDeleteEntity != null)
                        {
                            if (GlobalMethod.IsOccupy(this, keyStr))
                            {
                                MessageBox.Show("节点" + currentDeleteEntity.EntityItem.Name + "被占用，无法删除！");
                                return;
                            }
                            if (currentDeleteEntity.EntityState==EntityStates.RealTime)
                            {
                                MessageBox.Show("节点" + currentDeleteEntity.EntityItem.Name + "打开视频，无法删除！");
                                return;
                            }
                            if (currentDeleteEntity.PlaybackState == EntityStates.Playback)
                            {
                                MessageBox.Show("节点" + currentDeleteEntity.EntityItem.Name + "在播放录像，无法删除！");
                                return;
                            }
                            // Removes the node from its parent, the search list and the index,
                            // then reports success. The caller does the model removal.
                            root.DeleteEntityInFavEdit(currentDeleteEntity);
                            _preSearchList.Remove(currentDeleteEntity);
                            ChildEntityDic.Remove(keyStr);
                            IsOperSuccess = true;
                        }
                    }
                    break;
                 case "DeleteAll":
                    // DelGroupIsLegal first walks the whole group for encoders with open video.
                    // GlobalMethod then checks whether other modules hold nodes in the group. Each
                    // refusal resets its own flag, so the next attempt starts from a clean state.
                    DelGroupIsLegal(root.FavoritesData);
                    if (IsLegal)
                    {
                        if (GlobalMethod.DelGroupIsLegal(this, root.EntityItem.ObjName))
                        {
                            // The group is removed through itself and then from its parent. Only a
                            // group that has a parent leaves RootEntityDic here; DeleteFavEncoder
                            // then clears the index entries of everything beneath it.
                            root.DeleteEntityInFavEdit(root);
                            if (root.ParentObject != null)
                            {
                                Entity parentE = root.ParentObject as Entity;
                                parentE.DeleteEntityInFavEdit(root);
                                RootEntityDic.Remove(root.EntityItem.ObjName);
                            }
                            DeleteFavEncoder(root.FavoritesData.Child);
                            IsOperSuccess = true;
                        }
                        else
                        {
                            MessageBox.Show("组内节点被其他模块占用，请先关闭占用的收藏夹节点!");
                            GlobalMethod.IsLegal = true;
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("组内节点有被占用的收藏夹节点，请先关闭占用的收藏夹节点!");
                        IsLegal = true;
                        return;
                    }
                    

                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Recursive pre-check for DeleteAll. Subgroups are walked; leaves with no model entity or
        /// no indexed view node are skipped; any leaf in live or playback state sets IsLegal to
        /// false. The method never sets IsLegal back to true, so one busy leaf anywhere in the
        /// group decides the result.
        /// </summary>
        private void DelGroupIsLegal(MIFavoritesData Root)
        {
            if(Root.Child.Count==0)
                return;
            foreach(MIFavoritesData item in Root.Child)
            {
                if(item.IsGroup)
                {
                    DelGroupIsLegal(item);
                }
                else
                {
                    Entity currentDeleteEntity = null ;
                    
                    if (item.Entity==null)
                    {
                        continue;
                    }
                    string keyStr = GlobalMethod.ChildEntityKey(ChildEntityDic, item.Entity);
                    ChildEntityDic.TryGetValue(keyStr, out currentDeleteEntity);
                    if (currentDeleteEntity==null)
                    {
                        continue;
                    }
                    if (currentDeleteEntity.EntityState == EntityStates.RealTime || currentDeleteEntity.PlaybackState == EntityStates.Playback)
                     {
                         IsLegal = false;
                    }
                }
            }
        }
        /// <summary>
        /// Removes the index entries of a deleted group's subtree. A subgroup is emptied first and
        /// then dropped from RootEntityDic by ObjName. A leaf is dropped from ChildEntityDic by the
        /// key from GlobalMethod.ChildEntityKey. Items without a model entity are skipped.
        /// </summary>
        private void DeleteFavEncoder(List<MIFavoritesData> MFavdata)
        {
            foreach (MIFavoritesData item in MFavdata)
            {
                if (item.Entity == null)
                {
                    continue;
                }
                if (item.IsGroup)
                {
                    DeleteFavEncoder(item.Child);
                    RootEntityDic.Remove(item.Entity.ObjName);
                }
                else
                {
                    ChildEntityDic.Remove(GlobalMethod.ChildEntityKey(ChildEntityDic, item.Entity));
                }
            }
        }
        /// <summary>
        /// Depth-first tally of the visible encoder nodes under entity. Before each counted encoder
        /// is tested, its online flag is refreshed from the SDK entity. The helper's totals keep
        /// running through nested groups, so each nested group receives the totals counted so far
        /// at the end of its own walk. CountTheOnLineState later overwrites those totals with
        /// per-group counts.
        /// </summary>
        private void GetSearchCount(Entity entity, FavoritesOperatorChildCountHelpClass ChildHelp)
        {
            foreach (Entity data in entity.ObjectControlS)
            {
                if (data.ControlVis == Visibility.Visible && data.EntityItem.EntityType == EntityTypes.Encoder)
                {
                    ChildHelp.AllCount += 1;
                    OnCameraStatusDataChangeEvent(data.EntityItem);
                    if (data.EntityItem.IsOnLine)
                    {
                        ChildHelp.OnLineCount += 1;
                    }
                }
                if (data.ObjectControlS.Count > 0)
                {
                    GetSearchCount(data, ChildHelp);
                }
            }
            // Written back after the subtree walk, so this node holds everything counted for this
            // helper up to now. AllCount is stored as text.
            entity.ChildOnLineCount = ChildHelp.OnLineCount;
            entity.ChildAllCount = ChildHelp.AllCount.ToString();
        }
        #region 编辑修改

        /// <summary>
        /// Walks the tree to the group whose HandleString equals the item's parent handle, then
        /// acts on the matching child under it. Add inserts the item and Edit renames it. Any other
        /// config value deletes it. Returns true once the parent is found, and the search stops at
        /// that first match.
        /// </summary>
        private bool UpdateChildGroupEntity(Entity rootGroup, MIFavoritesData currentItem, ConfigStatusTypes config = ConfigStatusTypes.Add)
        {
            ConfigStatusTypes OperatorMode = config;
            if (currentItem.Parent.HandleString == rootGroup.HandleString)
            {
                if (config == ConfigStatusTypes.Add)
                {
                    rootGroup.AddEntity(currentItem);
                    rootGroup.ObjectControlS = new ControlDataCollection(rootGroup.PreData);
                }
                else if (config == ConfigStatusTypes.Edit)
                {
                    foreach (var item in rootGroup.ObjectControlS)
                    {
                        Entity entity = (Entity)item;
                        if (entity.HandleString == currentItem.HandleString)
                        {
                            entity.ControlName = currentItem.Title;
                            entity.EntityItem.Name = currentItem.Title;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var item in rootGroup.ObjectControlS)
                    {
                        Entity entity = (Entity)item;
                        if (entity.HandleString == currentItem.HandleString)
                        {
                            rootGroup.DeleteEntity(entity);
                            break;
                        }
                    }
                }
                return true;
            }
            else
            {
                bool success = false;
                foreach (var item in rootGroup.ObjectControlS)
                {
                    Entity entity = (Entity)item;
                    success = UpdateChildGroupEntity(entity, currentItem, OperatorMode);
                    if (success) break;
                }
                return success;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Copies the online flag from a camera status message onto the SDK entity with the same
        /// object name. Unknown names are ignored.
        /// </summary>
        private void OnCameraStatusDataChangeEvent(CameraStatusData data)
        {
            MIEntity entity = GlobalSDKData.EntityA.GetEntityByObj(data.CameraObjName);
            if (entity != null) entity.IsOnLine = data.IsOnLine;
        }
        /// <summary>
        /// Works the other way: copies the online flag from the SDK entity with the same ObjName
        /// onto the given entity. GetSearchCount calls it right before counting.
        /// </summary>
        private void OnCameraStatusDataChangeEvent(MIEntity fentity)
        {
            MIEntity mentity = GlobalSDKData.EntityA.GetEntityByObj(fentity.ObjName);
            if (mentity != null) fentity.IsOnLine = mentity.IsOnLine;
        }
        #endregion
        #region Menu
        /// <summary>
        /// Root-level menu with an add-group entry and a refresh entry that starts collapsed.
        /// Refresh passes null to ReLoad, which gets past the self-check in ReLoad(object) and does
        /// a full reload.
        /// </summary>
        private void AddRootMeun()
        {
            ContextMenuData.Clear();
            NormalMenuItemControlData normalMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "添加新组",
                ControlCommand = new DelegateCommand(param => ExAddCommand())
            };
            ContextMenuData.Add(normalMenu);
            normalMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "刷新",
                ControlCommand = new DelegateCommand(param => ReLoad(null)),
                ControlVis = Visibility.Collapsed

            };
            ContextMenuData.Add(normalMenu);
        }

        /// <summary>
        /// Rebuilds a node's menu and hooks its selection, so selecting the node makes it
        /// CurrentObject for the commands. Group nodes get an add entry, and only non-root nodes
        /// get edit and delete. Each call adds another selection handler.
        /// </summary>
        private void AddItemMeun(Entity entity, bool isRoot)
        {
            NormalMenuItemControlData menu;
            NormalMenuItemControlData editMenu, delMenu;

            entity.ContextMenuData.Clear();
            entity.IsSelectedChanged += (sender, e) => { if (entity.IsSelected) CurrentObject = entity; };
            if (entity.EntityItem.EntityType == EntityTypes.FavoritesGroup)
            {
                menu = new NormalMenuItemControlData
                {
                    ControlNameKey = "添加新组",
                    ControlCommand = new DelegateCommand(param => ExAddCommand())
                };
                entity.ContextMenuData.Add(menu);
            }
            editMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "修改",
                ControlCommand = new DelegateCommand(param => ExEditCommand())
            };
            delMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "删除",
                ControlCommand = new DelegateCommand(param => ExDelCommand())
            };
                if (!isRoot)
                {
                    entity.ContextMenuData.Add(editMenu);
                    entity.ContextMenuData.Add(delMenu);

                }
        }
        #endregion
        #region EncoderOper

        /// <summary>
        /// Creates the device-tree operator for the dialog on first use. In edit mode it checks the
        /// encoders already in the current group and clears the add and remove change lists. This
        /// runs at once when the operator has loaded, or in a Loaded handler otherwise. While the
        /// operator is still loading, each read of this property attaches another handler.
        /// </summary>
        public EntityOperator EncoderOper
        {
            get
            {
                if (_encoderOper == null)
                {
                    _encoderOper = new EntityOperator(EntityTypes.Encoder, "Favorites");
                }
                if (_encoderOper.IsLoad)
                {
                    if (ConfigType == ConfigStatusTypes.Edit)
                    {
                        _encoderOper.SelectControlsIniState.Clear();
                        SetTheTreeChecked();
                        _encoderOper.AddObjectControlS.Clear();
                        _encoderOper.SubObjectControlS.Clear();
                    }
                    _encoderOper.IsLoad = true;
                }
                else
                {
                    //异步加载
                    _encoderOper.Loaded += () =>
                        {
                            if (ConfigType == ConfigStatusTypes.Edit)
                            {
                                _encoderOper.SelectControlsIniState.Clear();
                                SetTheTreeChecked();
                                _encoderOper.AddObjectControlS.Clear();
                                _encoderOper.SubObjectControlS.Clear();
                            }
                            _encoderOper.IsLoad = true;
                        };
                }
                return _encoderOper;
            }
        }

        /// <summary>
        /// For each direct encoder child of the current group, checks and expands its control in
        /// the device tree and records it in SelectControlsIniState as checked at start. A control
        /// is looked up by HandleString; if that fails, the text before the first '@' is used, so
        /// "abc@x" falls back to "abc".
        /// </summary>
        private void SetTheTreeChecked()
        {
            if ((Entity)CurrentObject != null)
            {
                MyEntityList.Clear();
                GetEntityByGroupNameNnRecursive(((Entity)CurrentObject).EntityItem);
                if (MyEntityList.Count > 0)
                {
                    ObjectControl oControl;
                    foreach (MIEntity str in MyEntityList)
                    {
                        _encoderOper.ObjectControlsDic.TryGetValue(str.HandleString, out oControl);
                        if (oControl != null)
                        {
                            oControl.IsCheckedThree = true;
                            oControl.IsExpanded = true;
                            _encoderOper.SelectControlsIniState.Add(oControl.HandleString, true);
                        }
                        else
                        {
                            _encoderOper.ObjectControlsDic.TryGetValue(str.HandleString.Split('@')[0].Trim(), out oControl);
                            if (oControl != null)
                            {
                                oControl.IsCheckedThree = true;
                                oControl.IsExpanded = true;
                                _encoderOper.SelectControlsIniState.Add(oControl.HandleString, true);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Collects every leaf under rootEntity at any depth, walking into each node that has
        /// children.
        /// </summary>
        private void GetEntityByGroupName(MIEntity rootEntity)
        {
            foreach (MIEntity entity in rootEntity.ChildEntitys)
            {
                if (entity.ChildEntitys.Count == 0)
                {
                    MyEntityList.Add(entity);
                }
                else
                {
                    GetEntityByGroupName(entity);
                }
            }
        }

        /// <summary>
        /// Collects only the direct children that have no children of their own. Nested subgroups
        /// are not walked, so their encoders are not checked in the picker.
        /// </summary>
        private void GetEntityByGroupNameNnRecursive(MIEntity rootEntity)
        {
            foreach (MIEntity entity in rootEntity.ChildEntitys)
            {
                if (entity.ChildEntitys.Count == 0)
                {
                    MyEntityList.Add(entity);
                }
            }
        }

        #endregion
        #region SubCommand

        /// <summary>
        /// Opens the group dialog in add mode with a new encoder operator and an empty name.
        /// ConfigType stays Add only until Publish returns.
        /// </summary>
        protected override void ExAddCommand()
        {
            _encoderOper = null;
            _groupName = string.Empty;
            ConfigType = ConfigStatusTypes.Add;
            WindowData windowData = new WindowData
            {
                WinName = "添加",
                RefStr = "AddFavoritesGroupCtl",
                DataContext = this
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
            ConfigType = ConfigStatusTypes.None;
        }
        public ICommand OKCommand
        {
            // Bound to the dialog's confirm button. The parameter is the entered name, read with
            // ToString.
            get { return _okCommand ?? (_okCommand = new DelegateCommand(param => ExOKCommand(param))); }
        }

        /// <summary>
        /// 打开收藏到分组窗口（设备树的编码器菜单）
        /// </summary>
        public void OpenAddEncoderWin(Entity encoder)
        {
            // Stores the encoder to add, rebuilds the groups-only tree, preselects its root and
            // opens the add-to-favorites window as a non-dialog window.
            NeedAddEntity = encoder;
            LoadGroup();
            SelectedGroup = (Entity)Group[0];
            WindowData windowData = new WindowData
            {
                WinName = "添加到收藏夹",
                RefStr = "AddEncoderToFavroites",
                DataContext = this,
                IsDialog = false
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
        }

        /// <summary>
        /// Confirms the group dialog. A blank name is rejected, and nothing changes while the
        /// favorites loop in the monitor or TV wall module reports it has started. The target is
        /// CurrentObject, or the root when nothing is selected, moved up to its parent when it is
        /// not a group.
        /// </summary>
        private void ExOKCommand(object sender)
        {
            string name = sender.ToString();
            if (string.IsNullOrWhiteSpace(name))
            {
                MessageBox.Show("名称不能为空");
                _isRoot = false;
                return;
            }
            Entity entity = null;
            if (CurrentObject == null) entity = (Entity)ObjectControlS[0];
            else entity = (Entity)CurrentObject;
            if (entity.EntityType != EntityTypes.FavoritesGroup)
            {
                entity = entity.ParentObject as Entity;
            }

            TVWallManageContent tvwallc = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            MonitorManageContent mannagec = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if ((mannagec != null && mannagec.RealTimeFavLPOper.IsStarted) || (tvwallc !=null && tvwallc.TVWallExplorerOper.TvWallLoopFavOper.IsStarted))
            {
                MessageBox.Show("注意，收藏夹正在进行轮巡，不能做新增操作。", "注意", MessageBoxButton.OK, MessageBoxImage.Stop);
                this.ExOKCommand();
                _isRoot = false;
                return;
            }

            switch (ConfigType)
            {
                case ConfigStatusTypes.Add:
                    // The name must be unique among the target's children, compared by exact
                    // ControlName. Adding "Lobby" next to an existing "Lobby" is refused and the
                    // name box is cleared.
                    if (entity.ObjectControlS.Count(x => x.ControlName == name) > 0)
                    {
                        MessageBox.Show("同级名称不能重复");
                        GroupName = string.Empty;
                        return;
                    }
                    // A No answer, or a closed box that returns None, cancels the operation with
                    // nothing changed.
                    MessageBoxResult result = MessageBox.Show("是否要进行批量添加操作？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Stop);
                    if (result == MessageBoxResult.No || result == MessageBoxResult.None)
                    {
                        return;
                    }
                    BuildNewGroup(entity, name);
                    break;
                case ConfigStatusTypes.Edit:
                    MessageBoxResult result2 = MessageBox.Show("是否要进行批量修改操作？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Stop);
                    if (result2 == MessageBoxResult.No || result2 == MessageBoxResult.None)
                    {
                        return;
                    }
                    EditGroup(entity, name);
                    break;
                case ConfigStatusTypes.None:
                    break;
                default:
                    break;
            }
            // Reached after an add, an edit or a None type. Counts, the order and the shared count
            // refresh then run for the whole tree.
            _groupName = name;
            CountTheOnLineState(_rootEntity);
            GlobalMethod.RefreshFavOperCount(this);
            UpdateEntityOrder();
            ExOKCommand();
            _isRoot = false;
        }

        //新增
        private void BuildNewGroup(Entity root, string name)
        {
            // Creates the group in the model, mirrors it in the tree and the index, and broadcasts
            // the addition. It then adds each visible encoder selected in the picker as a favorite
            // under the new group, each through UpdateFavOperVMData and its own broadcast. The
            // user data is saved once at the end.
            MIFavoritesData mF = MFavorites.AddGroupNotRefresh(name, root.EntityItem, root.FavoritesData);
            Entity entity = root.AddEntity(mF);
            if (!RootEntityDic.ContainsKey(entity.EntityItem.ObjName))
            {
                RootEntityDic.Add(entity.EntityItem.ObjName, entity);
            }
            if (entity != null)
            {
                AddItemMeun(entity, false);
                entity.RelationObject = this;
                _preSearchList.Add(entity);
            }
            root.ObjectControlS = new ControlDataCollection(root.PreData);
            GlobalMethod.OnFavOperUpdataEntity(this, mF, root, "Add");
            foreach (Entity item in _encoderOper.SelectedObjectControlS)
            {
                if (item != null && item.ControlVis == Visibility.Visible)
                {
                    if (item.EntityType != EntityTypes.Encoder) continue;
                    MIFavoritesData data = MFavorites.AddEncoderNotRefresh(item.EntityItem, mF.Entity, mF);
                    UpdateFavOperVMData(data, entity, "Add");
                    GlobalMethod.OnFavOperUpdataEntity(this, data, entity, "Add");

                }
            }
            // Rebuilds the new group's visible children after all encoders are attached.
            entity.ObjectControlS = new ControlDataCollection(entity.PreData);
            GlobalSDKData.UserDataA.AddUserData();
        }
        //编辑
        private void EditGroup(Entity root, string name)
        {
            // Renames only when the model name or the display name differs, and broadcasts an
            // EditName change. ModifyGroupNotRefresh then returns the model group that receives
            // the additions and deletions below.
            if (root.EntityItem.Name != name || root.ControlName != name)
            {
                root.EntityItem.Name = name;
                root.ControlName = name;
                GlobalMethod.OnFavOperUpdataEntity(this, null, root, "EditName");
            }
            MIFavoritesData mF = MFavorites.ModifyGroupNotRefresh(name, root.EntityItem, root.FavoritesData);
            // Encoders newly checked in the picker are added as favorites, the same way as in
            // BuildNewGroup.
            foreach (ControlData data in _encoderOper.AddObjectControlS)
            {
                Entity item = (Entity)data;
                if (item != null && item.ControlVis == Visibility.Visible)
                {
                    if (item.EntityType != EntityTypes.Encoder) continue;
                    MIFavoritesData mifav = MFavorites.AddEncoderNotRefresh(item.EntityItem, mF.Entity, mF);
                    UpdateFavOperVMData(mifav, root, "Add");
                    GlobalMethod.OnFavOperUpdataEntity(this, mifav, root, "Add");
                }
            }
            // For each encoder unchecked in the picker, the group's model children are scanned for
            // one whose handle equals the picker handle up to the first '&'. Only a non-group
            // favorite whose AddHostIp matches the current server IP is removed, and the model
            // changes only when the view-tree delete reported success. The scan stops after the
            // first removal.
            foreach (ControlData data in _encoderOper.SubObjectControlS)
            {
                Entity item = (Entity)data;
                if (item == null) continue;
                for (int i = 0; i < mF.Child.Count; i++)
                {
                    if (mF.Child[i].Entity != null)
                    {
                        if (mF.Child[i].Entity.HandleString ==
                            item.EntityItem.HandleString.Split('&')[0].Trim())
                        {
                            if (!mF.Child[i].IsGroup)
                            {
                                if (mF.Child[i].AddHostIp == GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP)
                                {
                                    UpdateFavOperVMData(mF.Child[i], root, "Delete");
                                    if (IsOperSuccess)
                                    {
                                        GlobalMethod.OnFavOperUpdataEntity(this, mF.Child[i], root, "Delete");
                                        MFavorites.DeleteEncoderNotRefresh(mF.Child[i].Entity, mF.Entity, mF.Child[i]);
                                        IsOperSuccess = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            root.ObjectControlS = new ControlDataCollection(root.PreData);
            GlobalSDKData.UserDataA.AddUserData();
        }

        /// <summary>
        /// Opens the same dialog in edit mode, prefilled with the current node's name. _isRoot
        /// marks an edit of the root, and like ConfigType it is reset after Publish returns.
        /// </summary>
        protected override void ExEditCommand()
        {
            if (CurrentObject == _rootEntity)
            {
                _isRoot = true;
            }
            _encoderOper = null;
            _groupName = ((Entity)CurrentObject).ControlName;
            ConfigType = ConfigStatusTypes.Edit;
            WindowData windowData = new WindowData
            {
                WinName = "编辑",
                RefStr = "AddFavoritesGroupCtl",
                DataContext = this
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
            ConfigType = ConfigStatusTypes.None;
            _isRoot = false;
        }
        /// <summary>
        /// Returns the first open window whose content type is named AddFavoritesGroupCtl, or null
        /// when there is none.
        /// </summary>
        private Window GetAddFavoritesGroupCtl()
        {
            foreach (Window win in Application.Current.Windows)
            {
                if (win.Content == null) continue;
                if (win.Content.GetType().Name == "AddFavoritesGroupCtl")
                {
                    return win;
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes the current node after a Yes answer. The root is never deleted, and nothing
        /// changes while a favorites loop has started. A group goes through DeleteAll and an
        /// encoder goes through Delete on its parent. Only when IsOperSuccess is set does the code
        /// broadcast, update the model, save, recount and run the base delete.
        /// </summary>
        protected override void ExDelCommand()
        {
            MessageBoxResult result = MessageBox.Show("是否要进行删除操作？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Stop);
            if (result == MessageBoxResult.No || result == MessageBoxResult.None)
            {
                return;
            }
            if (((Entity)(CurrentObject)).HandleString == _rootEntity.HandleString)
            {
                return;
            }
            TVWallManageContent tvwallc = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            MonitorManageContent mannagec = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if ((mannagec != null && mannagec.RealTimeFavLPOper.IsStarted) || (tvwallc != null && tvwallc.TVWallExplorerOper.TvWallLoopFavOper.IsStarted))
            {
                MessageBox.Show("注意，收藏夹正在进行轮巡，不能做删除操作。", "注意", MessageBoxButton.OK, MessageBoxImage.Stop);
                this.ExOKCommand();
                return;
            }

            Entity entity = (Entity)(CurrentObject);
            Entity parentE = (entity.ParentObject as Entity);
            if (entity.EntityType == EntityTypes.FavoritesGroup)
            {
                UpdateFavOperVMData(null, entity, "DeleteAll");
                if (IsOperSuccess)
                {
                    GlobalMethod.OnFavOperUpdataEntity(this, null, entity, "DeleteAll");
                    MFavorites.DeleteGroupNotRefresh(parentE.EntityItem, entity.EntityItem, parentE.FavoritesData, entity.FavoritesData);
                    _rootEntity.ObjectControlS = new ControlDataCollection(_rootEntity.PreData);
                    GlobalSDKData.UserDataA.AddUserData();
                    CountTheOnLineState(_rootEntity);
                    GlobalMethod.RefreshFavOperCount(this);
                    base.ExDelCommand();
                    IsOperSuccess = false;
                }
            }
            else
            {
                UpdateFavOperVMData(entity.FavoritesData, parentE, "Delete");
                if (IsOperSuccess)
                {
                    GlobalMethod.OnFavOperUpdataEntity(this, entity.FavoritesData, parentE, "Delete");
                    MFavorites.DeleteEncoderNotRefresh(entity.EntityItem, parentE.EntityItem, entity.FavoritesData);
                    parentE.ObjectControlS = new ControlDataCollection(parentE.PreData);
                    // After an encoder is deleted the root is selected again, so CurrentObject
                    // moves to the root.
                    _rootEntity.IsSelected = true;
                    GlobalSDKData.UserDataA.AddUserData();
                    CountTheOnLineState(_rootEntity);
                    GlobalMethod.RefreshFavOperCount(this);
                    base.ExDelCommand();
                    IsOperSuccess = false;
                }
            }
        }

        #endregion
        public ICommand AddFromTreeViewCommand
        {
            get
            {
                // Checks the loop state, asks for confirmation and then adds NeedAddEntity under
                // SelectedGroup. ExOKCommand and NotifyChange run only when AddEncoder succeeds.
                return _addFromTreeViewCommand ?? (_addFromTreeViewCommand = new DelegateCommand(
                         param =>
                         {
                             TVWallManageContent tvwallc = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                             MonitorManageContent mannagec = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
                             if ((mannagec != null && mannagec.RealTimeFavLPOper.IsStarted) || (tvwallc != null && tvwallc.TVWallExplorerOper.TvWallLoopFavOper.IsStarted))
                             {
                                 MessageBox.Show("注意，收藏夹正在进行轮巡，不能做新增操作。", "注意", MessageBoxButton.OK, MessageBoxImage.Stop);
                                 ExOKCommand();
                                 return;
                             }
                             MessageBoxResult result = MessageBox.Show("是否要进行添加操作？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Stop);
                             if (result == MessageBoxResult.No)
                             {
                                 return;
                             }
                             var am = AddEncoder(NeedAddEntity, SelectedGroup);
                             if (!am) return;
                             ExOKCommand();
                             NotifyChange();
                         }));
            }
        }
        public ICommand ShowExplorerCmd
        {
            get
            {
                return _showExplorerCmd ?? (_showExplorerCmd = new DelegateCommand(param => ExShowExplorerCmd(param)));
            }
        }
        private void ExShowExplorerCmd(object sender)
        {

        }
        /// <summary>
        /// Sorts a node's children and then walks into the sorted collection, so each level is
        /// sorted once, from the top down.
        /// </summary>
        private void UpdateEntityOrder(Entity entity)
        {
            OrderEntity(entity);
            foreach (Entity child in entity.ObjectControlS)
            {
                UpdateEntityOrder(child);
            }
        }
        /// <summary>
        /// Orders nodes by the text of their EntityType in descending order, using the comparer
        /// type in scope. ToList makes the order fixed before the new collection is built.
        /// </summary>
        private IEnumerable<Entity> OrderEntity(System.Collections.IList preData)
        {
            var data = preData.Cast<Entity>();
            StringComparer comparer = new StringComparer();
            data = data
            .OrderByDescending(x => x.EntityType.ToString(), comparer)
            .ToList();
            return data;
        }
        /// <summary>
        /// Adds an encoder under the main-tree group whose HandleString equals that of parent; the
        /// parent may come from the separate picker tree. The add is refused when that group
        /// already holds an encoder with the same handle. On success the model, the view tree, the
        /// broadcast, the order, the counts and the saved user data are all updated.
        /// </summary>
        public bool AddEncoder(Entity entity, Entity parent)
        {
            Entity root = FindEntity((Entity)ObjectControlS[0], parent);
            if (root.ObjectControlS.Count(x => { Entity en = x as Entity; if (en.EntityType == EntityTypes.Encoder) return en.HandleString == entity.HandleString; else return false; }) > 0)
            {
                MessageBox.Show("注意，不能重复添该加节点到同一分组下", "注意", MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }
            MIFavoritesData du = MFavorites.AddEncoderNotRefresh(entity.EntityItem, root.EntityItem, root.FavoritesData);
            UpdateFavOperVMData(du, root, "Add");
            root.ObjectControlS = new ControlDataCollection(root.PreData);
            GlobalMethod.OnFavOperUpdataEntity(this, du, root, "Add");
            UpdateEntityOrder();
            CountTheOnLineState(_rootEntity);
            GlobalMethod.RefreshFavOperCount(this);
            GlobalSDKData.UserDataA.AddUserData();
            return true;
        }
        /// <summary>
        /// Depth-first search from fGroup for the first node with mGroup's HandleString. Returns
        /// null when no node matches.
        /// </summary>
        private Entity FindEntity(Entity fGroup, Entity mGroup)
        {
            if (mGroup.HandleString == fGroup.HandleString)
                return fGroup;
            Entity _result = null;
            foreach (Entity item in fGroup.ObjectControlS)
            {
                _result = FindEntity(item, mGroup);
                if (_result != null)
                {
                    break;
                }
            }
            return _result;
        }

        /// <summary>
        /// Replaces the children with a sorted copy. Items already in the collection keep their
        /// state; only their order changes.
        /// </summary>
        private void OrderEntity(Entity entity)
        {
            entity.ObjectControlS = new ControlDataCollection(OrderEntity(entity.ObjectControlS));
        }

        public void UpdateEntityOrder()
        {
            // Queues the recursive sort on the UI dispatcher, so it runs after the current work
            // and uses whatever _rootEntity holds at that time.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateEntityOrder(_rootEntity);
                }));
        }

        private void OnLoaded()
        {
            if (Loaded != null)
                Loaded();
        }

        public event Action Ordered;


        private void OnOrdered()
        {
            if (Ordered != null)
                Ordered();
        }

        public event Action ItemChanged;

        private void OnItemChanged()
        {
            if (ItemChanged != null)
                ItemChanged();
        }

        /// <summary>
        /// Cancels the load token, closes video on the encoder nodes, drops the root and
        /// unsubscribes the entity event. The dictionaries and collections are cleared elsewhere,
        /// by LoadEntitys and ReLoad.
        /// </summary>
        public override void CleanData()
        {
            if (_cancellationToken != null)
            {
                _cancellationToken.Cancel();
                _cancellationToken = null;
            }
            if (_rootEntity != null)
            {
                CloseEncoderControl(_rootEntity);
                _rootEntity = null;
                GlobalManager.EventAggreator.GetEvent<GetEntityEvent>().Unsubscribe(OnGetEntityEvent);
            }
        }

        /// <summary>
        /// Recursively shuts down the controls of encoders whose module setup has finished. Other
        /// nodes are only walked into.
        /// </summary>
        private void CloseEncoderControl(Entity entity)
        {
            foreach (Entity item in entity.ObjectControlS)
            {
                if (item.EntityType == EntityTypes.Encoder && item.IsInitModuleEnd == true)
                {
                    item.FEncoderCtrl.AppExit();
                    item.FEncoderCtrl.CloseRealTimeVideo();
                    item.FEncoderCtrl.ClosePlaybackVideo();
                }
                CloseEncoderControl(item);
            }
        }

        /// <summary>
        /// Ignores a request that comes from this instance. Any other sender, including null from
        /// the refresh entry, triggers a full reload.
        /// </summary>
        private void ReLoad(object sender)
        {
            if (sender == this) return;
            ReLoad();
        }

        /// <summary>
        /// Full reset: tears down, clears both trees and raises ItemChanged. It then reruns the
        /// setup, which loads at once or waits for the entity event, rebuilds the root menu and
        /// clears the root-edit flag.
        /// </summary>
        public void ReLoad()
        {
            CleanData();
            IsLoad = false;
            ObjectControlS.Clear();
            Group.Clear();
            OnItemChanged();
            InitFavoritesOperator(_modeName);
            AddRootMeun();
            _isRoot = false;
        }
        /// <summary>
        /// Sets ChildOnLineCount and ChildAllCount on the visible groups. When Root's ObjName
        /// contains the favorites label, Root is counted over its whole subtree. Each visible
        /// non-encoder child is then counted with a new helper and recursed into, so its final
        /// numbers cover only its own subtree. For example, a group holding three encoders, two of
        /// them online, ends with 2 online out of "3".
        /// </summary>
        public void CountTheOnLineState(Entity Root)
        {
            if(Root.EntityItem.ObjName.Contains("收藏夹"))
            {
                ChildHelp = new FavoritesOperatorChildCountHelpClass()
                {
                    AllCount = 0,
                    OnLineCount = 0
                };
                GetSearchCount(Root, ChildHelp);
            }

            foreach (Entity entity in Root.ObjectControlS)
            {
                if (entity.EntityItem.EntityType != EntityTypes.Encoder)
                {
                    if (entity.ControlVis == Visibility.Visible)
                    {
                        ChildHelp = new FavoritesOperatorChildCountHelpClass()
                        {
                            AllCount = 0,
                            OnLineCount = 0
                        };
                        GetSearchCount(entity, ChildHelp);
                        CountTheOnLineState(entity);
                    }
                }
            }
        }
    }
}
