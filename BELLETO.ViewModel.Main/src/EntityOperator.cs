/*
 * Builds and maintains a view-model tree of Entity nodes that mirrors the SDK entity tree under
 * GlobalSDKData.EntityA.RootEntity, plus a flat list of the same nodes for searching. Loading is
 * driven by GetEntityEvent: LoadEntitys runs the build on a background task, either as a full
 * rebuild or as an incremental merge of flagged changes, and then a continuation refreshes online
 * counts, applies ordering, runs the selection callback and applies pending record states. Changes
 * to collections bound to the UI go through Application.Current.Dispatcher. CleanData cancels a
 * pending load and tears the tree down.
 */
namespace BELLETO.ViewModel.Main
{
    using ValroRio.Event;
    using ValroRio.Log;
    using BELLETO.Model.Common;
    using BELLETO.Model.ISDK;
    using BELLETO.ViewModel;
    using BELLETO.ViewModel.Base;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    public class EntityOperator : BELLETO.ViewModel.Base.OperatorControl
    {
        /// <summary>
        /// Single top node; created once by CreateRootEntity and afterwards only renamed, until
        /// CleanData drops it.
        /// </summary>
        private Entity _rootEntity;
        /// <summary>
        /// Shared by successive loads until CleanData cancels it and sets it to null, so the next
        /// load creates a new one.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        private readonly Action _initSelectedAction;
        private BELLETO.Model.ISDK.EntityTypes _entityUseType;
        private string _moduleUseType;
        /// <summary>
        /// Copy of IsLoad taken by UpdateNotify; false means no load has finished yet, so
        /// LoadEntitys does a full build instead of a merge.
        /// </summary>
        private bool _tmpLoad;
        private bool _isLoad;
        /// <summary>
        /// Flat list of every node added below the root, filled alongside the tree for search.
        /// </summary>
        private List<Entity> _searchObjectControlS;
        private bool _isFliterSearch;
        /// <summary>
        /// Pending client-record states keyed by the string passed to GetObjectControl; applied and
        /// emptied by SetRecordState after each load, and locked with Monitor there.
        /// </summary>
        public static Dictionary<string, bool> RecordStateDic = new Dictionary<string, bool>();
        /// <summary>
        /// Pending server-record states, handled the same way by SetServerRecordState.
        /// </summary>
        public static Dictionary<string, bool> ServerRecordStateDic = new Dictionary<string, bool>();

        public EntityOperator(BELLETO.ViewModel.Base.ControlData controlData, BELLETO.Model.ISDK.EntityTypes entityUseType)
        {
            // The control is added before initialisation, so it sits in the base collection ahead
            // of the root entity that a load adds.
            base.ObjectControlS.Add(controlData);
            this.InitEntityOperator(entityUseType, "");
        }

        public EntityOperator(BELLETO.Model.ISDK.EntityTypes entityUseType) : this(entityUseType, "")
        {
        }

        /// <summary>
        /// Chains to the two-argument constructor, so initialisation (and possibly a load) starts
        /// before the callback field is assigned.
        /// </summary>
        public EntityOperator(BELLETO.Model.ISDK.EntityTypes entityUseType, Action initSelectedAction) : this(entityUseType, "")
        {
            this._initSelectedAction = initSelectedAction;
        }

        public EntityOperator(BELLETO.Model.ISDK.EntityTypes entityUseType, string moduleUseType, Action initSelectedAction) : this(entityUseType, moduleUseType)
        {
            this._initSelectedAction = initSelectedAction;
        }

        public EntityOperator(BELLETO.Model.ISDK.EntityTypes entityUseType, string moduleUseType)
        {
            this.InitEntityOperator(entityUseType, moduleUseType);
        }

        /// <summary>
        /// Cancels the token before teardown so that an exception from a still-running load is not
        /// rethrown on the UI thread.
        /// </summary>
        public override void CleanData()
        {
            if (this._cancellationToken != null)
            {
                this._cancellationToken.Cancel();
                this._cancellationToken = null;
            }
            if (this._rootEntity != null)
            {
                this.CloseEncoderControl(this._rootEntity);
            }
            base.ObjectControlsDic.Clear();
            if (this._searchObjectControlS != null)
            {
                this._searchObjectControlS.Clear();
            }
            // The root's child collection and the base collection are cleared on the UI thread
            // because they are replaced or edited only through the Dispatcher elsewhere.
            Application.Current.Dispatcher.Invoke(new Action(delegate {
                if (this._rootEntity != null)
                {
                    this._rootEntity.ObjectControlS.Clear();
                    this._rootEntity = null;
                    this._objectControlS.Clear();
                }
            }), new object[0]);
            base.NotifyChange();
        }

        /// <summary>
        /// Walks the whole subtree depth-first and calls AppExit only on Encoder nodes whose module
        /// has finished initialising.
        /// </summary>
        private void CloseEncoderControl(Entity entity)
        {
            foreach (Entity entity2 in entity.ObjectControlS)
            {
                if ((entity2.EntityType == BELLETO.Model.ISDK.EntityTypes.Encoder) && entity2.IsInitModuleEnd)
                {
                    entity2.RTEncoderCtrl.AppExit();
                }
                this.CloseEncoderControl(entity2);
            }
        }

        /// <summary>
        /// Returns false when the SDK has no root yet, which makes LoadEntitys skip building
        /// children. On later loads the existing root is kept and only its name and icon key are
        /// refreshed. For example, a PTZ Encoder gets "EntityEncoderExIcoSource" and any other
        /// Encoder gets "EntityEncoderIcoSource".
        /// </summary>
        private bool CreateRootEntity(BELLETO.Model.ISDK.EntityTypes entityUseType, string moduleUseType)
        {
            BELLETO.Model.ISDK.MIEntity rootEntity = GlobalSDKData.EntityA.RootEntity;
            if (rootEntity == null)
            {
                return false;
            }
            if (this._rootEntity != null)
            {
                this._rootEntity.ControlName = rootEntity.Name;
                if ((rootEntity.EntityType == BELLETO.Model.ISDK.EntityTypes.Encoder) && rootEntity.IsPTZ)
                {
                    this._rootEntity.ControlImageKey = $"Entity{rootEntity.EntityType.ToString()}ExIcoSource";
                }
                else
                {
                    this._rootEntity.ControlImageKey = $"Entity{rootEntity.EntityType.ToString()}IcoSource";
                }
            }
            else
            {
                // A null, empty or whitespace-only moduleUseType is passed on as "".
                this._rootEntity = string.IsNullOrWhiteSpace(moduleUseType) ? new Entity(rootEntity, entityUseType, this, "") { RelationObject = this } : new Entity(rootEntity, entityUseType, this, moduleUseType) { RelationObject = this };
                Application.Current.Dispatcher.Invoke(new Action(() => base.ObjectControlS.Add(this._rootEntity)), new object[0]);
            }
            return true;
        }

        /// <summary>
        /// Full build. It recurses depth-first, skips SDK entries marked IsDelete and any entry for
        /// which AddEntity returns null. Each parent's PreData is then copied into the search list
        /// and wrapped in a new collection, so each parent's bound ObjectControlS is replaced once
        /// rather than changed item by item.
        /// </summary>
        private void GetChildEnitity(Entity parent, List<BELLETO.Model.ISDK.MIEntity> childList)
        {
            Entity item;
            foreach (BELLETO.Model.ISDK.MIEntity entity in childList)
            {
                if (entity.IsDelete)
                {
                    continue;
                }
                item = parent.AddEntity(entity);
                if (item != null)
                {
                    item.RelationObject = this;
                    if (entity.ChildEntitys.Count != 0)
                    {
                        this.GetChildEnitity(item, entity.ChildEntitys);
                    }
                }
            }
            this._searchObjectControlS.AddRange(parent.PreData);
            parent.ObjectControlS = new ControlDataCollection(parent.PreData);
        }

        /// <summary>
        /// Incremental merge used on reloads. Only entries flagged IsUpdate are visited, and
        /// recursion goes only into children of those entries, so changes below an unflagged entry
        /// are not seen. If nothing is flagged, the method returns before raising the search-list
        /// notification.
        /// </summary>
        private void GetChildEntityWithTask(Entity parent, List<BELLETO.Model.ISDK.MIEntity> childList)
        {
            List<BELLETO.Model.ISDK.MIEntity> source = childList.FindAll(x => x.IsUpdate);
            if (source.Count == 0)
            {
                return;
            }
            List<Entity> oldList = new List<Entity>();
            // Snapshot of the current children; matching is done against this copy because
            // RemoveEntity changes the parent's data during the loop.
            parent.PreData.ForEach(x => oldList.Add(x));
            foreach (BELLETO.Model.ISDK.MIEntity entity in source)
            {
                BELLETO.Model.ISDK.MIEntity entity4 = entity;
                // Existing nodes are matched by HandleString; a missing match means the SDK entry
                // is new.
                Entity findEntity = oldList.Find(x => x.HandleString == entity4.HandleString);
                if (findEntity != null)
                {
                    if (entity.IsDelete)
                    {
                        // Deleted entries are removed from the parent, from the search list and
                        // from the bound UI collection.
                        parent.RemoveEntity(findEntity);
                        this._searchObjectControlS.Remove(findEntity);
                        Application.Current.Dispatcher.Invoke(new Action(() => parent.ObjectControlS.Remove(findEntity)), new object[0]);
                        continue;
                    }
                    findEntity.ControlName = entity.Name;
                    if ((entity.EntityType == BELLETO.Model.ISDK.EntityTypes.Encoder) && entity.IsPTZ)
                    {
                        findEntity.ControlImageKey = $"Entity{entity.EntityType.ToString()}ExIcoSource";
                    }
                    else
                    {
                        findEntity.ControlImageKey = $"Entity{entity.EntityType.ToString()}IcoSource";
                    }
                    BELLETO.Model.ISDK.MIEntity entity2 = entity;
                    if (entity2.ChildEntitys.Count != 0)
                    {
                        this.GetChildEntityWithTask(findEntity, entity2.ChildEntitys);
                    }
                }
                else
                {
                    // An entry that is both new and deleted is ignored.
                    if (entity.IsDelete)
                    {
                        continue;
                    }
                    Entity childObj = parent.AddEntity(entity);
                    if (childObj != null)
                    {
                        // New nodes are appended to the bound collection on the UI thread, so they
                        // appear at the end until the next ordering pass.
                        Application.Current.Dispatcher.Invoke(new Action(() => parent.ObjectControlS.Add(childObj)), new object[0]);
                        this._searchObjectControlS.Add(childObj);
                        BELLETO.Model.ISDK.MIEntity entity3 = entity;
                        childObj.RelationObject = this;
                        if (entity3.ChildEntitys.Count != 0)
                        {
                            this.GetChildEntityWithTask(childObj, entity3.ChildEntitys);
                        }
                    }
                }
            }
            base.NotifyChange("SearchObjectControlS");
        }

        private void InitEntityOperator(BELLETO.Model.ISDK.EntityTypes entityUseType, string moduleUseType = "")
        {
            this._searchObjectControlS = new List<Entity>();
            this._entityUseType = entityUseType;
            this._moduleUseType = moduleUseType;
            // When the SDK entities are already initialised, the first load starts inside the
            // constructor.
            if (GlobalVMData.IsInitMEntity)
            {
                this.LoadEntitys(true);
            }
            // The Contains check guards against subscribing the same handler of this instance a
            // second time.
            if (!GlobalManager.EventAggreator.GetEvent<GetEntityEvent>().Contains(new Action<bool>(this.LoadEntitys)))
            {
                GlobalManager.EventAggreator.GetEvent<GetEntityEvent>().Subscribe(new Action<bool>(this.LoadEntitys));
            }
            if (!GlobalManager.EventAggreator.GetEvent<GetEntityOnLineStatusEvent>().Contains(new Action<bool>(this.UpdateOnlineState)))
            {
                GlobalManager.EventAggreator.GetEvent<GetEntityOnLineStatusEvent>().Subscribe(new Action<bool>(this.UpdateOnlineState));
            }
        }

        private void InitSearchCollection()
        {
            this.SearchObjectControlS.Clear();
        }

        /// <summary>
        /// Sorts children by SDK object name, display name or the string form of IsOnLine, using
        /// the StringComparer class for comparison. Any other order value returns the input
        /// unchanged and unmaterialised.
        /// </summary>
        private IEnumerable<Entity> OrderEntity(System.Collections.IList preData)
        {
            IEnumerable<Entity> source = preData.Cast<Entity>();
            switch (GlobalVMData.EntityOrder)
            {
                case EntityOrderTypes.NameOrder:
                    source = source.OrderBy<Entity, string>(x => x.EntityItem.ObjName, new StringComparer()).ToList<Entity>();
                    break;

                case EntityOrderTypes.TitleOrder:
                    source = source.OrderBy<Entity, string>(x => x.EntityItem.Name, new StringComparer()).ToList<Entity>();
                    break;

                case EntityOrderTypes.IsOnlineOrder:
                    source = source.OrderBy<Entity, string>(x => x.EntityItem.IsOnLine.ToString(), new StringComparer()).ToList<Entity>();
                    break;
            }
            return source;
        }

        /// <summary>
        /// NoOrder and Empty restore the insertion order kept in PreData. Other orders re-sort the
        /// current ObjectControlS, and in every case the bound collection is replaced.
        /// </summary>
        private void OrderEntity(Entity entity)
        {
            if (((GlobalVMData.EntityOrder == EntityOrderTypes.NoOrder) || (GlobalVMData.EntityOrder == EntityOrderTypes.Empty)))
            {
                entity.ObjectControlS = new ControlDataCollection(entity.PreData);
            }
            else
            {
                entity.ObjectControlS = new ControlDataCollection(this.OrderEntity(entity.ObjectControlS));
            }
        }

        private void SetRecordState()
        {
            // Passed by ref to Monitor.Enter so that the finally block releases the lock only if
            // it was actually taken.
            bool @lock = false;
            // Checked before locking so that the common empty case does not take the lock.
            if (RecordStateDic.Count != 0)
            {
                try
                {
                    Monitor.Enter(RecordStateDic, ref @lock);
                    Entity objCtrl = null;
                    foreach (string str in RecordStateDic.Keys)
                    {
                        // Keys with no matching control are dropped as well, because the whole
                        // dictionary is cleared afterwards.
                        ObjectControl control2 = base.GetObjectControl(str);
                        if (control2 != null)
                        {
                            objCtrl = control2 as Entity;
                            // The found control is cast to Entity and both its menu check state
                            // and its IsClientRecordOpen flag are set.
                            objCtrl.RTEncoderCtrl.ClientRecordMenu.IsChecked = RecordStateDic[str];
                            objCtrl.IsClientRecordOpen = RecordStateDic[str];
                        }
                    }
                    RecordStateDic.Clear();
                }
                finally
                {
                    if (@lock)
                    {
                        Monitor.Exit(RecordStateDic);
                    }
                }
            }
        }

        private void SetServerRecordState()
        {
            bool @lock = false;
            if (ServerRecordStateDic.Count != 0)
            {
                try
                {
                    Monitor.Enter(ServerRecordStateDic, ref @lock);
                    Entity objCtrl = null;
                    foreach (string str in ServerRecordStateDic.Keys)
                    {
                        ObjectControl control2 = base.GetObjectControl(str);
                        if (control2 != null)
                        {
                            objCtrl = control2 as Entity;
                            // Only the server-record menu check state is updated; there is no
                            // companion flag as in SetRecordState.
                            objCtrl.RTEncoderCtrl.ServerRecordMenu.IsChecked = ServerRecordStateDic[str];
                        }
                    }
                    ServerRecordStateDic.Clear();
                }
                finally
                {
                    if (@lock)
                    {
                        Monitor.Exit(ServerRecordStateDic);
                    }
                }
            }
        }

        /// <summary>
        /// Re-sorts the whole tree on a background task, with IsLoad false while it runs so the UI
        /// shows it as loading.
        /// </summary>
        public void UpdateEntityOrder()
        {
            if (this._rootEntity != null)
            {
                Task.Factory.StartNew(delegate {
                    this.IsLoad = false;
                    this.UpdateEntityOrder(this._rootEntity);
                    this.IsLoad = true;
                });
            }
        }

        /// <summary>
        /// Encoder children are not recursed into, so ordering stops at Encoder nodes.
        /// </summary>
        private void UpdateEntityOrder(Entity entity)
        {
            this.OrderEntity(entity);
            foreach (Entity entity2 in entity.ObjectControlS)
            {
                if (entity2.EntityType != BELLETO.Model.ISDK.EntityTypes.Encoder)
                {
                    this.UpdateEntityOrder(entity2);
                }
            }
        }

        /// <summary>
        /// Raises ChildAllCount on the node and on every non-Encoder descendant so that bound
        /// counts are re-read.
        /// </summary>
        private void UpdateEntityOnLineCount(Entity entity)
        {
            entity.NotifyChange("ChildAllCount");
            foreach (Entity entity2 in entity.ObjectControlS)
            {
                if (entity2.EntityType != BELLETO.Model.ISDK.EntityTypes.Encoder)
                {
                    this.UpdateEntityOnLineCount(entity2);
                }
            }
        }

        private void UpdateOnlineState(bool load)
        {
            if (this._rootEntity != null)
            {
                this.UpdateEntityOnLineCount(this._rootEntity);
            }
        }

        /// <summary>
        /// Records whether a load had finished before switching IsLoad off, then collapses the root
        /// and exits Encoder controls before the tree is rebuilt or merged.
        /// </summary>
        public void UpdateNotify()
        {
            this._tmpLoad = this.IsLoad;
            this.IsLoad = false;
            if (this._rootEntity != null)
            {
                this._rootEntity.IsExpanded = false;
                this.CloseEncoderControl(this._rootEntity);
            }
        }

        /// <summary>
        /// The load mode depends on _tmpLoad and load. If no earlier load finished, a full build
        /// runs. After a finished load, load true clears the search list and runs a full build
        /// again. Otherwise GetChildEntityWithTask merges the changes. When a load arrives while
        /// another is still running, IsLoad is false, so UpdateNotify is skipped and _tmpLoad keeps
        /// its earlier value.
        /// </summary>
        private void LoadEntitys(bool load)
        {
            if (this.IsLoad)
            {
                this.UpdateNotify();
            }
            if (this._cancellationToken == null)
            {
                this._cancellationToken = new CancellationTokenSource();
            }
            this.IsLoad = false;
            CancellationToken token = this._cancellationToken.Token;
            // If the token is already cancelled, the task does not start, but the continuation
            // below still runs.
            Task task = Task.Factory.StartNew(delegate {
                try
                {
                    if (this.CreateRootEntity(this._entityUseType, this._moduleUseType))
                    {
                        if (!this._tmpLoad)
                        {
                            this.GetChildEnitity(this._rootEntity, GlobalSDKData.EntityA.RootEntity.ChildEntitys);
                        }
                        else if (load)
                        {
                            this.InitSearchCollection();
                            this.GetChildEnitity(this._rootEntity, GlobalSDKData.EntityA.RootEntity.ChildEntitys);
                        }
                        else
                        {
                            this.GetChildEntityWithTask(this._rootEntity, GlobalSDKData.EntityA.RootEntity.ChildEntitys);
                            // The merge edits the bound collections directly, so the root's
                            // collection change is announced explicitly.
                            this._rootEntity.NotifyChange("ObjectControlS");
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Errors are rethrown on the UI thread only if the load was not cancelled and
                    // the application still exists; otherwise they are swallowed.
                    if (!token.IsCancellationRequested && Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(delegate {
                            throw exp;
                        }), new object[0]);
                    }
                }
            }, this._cancellationToken.Token);
            // Runs whether the load finished, faulted or was cancelled. Online counts are
            // refreshed before ordering, and record states are applied last, after InitData, so
            // they reach the controls built by this load.
            task.ContinueWith(delegate (Task x) {
                this.IsLoad = true;
                this.OnLoaded();
                if (this._rootEntity != null)
                {
                    this.UpdateEntityOnLineCount(this._rootEntity);
                    this.UpdateEntityOrder(this._rootEntity);
                }
                if (this._initSelectedAction != null)
                {
                    this._initSelectedAction();
                }
                base.InitData();
                this.SetRecordState();
                this.SetServerRecordState();
            });
        }

        public void OnChildSelectedChangedEvent(Entity entity)
        {
            if (this.ChildSelectedChangedEvent != null)
            {
                this.ChildSelectedChangedEvent(entity);
            }
        }

        private void OnLoaded()
        {
            if (this.Loaded != null)
            {
                this.Loaded();
            }
        }

        private void OnOrdered()
        {
            if (this.Ordered != null)
            {
                this.Ordered();
            }
        }

        public event Action<Entity> ChildSelectedChangedEvent;

        public event Action Loaded;

        public event Action Ordered;

        /// <summary>
        /// Setting this also updates the shared GlobalVMData.IsInitEntity flag. The main menu's
        /// IsLoaded notification is raised only when the value becomes true.
        /// </summary>
        public bool IsLoad
        {
            get
            {
                return this._isLoad;
            }
            set
            {
                this._isLoad = value;
                GlobalVMData.IsInitEntity = value;
                if (value)
                {
                    GlobalBinding.Instance.MainMenuOper.NotifyChange("IsLoaded");
                }
                base.NotifyChange("IsLoad");
            }
        }

        /// <summary>
        /// Backed by a global value, so all instances share one order. Setting it raises Ordered
        /// but does not re-sort; UpdateEntityOrder does that.
        /// </summary>
        public EntityOrderTypes OrderType
        {
            get
            {
                return GlobalVMData.EntityOrder;
            }
            set
            {
                GlobalVMData.EntityOrder = value;
                this.OnOrdered();
                base.NotifyChange("OrderType");
            }
        }

        /// <summary>
        /// Created on first access if it is null.
        /// </summary>
        public List<Entity> SearchObjectControlS
        {
            get
            {
                return this._searchObjectControlS ?? (this._searchObjectControlS = new List<Entity>());
            }
        }

        public bool IsFliterSearch
        {
            get
            {
                return this._isFliterSearch;
            }
            set
            {
                this._isFliterSearch = value;
            }
        }
    }
}
