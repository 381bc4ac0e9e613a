/*
 * Wraps one point on a planar map, either a child-map link or an encoder, as a selectable map
 * control. The constructor overload fixes one of two modes: Explorer, for viewing and playing
 * video, or Config, for editing and saving the map. In both modes the item listens to the
 * SelectedObjectControlS collection of its PlanarMapItemOperator, so every selection change
 * rebuilds this item's context menu through ManageExplorerMenu or ManageConfigMenu. The related
 * Entity is resolved from the map data's ObjName through GlobalSDKData.EntityA; it drives online
 * checks, video opening, loop-list membership and drag-and-drop. In Config mode, coordinate edits
 * and removals are written back through MPlanarMapAssist.SaveData, while in Explorer mode shine
 * events from the event aggregator add or remove a stop-shine menu entry.
 */
namespace BELLETO.ViewModel.Main
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Windows.Input;
	using System.Windows;

	using ValroRio.Event;

	using BELLETO.Model.ISDK;
	using BELLETO.Model.Data;
	using BELLETO.Model.Common;
	using BELLETO.ViewModel.Base;

    /// <summary>
    /// ParentObject is used as the PlanarMapItemOperator that holds every point of one map, and
    /// ParentObject.ParentObject as the PlanarMapItem for that map; several methods cast to these
    /// types directly.
    /// </summary>
    public class PlanarMapData : ConfigControl
    {
        #region 私有变量

        /// <summary>
        /// Assigned only by the Config constructor. It is used to persist edits and to drop entries
        /// from MMapItemForVMDic.
        /// </summary>
        private readonly MPlanarMapAssist _planarMapA;
        private readonly MMapData _mapData;

        /// <summary>
        /// Set once by the chosen constructor. It decides which menu set is built, whether
        /// coordinate setters save, and how GetEntity obtains the entity.
        /// </summary>
        private readonly ContentModels _contentModel;

        /// <summary>
        /// Its selection collection is subscribed in both constructors; OnDelCommand and
        /// OnDelMapItem detach the handler so a removed point stops reacting to later selection
        /// changes.
        /// </summary>
        private readonly PlanarMapItemOperator _planarMapItemOper;

        /// <summary>
        /// Assigned only by the Config constructor. It supplies the shared Entity instances, looked
        /// up by handle string.
        /// </summary>
        private readonly EntityOperator _entityOper;

        /// <summary>
        /// Entity backing a device point. It stays null for child maps and for points whose ObjName
        /// does not resolve to an SDK object.
        /// </summary>
        private Entity _relationEntity;
        #endregion

        #region 右键菜单
        private NormalMenuItemControlData _gotoMapMenu;

        //地图实体相关
        private NormalMenuItemControlData _openEncoderMenu; //打开视频 / 关闭视频 
        private NormalMenuItemControlData _addLPListMenu;//加入视频轮询列表 
        private NormalMenuItemControlData _delLPListMenu;//从视频轮询列表中移除 
        //编码器相关
        private NormalMenuItemControlData _clusterSymbolMenu;//聚合


        /// <summary>
        /// In Config mode the same remove entry is offered for child maps and encoders, and for
        /// multi-selections.
        /// </summary>
        private NormalMenuItemControlData _removeMenu;

        private NormalMenuItemControlData _delMapMenu;
        private NormalMenuItemControlData _setMapSelectedMenu;

        /// <summary>
        /// Created on the first shine and then reused, so the Contains checks against
        /// ContextMenuData can find it by reference.
        /// </summary>
        private NormalMenuItemControlData _shineMenuItem;
        #endregion

        #region 公共属性
        public MMapData MapDataItem { get { return _mapData; } }
        public Entity RelationEntity
        {
            get { return _relationEntity; }
        }
        #endregion

        #region 界面画面数据
        /// <summary>
        /// Backing value of OpacityP; its setter raises the change notification under the name
        /// Opacity.
        /// </summary>
        double _opacityP;

        private ControlDataCollection _clusterSymbolSource;

        /// <summary>
        /// Drives IsVis: when true the point reports Collapsed.
        /// </summary>
        private bool _isAdded = false;
        /// <summary>
        /// Drives ClusterVis: when true the cluster symbol reports Visible.
        /// </summary>
        private bool _isCenter = false;

        private bool _isOpen;
        #endregion

        #region 构造函数
        /// <summary>
        /// Explorer-mode constructor. No EntityOperator is available here, so the entity is
        /// resolved at once and gets its own Entity instance from GetEntity. Only this overload
        /// subscribes to the two shine events and builds the explorer menu items.
        /// </summary>
        public PlanarMapData(MMapData mapdata, PlanarMapItemOperator planarmapitemoper)
        {
            _mapData = mapdata;
            _contentModel = ContentModels.Explorer;
            _planarMapItemOper = planarmapitemoper;

            // The handle string is derived from ObjName in the same way as DelState's lookup key
            // and OnMMapNodeShineEvent's comparison value.
            this.HandleString = GlobalSDKData.EntityA.GetHandleString(_mapData.ObjName);

            OpacityP = 1.0;
            InitData();

            // Child maps have no device, so the entity lookup is skipped and _isEnabled stays true
            // as InitData left it.
            if (_mapData.EntityObjectType != EntityDataTypes.ChildMap)
            {
                this._relationEntity = this.GetEntity();
                this.ControlName = Name;
                this.OpacityP = 1.0;
            }

            // UIThread delivery keeps the IsShine changes and ContextMenuData edits these handlers
            // make on the dispatcher thread.
            GlobalManager.EventAggreator.GetEvent<EAEntityShineEvent>().Subscribe(OnMMapNodeShineEvent, ThreadOption.UIThread);
            GlobalManager.EventAggreator.GetEvent<StopEntityNodeShineEvent>().Subscribe(StopSelectedShineEvent, ThreadOption.UIThread);
            _planarMapItemOper.SelectedObjectControlS.CollectionChanged += this.SelectedObjectControlSCollectionChanged;

            this.InitExplorerMenu();
        }

        /// <summary>
        /// Config-mode constructor. The entity is taken from the shared EntityOperator, which may
        /// not have finished loading yet.
        /// </summary>
        public PlanarMapData(MMapData mapdata, MPlanarMapAssist planarMapA, PlanarMapItemOperator planarmapitemoper, EntityOperator entityOper)
        {
            _mapData = mapdata;
            _entityOper = entityOper;
            _planarMapItemOper = planarmapitemoper;
            _contentModel = ContentModels.Config;
            _planarMapA = planarMapA;
            OpacityP = 1.0;
            InitData();

            this.HandleString = GlobalSDKData.EntityA.GetHandleString(_mapData.ObjName);

            if (_mapData.EntityObjectType != BELLETO.Model.Data.EntityDataTypes.ChildMap)
            {
                this.OpacityP = 1.0;

                // If the operator is still loading, resolution is deferred to its Loaded event.
                // Until then RelationEntity is null and Name falls back to the stored map name.
                if (entityOper.IsLoad)
                    this._relationEntity = this.GetEntity();
                else
                    entityOper.Loaded += this.EntityOperLoaded;
            }

            _planarMapItemOper.SelectedObjectControlS.CollectionChanged += this.SelectedObjectControlSCollectionChanged;

            this.InitConfigMenu();
        }

        /// <summary>
        /// Runs when the EntityOperator finishes loading. The notification lets bindings to
        /// RelationEntity pick up the value resolved after construction.
        /// </summary>
        void EntityOperLoaded() 
        {
            this._relationEntity = this.GetEntity();
            this.NotifyChange("RelationEntity");
        }

        #endregion

        #region 数据初始化
        /// <summary>
        /// Called from both constructors before the entity is resolved. The icon key is built from
        /// the entity type: an Encoder gives MapEntityEncoderIcoSource, or
        /// MapEntityEncoderExIcoSource when IsPTZ is set. Child maps start enabled; other types
        /// start disabled until GetEntity finds their SDK object.
        /// </summary>
        protected override sealed void InitData()
        {
            _isEnabled = false;

            this._controlImageKey = "MapEntity" + _mapData.EntityObjectType + "IcoSource";
            switch (_mapData.EntityObjectType)
            {
                case EntityDataTypes.Encoder:
                    if (_mapData.IsPTZ)
                        this._controlImageKey = "MapEntity" + _mapData.EntityObjectType + "ExIcoSource";
                    break;
                case EntityDataTypes.ChildMap:
                    _isEnabled = true;
                    break;
            }

            _clusterSymbolSource = new ControlDataCollection();
        }

        /// <summary>
        /// Every point of the map gets this event from the shared collection and decides for itself
        /// whether it is selected. When the selection becomes empty nothing is rebuilt, so the menu
        /// built for the last non-empty selection stays in place.
        /// </summary>
        void SelectedObjectControlSCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ControlDataCollection lListSource = sender as ControlDataCollection;
            if (_contentModel == ContentModels.Explorer && lListSource != null && lListSource.Count > 0)
            {
                this.ManageExplorerMenu();
            }
            else if (_contentModel == ContentModels.Config && lListSource != null && lListSource.Count > 0)
            {
                this.ManageConfigMenu();
            }
        }
        #endregion

        #region 单点 - 右键菜单初始化/管理
        /// <summary>
        /// Creates the explorer menu items once. ManageExplorerMenu then chooses among the same
        /// instances on each selection change.
        /// </summary>
        void InitExplorerMenu()
        {
            _gotoMapMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "跳转",
                ControlCommand = new DelegateCommand(param => ExGotoPlanarmap())
            };
            
            _openEncoderMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "打开视频",
                ControlCommand = new DelegateCommand(param => ExMouseDoubleClickCommand())
            };

            _addLPListMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "添加至轮巡列表",
                ControlCommand = new DelegateCommand(ExAddLPList)
            };

            _delLPListMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "从轮巡列表中移除",
                ControlCommand = new DelegateCommand(param => ExDelLPList())
            };
        }
        
        /// <summary>
        /// Clears and rebuilds this point's menu. With one selection, only the selected point gets
        /// entries: go-to for a child map, and for a playable encoder the open-video entry plus
        /// either the add or the remove loop-list entry. With several selected, the go-to,
        /// open-video and shine entries follow the same rules for this point if it is selected. The
        /// loop-list entry is added only when this point's entity is among the selected encoders'
        /// entities, with a separator placed first if other entries already exist.
        /// </summary>
        public void ManageExplorerMenu()
        {
            this.ContextMenuData.Clear();
            if (ParentObject.SelectedObjectControlS.Count <= 0)
                return;

            // With no planar map module content registered, the menu is left empty.
            var lManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (lManageContent == null)
                return;

            var lMapLoopTestOper = lManageContent.PlanarMapExplorerOper.MapLoopTestOper;

            if (ParentObject.SelectedObjectControlS.Count == 1)
            {
                // The direct cast assumes the selection holds only PlanarMapData; any other item
                // would throw here.
                var lPlanarMapData = (PlanarMapData)this.ParentObject.SelectedObjectControlS[0];

                // Points other than the single selected one keep an empty menu.
                if (lPlanarMapData != this)
                    return;

                if (_mapData.EntityObjectType == EntityDataTypes.ChildMap)
                    this.ContextMenuData.Add(_gotoMapMenu);

                // Video entries require real-time play permission and a device that is either
                // online or marked IsAllowOperate.
                if (_mapData.EntityObjectType == EntityDataTypes.Encoder
                    && GlobalBinding.Instance.AccessOper.IsPlayRealTime
                    && _relationEntity != null
                    && (_relationEntity.IsOnLine || _relationEntity.IsAllowOperate))
                {
                    this.ContextMenuData.Add(_openEncoderMenu);

                    // AddTest is the same check ExAddLPList uses before AddItem: when it returns
                    // true the add entry is shown, otherwise the remove entry.
                    this.ContextMenuData.Add(lMapLoopTestOper.AddTest(_relationEntity) ? _addLPListMenu : _delLPListMenu);
                }

                // The Contains guard keeps the stop-shine entry from being added twice.
                if (_isShine && !ContextMenuData.Contains(_shineMenuItem))
                    this.ContextMenuData.Add(_shineMenuItem);
            }
            else
            {
                // The loop body runs only for the element that is this point, so it adds entries
                // only when this point is part of the selection.
                foreach (PlanarMapData planarMapData in ParentObject.SelectedObjectControlS)
                {
                    if (planarMapData == this)
                    {
                        if (_mapData.EntityObjectType == EntityDataTypes.ChildMap)
                            this.ContextMenuData.Add(_gotoMapMenu);

                        if (_mapData.EntityObjectType == EntityDataTypes.Encoder
                            && GlobalBinding.Instance.AccessOper.IsPlayRealTime
                            && _relationEntity != null
                            && (_relationEntity.IsOnLine || _relationEntity.IsAllowOperate))
                        {
                            this.ContextMenuData.Add(_openEncoderMenu);
                        }

                        if (_isShine && !ContextMenuData.Contains(_shineMenuItem))
                            this.ContextMenuData.Add(_shineMenuItem);
                    }
                }

                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                {
                    // Gathers the RelationEntity of every selected encoder point; an unresolved
                    // encoder contributes a null entry.
                    var lRelatedObjs = this.ParentObject.SelectedObjectControlS
                        .Cast<PlanarMapData>()
                        .Where(planarMapData => planarMapData.MapDataItem.EntityObjectType == EntityDataTypes.Encoder)
                        .Select(planarMapData => planarMapData.RelationEntity)
                        .ToList();

                    // Example: three encoders are selected and this one is online, so a separator
                    // is added after open-video and then the add or remove loop entry.
                    if (_relationEntity != null && lRelatedObjs.Contains(_relationEntity) && (_relationEntity.IsOnLine || _relationEntity.IsAllowOperate))
                    {
                        if (this.ContextMenuData.Count > 0)
                            this.ContextMenuData.Add(new SeparatorControlData());

                        this.ContextMenuData.Add(lMapLoopTestOper.AddTest(_relationEntity)
                            ? _addLPListMenu : _delLPListMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the child map this point links to. It matches the point's DataPath against the IDs
        /// of the current map's direct children. Single throws when no child, or more than one
        /// child, has that ID.
        /// </summary>
        void ExGotoPlanarmap()
        {
            var lManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (lManageContent == null)
                return;

            var lRootItem = ((ObjectControl)lManageContent.PlanarMapExplorerOper.PlanarMapOper).CurrentObject as PlanarMapItem;
            if (lRootItem == null)
                return;

            var lChildrenItem = lRootItem.ObjectControlS.Cast<PlanarMapItem>().ToList();
            var lItem = lChildrenItem.Where(a => a.MPlanarMapItem.ID == _mapData.DataPath).Single();

            ((ObjectControl)lManageContent.PlanarMapExplorerOper.PlanarMapOper).CurrentObject = lItem;
            lManageContent.PlanarMapExplorerOper.PlanarMapDockOper.ShowPlanExplorerControl(lItem);
        }

        /// <summary>
        /// Writes the sender's longitude and latitude into the operator's PointX and PointY before
        /// asking it to open a video window for this point's entity.
        /// </summary>
        void ExOpenEncoderEvent(object sender)
        {
            PlanarMapData lData = sender as PlanarMapData;
            if (lData == null)
                return;

            PlanarMapItemOperator lOper = this.ParentObject as PlanarMapItemOperator;
            if (lOper == null)
                return;

            lOper.PointX = lData.Longitude;
            lOper.PointY = lData.Latitude;
            lOper.OpenVideoWin(this.RelationEntity);
        }

        /// <summary>
        /// Adds every selected encoder's entity to the loop list in one batch, not just this
        /// point's. Each entity's RelationObject is pointed back at its map point. AddTest on the
        /// whole list gates AddItem, and when IsPlanarOpenLoopList is set the info tab opens at
        /// index 0.
        /// </summary>
        protected void ExAddLPList(object param)
        {
            var lManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (lManageContent == null)
                return;

            var lMapLoopTestOper = lManageContent.PlanarMapExplorerOper.MapLoopTestOper;
            var lLpList = new List<Entity>();
            // Null entities are filtered out before EntityType is read, so the order of the two
            // Where calls matters.
            foreach (PlanarMapData planarMapData in ParentObject.SelectedObjectControlS
                .Cast<PlanarMapData>()
                .Where(item => item.RelationEntity != null)
                .Where(mapdata => mapdata.RelationEntity.EntityType == EntityTypes.Encoder))
            {
                lLpList.Add(planarMapData.RelationEntity);
                planarMapData.RelationEntity.RelationObject = planarMapData;
            }

            if (lLpList.Count == 0)
                return; 

            if (lMapLoopTestOper.AddTest(lLpList))
                lMapLoopTestOper.AddItem(lLpList);

            if (lManageContent.PlanarMapExplorerOper.PlanarMapOper.IsPlanarOpenLoopList)
            {
                lManageContent.PlanarMapExplorerOper.IsInfoTabOpen = true;
                lManageContent.PlanarMapExplorerOper.InfoTabIndex = 0;
            }
        }

        /// <summary>
        /// Applies removal to each selected encoder point through that point's own ExDelLPCmd,
        /// which also closes its video and rebuilds its menu.
        /// </summary>
        void ExDelLPList()
        {
            var lManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (lManageContent == null)
                return;

            foreach (PlanarMapData planarMapData in ParentObject.SelectedObjectControlS
                .Cast<PlanarMapData>()
                .Where(item => item.RelationEntity != null)
                .Where(mapdata => mapdata.RelationEntity.EntityType == EntityTypes.Encoder))
            {
                planarMapData.ExDelLPCmd();
            }
        }
        #endregion

        /// <summary>
        /// Creates the three config menu items once; ManageConfigMenu picks among them on each
        /// selection change.
        /// </summary>
        void InitConfigMenu()
        {
            _removeMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "移除",
                ControlCommand = new DelegateCommand(param => ExRemove())
            };

            _delMapMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "删除",
                ControlCommand = new DelegateCommand(param => ExDelMap())
            };

            _setMapSelectedMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "跳转",
                ControlCommand = new DelegateCommand(param => ExSetMapSelected())
            };
        }

        /// <summary>
        /// Config counterpart of ManageExplorerMenu. With one selection, a selected child map gets
        /// go-to, delete and remove, and a selected encoder gets only remove. With several
        /// selected, every point that receives the event gets remove, and go-to and delete with
        /// separators are added only as described on the condition below.
        /// </summary>
        void ManageConfigMenu()
        {
            this.ContextMenuData.Clear();
            if (ParentObject.SelectedObjectControlS.Count <= 0)
                return;

            if (ParentObject.SelectedObjectControlS.Count == 1)
            {
                var lPlanarMapData = (PlanarMapData)this.ParentObject.SelectedObjectControlS[0];

                if (lPlanarMapData != this)
                    return;

                if (_mapData.EntityObjectType == EntityDataTypes.ChildMap)
                {
                    this.ContextMenuData.Add(_setMapSelectedMenu);

                    this.ContextMenuData.Add(_delMapMenu);

                    this.ContextMenuData.Add(_removeMenu);
                }

                if (_mapData.EntityObjectType == EntityDataTypes.Encoder)
                    this.ContextMenuData.Add(_removeMenu);
            }
            else
            {
                // This condition holds only when this point is itself a child map and is among the
                // selected items.
                if (ParentObject.SelectedObjectControlS.Cast<PlanarMapData>().Where(planarMapData => this._mapData.EntityObjectType == EntityDataTypes.ChildMap).Any(planarMapData => planarMapData == this))
                {
                    this.ContextMenuData.Add(_setMapSelectedMenu);
                    this.ContextMenuData.Add(new SeparatorControlData());
                    this.ContextMenuData.Add(_delMapMenu);
                    this.ContextMenuData.Add(new SeparatorControlData());
                }

                this.ContextMenuData.Add(_removeMenu);
            }
        }

        /// <summary>
        /// Removes every selected point, not just this one. It loops over a copied list rather than
        /// the live selection collection.
        /// </summary>
        void ExRemove()
        {
            var lPlanarMapDatas = ((ObjectControl)_planarMapItemOper).SelectedObjectControlS.Cast<PlanarMapData>().ToList();
            foreach (var planarMapData in lPlanarMapDatas)
            {
                planarMapData.OnDelCommand();
            }
        }

        /// <summary>
        /// Deletes only the child-map points in the selection; encoder points in it are left in
        /// place.
        /// </summary>
        void ExDelMap()
        {
            var lPlanarMapDatas = ((ObjectControl)_planarMapItemOper).SelectedObjectControlS.Cast<PlanarMapData>().ToList();
            foreach (var planarMapData in lPlanarMapDatas)
            {
                if (planarMapData.MapDataItem.EntityObjectType == EntityDataTypes.ChildMap)
                    this.OnDelMapItem(planarMapData);
            }
        }

        /// <summary>
        /// Deletes a child map entirely. The child PlanarMapItem is found by the point's
        /// HandleString among the root item's controls. It is then taken out of the root's
        /// ChildrenList and ObjectControlS, and the point is taken out of MapDataList,
        /// MMapItemForVMDic and the operator. The child is marked deleted, then IntCount is reset
        /// and SaveData is called.
        /// </summary>
        public void OnDelMapItem(PlanarMapData planarMapData)
        {
            var lManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (lManageContent == null)
                return;

            var lRootItem = ParentObject.ParentObject as PlanarMapItem;
            if (lRootItem == null)
                return;

            var lItem = lRootItem.GetObjectControl(planarMapData.HandleString) as PlanarMapItem;
            if (lItem == null)
                return;

            lRootItem.MPlanarMapItem.ChildrenList.Remove(lItem.MPlanarMapItem);
            lRootItem.ObjectControlS.Remove(lItem);

            lRootItem.MPlanarMapItem.MapDataList.Remove(planarMapData.MapDataItem);
            _planarMapA.MMapItemForVMDic.Remove(planarMapData.MapDataItem);
            lRootItem.PanarMapItemOper.ObjectControlS.Remove(planarMapData);
            // The handler is detached on the deleted point's own operator; without this, the
            // removed point would keep rebuilding its menu when the selection changes.
            planarMapData._planarMapItemOper.SelectedObjectControlS.CollectionChanged -= planarMapData.SelectedObjectControlSCollectionChanged;

            lRootItem.SetMapDelState(lItem);
            _planarMapA.IntCount = 0;
            _planarMapA.SaveData();
        }

        /// <summary>
        /// Makes the linked child map the current item in the config tree. The operator's current
        /// object and selection are cleared first, so no point of the previous map stays selected.
        /// </summary>
        void ExSetMapSelected()
        {
            var lManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (lManageContent == null)
                return;

            var lRootItem = ParentObject.ParentObject as PlanarMapItem;
            if (lRootItem == null)
                return;

            var lItem = lRootItem.GetObjectControl(this.HandleString) as PlanarMapItem;
            if (lItem == null)
                return;

            lRootItem.PanarMapItemOper.CurrentObject = null;
            lRootItem.PanarMapItemOper.SelectedObjectControlS.Clear();

            lRootItem.CurrentObject = lItem;
        }

        #region 属性
        public EntityDataTypes EntityDataType
        {
            get { return _mapData.EntityObjectType; }
        }

        /// <summary>
        /// Encoder points show their entity's ControlName once the entity is resolved; child maps
        /// and unresolved points show the stored map name. The setter always writes the map data,
        /// so for a resolved encoder the getter keeps returning the entity's name.
        /// </summary>
        public string Name
        {
            get 
            {
                if (_mapData.EntityObjectType != EntityDataTypes.ChildMap
                    && this._relationEntity != null)
                    return this._relationEntity.ControlName;

                return this._mapData.Name;                
            }
            set 
            {
                this._mapData.Name = value;
                this.NotifyChange();
            }
        }

        /// <summary>
        /// In Config mode every set calls SaveData at once; in Explorer mode only the in-memory
        /// model changes. Latitude and Angle follow the same rule.
        /// </summary>
        public double Longitude
        {
            get { return _mapData.Longitude; }
            set
            {
                _mapData.Longitude = value;
                if (_contentModel == ContentModels.Config)
                    _planarMapA.SaveData();
                this.NotifyChange();
            }
        }

        public double Latitude
        {
            get { return _mapData.Latitude; }
            set
            {
                _mapData.Latitude = value;
                if (_contentModel == ContentModels.Config)
                    _planarMapA.SaveData();
                this.NotifyChange();
            }
        }

        public double Angle
        {
            get { return _mapData.Angle; }
            set
            {
                _mapData.Angle = value;
                if (_contentModel == ContentModels.Config)
                    _planarMapA.SaveData();
                this.NotifyChange();
            }
        }

        public string EntityName
        {
            get { return _mapData.EntityName; }
            set
            {
                _mapData.EntityName = value;
                this.NotifyChange("EntityName");
            }
        }

        /// <summary>
        /// Child maps return their DataPath; every other type returns the related entity's
        /// FullPath.
        /// </summary>
        public string ChildMapDataPath
        {
            get
            {
                if (_mapData.EntityObjectType != EntityDataTypes.ChildMap)
                {
                    return this._relationEntity.FullPath;
                }
                return _mapData.DataPath;
            }
        }

        public double OpacityP
        {
            get { return _opacityP; }
            set
            {
                this._opacityP = value;
                this.NotifyChange("Opacity");
            }
        }

        public ControlDataCollection ClusterSymbolSource
        {
            get { return _clusterSymbolSource; }
            set { this._clusterSymbolSource = value; }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                this.NotifyChange("IsOpen");
            }
        }

        /// <summary>
        /// Computed from IsAdded, whose setter raises the IsVis notification.
        /// </summary>
        public Visibility IsVis
        {
            get
            {
                if (this.IsAdded)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public bool IsAdded
        {
            get { return _isAdded; }
            set 
            { 
                _isAdded = value;
                this.NotifyChange("IsVis");
            }
        }

        /// <summary>
        /// Computed from IsCenter, whose setter raises the ClusterVis notification.
        /// </summary>
        public Visibility ClusterVis
        {
            get
            {
                if (this.IsCenter)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public bool IsCenter
        {
            get { return _isCenter; }
            set 
            { 
                _isCenter = value;
                this.NotifyChange("ClusterVis");
            }
        }

        private ICommand _mouseDragCmd;
        /// <summary>
        /// The command is created on first access and then cached.
        /// </summary>
        public ICommand MouseDragCmd
        {
            get { return this._mouseDragCmd ?? (this._mouseDragCmd = new DelegateCommand(ExMouseDragCommand)); }
        }
        
        /// <summary>
        /// param is the drag source element. The drag carries every selected encoder entity, not
        /// only this point's, and requires real-time play permission. One entity is passed as a
        /// single Entity, several as a List&lt;Entity&gt;, so drop targets must accept both shapes.
        /// DoDragDrop blocks until the drag ends.
        /// </summary>
        private void ExMouseDragCommand(object param)
        {
            if (param == null)
                return;

            if(!GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                return;

            var lDrags = new List<Entity>();
            foreach (var planarMapData in ((ObjectControl)ParentObject).SelectedObjectControlS.Cast<PlanarMapData>())
            {
                if (planarMapData.RelationEntity == null) continue;
                var lDrag = planarMapData.RelationEntity;
                if (lDrag.EntityType != EntityTypes.Encoder) continue;
                lDrags.Add(planarMapData.RelationEntity);
                // RelationObject lets a drop target reach the map point behind each dragged
                // entity.
                planarMapData.RelationEntity.RelationObject = planarMapData;
            }

            if (lDrags.Count == 0) return;

            if (lDrags.Count == 1)
            {
                var lDrag = lDrags[0];
                DragDrop.DoDragDrop((DependencyObject)param, lDrag, DragDropEffects.All);
            }
            else
            {
                DragDrop.DoDragDrop((DependencyObject)param, lDrags, DragDropEffects.All);
            }
        }

        protected ICommand _goToEntityCmd;
        public ICommand GoToEntityCmd
        {
            get { return this._goToEntityCmd ?? (this._goToEntityCmd = new DelegateCommand(ExGoToEntityCommand)); }
        }

        /// <summary>
        /// The sender is ignored; selection and centering are done by GotoEntityItemByDC.
        /// </summary>
        public void ExGoToEntityCommand(object sender)
        {
            this.GotoEntityItemByDC();
        }

        private ICommand _delLPCmd;
        public ICommand DelLPCmd
        {
            get { return this._delLPCmd ?? (this._delLPCmd = new DelegateCommand(p => ExDelLPCmd())); }
        }

        /// <summary>
        /// Closes any video for this entity and removes this point from the loop collection,
        /// stopping the loop once the collection is empty. It then rebuilds the explorer menu so
        /// that the add entry can be offered again.
        /// </summary>
        public void ExDelLPCmd()
        {
            var lManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (lManageContent == null)
                return;

            var lOper = lManageContent.PlanarMapExplorerOper.MapLoopTestOper;
            var lVideoOper = lManageContent.PlanarMapExplorerOper.VideoWinOper;

            lVideoOper.CloseByObject(this._relationEntity);

            lOper.PlanarMapItemCol.Remove(this);
            if (lOper.PlanarMapItemCol.Count == 0)
                lOper.OnStopCmd();

            this.ManageExplorerMenu();
        }

        private ICommand _pointChangedCmd;
        public ICommand PointChangedCmd
        {
            get { return this._pointChangedCmd ?? (this._pointChangedCmd = new DelegateCommand(p => ExPointChangedCmd())); }
        }

        void ExPointChangedCmd()
        {
        }

        /// <summary>
        /// Double-click: child maps navigate to their map, and encoders toggle video when real-time
        /// play is permitted. An offline device posts a status message and stops there unless
        /// IsAllowOperate is set.
        /// </summary>
        protected override void ExMouseDoubleClickCommand()
        {
            if (!GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                return;

            if (_mapData.EntityObjectType == EntityDataTypes.ChildMap)
            {
                this.ExGotoPlanarmap();
            }
            else if (_mapData.EntityObjectType == EntityDataTypes.Encoder)
            {
                if (_relationEntity == null)
                    return;

                if (!_relationEntity.IsOnLine)
                {
                    var lStatusInfo = new StatusInfo
                    {
                        StatusType = StatusTypes.Msg,
                        Description = string.Format("【{0}】设备处于断线状态", this._relationEntity.FullPath)
                    };
                    GlobalMethod.SetCurrentStatusInfo(lStatusInfo);

                    if (!_relationEntity.IsAllowOperate)
                    {
                        return;
                    }                    
                }

                var lPointOper = this.ParentObject as PlanarMapItemOperator;
                if (lPointOper != null)
                {
                    // No encoder in the video window opens this one. A different encoder is
                    // replaced only if this entity's RealTimeCount is 0, and the same encoder
                    // closes the window. For example, if another encoder is showing and this
                    // entity's RealTimeCount is 2, nothing happens.
                    if (lPointOper.RealTimeVideoWin.RelationEncoder == null)
                    {
                        this.ExOpenEncoderEvent(this);
                    }
                    else
                    {
                        if (_relationEntity.RealTimeCount == 0 && lPointOper.RealTimeVideoWin.RelationEncoder != this._relationEntity)
                            this.ExOpenEncoderEvent(this);
                        else if (lPointOper.RealTimeVideoWin.RelationEncoder == this._relationEntity)
                            lPointOper.RealTimeVideoWin.CloseVideoWin();
                    }
                }
            }
        }

        /// <summary>
        /// The base delete command is routed to OnDelCommand, the same path the remove menu entry
        /// uses.
        /// </summary>
        protected override void ExDelCommand()
        {
            this.OnDelCommand();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Looks up the SDK object by ObjName and enables the point only if it is found. In
        /// Explorer mode a new Entity is built and its state changes update the open or close video
        /// menu text. In Config mode the operator's shared Entity is reused and marked Added.
        /// IsEnabled is notified in every case.
        /// </summary>
        Entity GetEntity()
        {
            var lMIEntity = GlobalSDKData.EntityA.GetEntityByObj(_mapData.ObjName);
            _isEnabled = lMIEntity != null;

            Entity lEntity = null;
            if (lMIEntity != null)
            {
                if (this._contentModel == ContentModels.Explorer)
                {
                    lEntity = new Entity(lMIEntity, EntityTypes.Encoder, "");
                    lEntity.EntityStateChanged += this.EntityEntityStateChanged;
                    this._controlToolTip = lEntity.HandleString;
                }

                if (this._contentModel == ContentModels.Config)
                {
                    lEntity = (Entity)_entityOper.GetObjectControl(lMIEntity.HandleString);
                    lEntity.EntityState = EntityStates.Added;
                    lEntity.PlanarMapEncoderCtrl.SetEncoderAdded();
                    this._controlToolTip = lEntity.HandleString;
                }

                this.ControlName = lEntity.ControlName;
            }

            this.NotifyChange("IsEnabled");
            return lEntity;
        }

        /// <summary>
        /// Sets the video menu text from the encoder shown in the real-time window, or in the
        /// temporary window when the real-time one has none. It uses the same open-or-close rule as
        /// ExMouseDoubleClickCommand.
        /// </summary>
        void EntityEntityStateChanged(object sender, EventArgs e)
        {
            PlanarMapItemOperator lOper = this.ParentObject as PlanarMapItemOperator;
            if (lOper != null)
            {
                Entity lEntity = lOper.RealTimeVideoWin.RelationEncoder;
                if (lEntity == null)
                    lEntity = lOper.TempVideoWin.RelationEncoder;

                if (lEntity == null)
                {
                    _openEncoderMenu.ControlName = "打开视频";
                }
                else
                {
                    if (_relationEntity.RealTimeCount == 0 && lEntity != this._relationEntity)
                        _openEncoderMenu.ControlName = "打开视频";
                    else if (lEntity == this._relationEntity)
                        _openEncoderMenu.ControlName = "关闭视频";
                }
            }
        }

        /// <summary>
        /// Removes this point from the map. The related entity is reset through DelState and the
        /// point is taken out of its parent and operator lists. For child maps the config add menu
        /// is refreshed. Finally the entity's state is restored and the map is saved.
        /// </summary>
        public void OnDelCommand()
        {
            var lManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if(lManageContent != null)
                DelState(_mapData, lManageContent.PlanarMapConfigOper._entityOper);
            ParentObject.ObjectControlS.Remove(this);
            _planarMapItemOper.SelectedObjectControlS.CollectionChanged -= this.SelectedObjectControlSCollectionChanged;

            var lOper = ParentObject as PlanarMapItemOperator;
            if (lOper != null)
                lOper.planarMapItem.MapDataList.Remove(_mapData);

            if (_mapData.EntityObjectType == EntityDataTypes.ChildMap)
            {
                if (lManageContent != null)
                {
                    var lPlanarMapOper = lManageContent.PlanarMapConfigOper.PlanarMapOper;
                    lPlanarMapOper.ReflashAddMenu();
                }
            }

            if (RelationEntity != null)
            {
                RelationEntity.EntityState = EntityStates.Normal;
                RelationEntity.PlanarMapEncoderCtrl.SetEncoderUnAdded();
            }

            this._planarMapA.IntCount = 0;
            _planarMapA.SaveData();
        }

        /// <summary>
        /// Finds the entity in the given operator by the handle string derived from ObjName,
        /// returns it to the Normal, un-added state, and drops the map data from the VM dictionary.
        /// </summary>
        public void DelState(MMapData planarMap, EntityOperator entityOper)
        {
            string lKey = GlobalSDKData.EntityA.GetHandleString(planarMap.ObjName);

            var lEntity = entityOper.GetObjectControl(lKey) as Entity;
            if (lEntity != null)
            {
                lEntity.EntityState = EntityStates.Normal;
                lEntity.PlanarMapEncoderCtrl.SetEncoderUnAdded();
            }

            _planarMapA.MMapItemForVMDic.Remove(planarMap);
        }

        /// <summary>
        /// Selects only this point and centers the map on its coordinates. Existing selections are
        /// cleared from a copied list, and any child-map points still marked selected are cleared
        /// as well.
        /// </summary>
        public void GotoEntityItemByDC()
        {
            var lNotSelected = ParentObject.SelectedObjectControlS.ToList();
            foreach (var controlData in lNotSelected)
            {
                controlData.IsSelected = false;
            }

            foreach (PlanarMapData planarMapData in ParentObject.ObjectControlS)
            {
                if (planarMapData._mapData.EntityObjectType == EntityDataTypes.ChildMap
                    && planarMapData.IsSelected)
                {
                    planarMapData.IsSelected = false;
                }
            }

            this.IsSelected = true;
            var lPlanarMapItem = (PlanarMapItem)ParentObject.ParentObject;
            lPlanarMapItem.CenterPoint = new Point(this.Longitude, this.Latitude);
        }

        /// <summary>
        /// Only Explorer points react. The event's object name is turned into a handle string and
        /// compared with this point's own handle string.
        /// </summary>
        private void OnMMapNodeShineEvent(EAEntityShineData data)
        {
            if (_contentModel == ContentModels.Explorer)
            {
                var lHandleString = GlobalSDKData.EntityA.GetHandleString(data.EntityObjName);
                if (lHandleString == this.HandleString)
                    this.IsShine = true;
            }
        }

        private void StopShine()
        {
            if (_isShine)
                this.IsShine = false;
        }

        /// <summary>
        /// param is expected to be an Entity; it is matched by handle string, so a different Entity
        /// instance for the same device still stops this point's shine.
        /// </summary>
        private void StopSelectedShineEvent(object param)
        {
            var lEntity = (Entity)param;
            if (lEntity != null && _relationEntity != null && lEntity.HandleString == _relationEntity.HandleString)
                StopShine();
        }

        /// <summary>
        /// Called when IsShine changes; it adds or removes the stop-shine menu entry.
        /// </summary>
        protected override void IsShineChanged()
        {
            if (_isShine)
                this.AddShineMenuItem();
            else
                this.RemoveShineMenuItem();
        }

        /// <summary>
        /// Adds the stop-shine entry once and marks the parent map item as shining, so the shine
        /// shows at map level as well.
        /// </summary>
        public void AddShineMenuItem()
        {
            if (_shineMenuItem == null)
                _shineMenuItem = new NormalMenuItemControlData
                {
                    ControlName = "停止闪烁",
                    ControlCommand = new DelegateCommand(param => StopShine())
                };

            if (!this.ContextMenuData.Contains(_shineMenuItem))
                this.ContextMenuData.Add(_shineMenuItem);

            if(this.ParentObject != null && this.ParentObject.ParentObject != null)
                this.ParentObject.ParentObject.IsShine = true;
        }

        /// <summary>
        /// Removes the entry, lets the parent map item re-check its own shine entry, and then
        /// publishes the stop event for this entity. Other points with the same handle receive that
        /// event through StopSelectedShineEvent; the _isShine guard in StopShine keeps the
        /// publishing from looping.
        /// </summary>
        private void RemoveShineMenuItem()
        {
            if (this.ContextMenuData.Contains(_shineMenuItem))
                this._contextMenuData.Remove(_shineMenuItem);

            if(this.ParentObject != null && this.ParentObject.ParentObject != null)
                ((PlanarMapItem)this.ParentObject.ParentObject).TestShineMenuItem();

            GlobalManager.EventAggreator.GetEvent<StopEntityNodeShineEvent>().Publish(this._relationEntity);
        }
        #endregion
    }
}
