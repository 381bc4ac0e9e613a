/*
 * Wraps one map data record (MMapData) as a view-model object on a GIS map, in one of two modes:
 * Explorer for viewing and Config for editing. Each constructor sets the icon key and handle
 * string, resolves the related device Entity, and then builds the mode's menu items through
 * InitContenxtMenu. ManageSingeContextMenu and ManageMultiContextMenu rebuild the context menu
 * from those prebuilt items. Position is kept in the MMapData's Longitude and Latitude. The
 * SpatialReference, Envelope and MapPoint setters convert to or from these values, and Angle and
 * MapPoint also persist through the map assist. Patrol-list, locate and open-video actions are
 * passed to listeners through events, and shine state adds or removes a "stop shine" menu item and
 * is shared with other subscribers through the event aggregator.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using ESRI.ArcGIS.Client.Geometry;
using System.Windows.Input;
using ExtendCtl.ArcGIS;
using System.Windows;
using PERegister.Model;
using ValroRio.Event;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// GIS地图信息
    /// 运行时机：GIS地图管理、GIS地图导航
    /// 项目名称：GIS地图对象
    /// </summary>
    public class GISMapData : ConfigControl
    {
        /// <summary>
        /// 地图配置助手
        /// </summary>
        private readonly MGISMapAssist _gisMapA;

        /// <summary>
        /// 操作对象
        /// </summary>
        private readonly EntityOperator _entityOper;

        /// <summary>
        /// 内容类型
        /// </summary>
        private readonly ContentModels _contentModel;

        /// <summary>
        /// 地图内容数据
        /// </summary>
        private readonly MMapData _mapData;

        /// <summary>
        /// 空间参考对象
        /// </summary>
        private SpatialReference _spatialReference;

        /// <summary>
        /// 关联设备
        /// </summary>
        private Entity _relationEntity;

        /// <summary>
        /// 打开视频菜单
        /// </summary>
        private NormalMenuItemControlData _openEncoderMenu;

        /// <summary>
        /// 从轮巡列表中移除菜单
        /// </summary>
        private NormalMenuItemControlData _delLPListMenu;
        /// <summary>
        /// 将当前摄像机位置添加到轮巡列表菜单
        /// </summary>
        private NormalMenuItemControlData _addLPListMenu;
        /// <summary>
        /// 移除菜单项
        /// </summary>
        private NormalMenuItemControlData _removeMenu;
        /// <summary>
        /// 数据矩形
        /// </summary>
        private Envelope _envelope;
        /// <summary>
        /// 数据点
        /// </summary>
        private MapPoint _mapPoint;
        /// <summary>
        /// 在巡轮列表中
        /// </summary>
        private bool _isInLPList = false;
        /// <summary>
        /// 定位到图上命令
        /// </summary>
        private ICommand _panToPointCmd;
        /// <summary>
        /// 从列表中删除命令
        /// </summary>
        private ICommand _elLPCmd;
        /// <summary>
        /// 停止闪烁菜单
        /// </summary>
        private NormalMenuItemControlData _shineMenuItem;

        #region 属性

        /// <summary>
        /// 内容模块
        /// </summary>
        public ContentModels ContentModel
        {
            get { return _contentModel; }
        }
        /// <summary>
        /// 地图数据
        /// </summary>
        public MMapData MapDataItem
        {
            get { return _mapData; }
        }
        /// <summary>
        /// 空间参考对象
        /// </summary>
        public SpatialReference SpatialReference
        {
            // Write-only setter, and its WKID is needed later. It converts the stored geographic
            // position into the target reference and stores it as a zero-size envelope whose
            // minimum and maximum are the same point. Assign this before the Envelope setter is
            // used, because that setter reads _spatialReference.WKID.
            set
            {
                _spatialReference = value;

                MapPoint tempPoint = new MapPoint(Longitude, Latitude);
                MapPoint webMercPoint = (MapPoint)WebMercatorHepler.FromGeographic(_spatialReference.WKID, tempPoint);
                _envelope = new Envelope(webMercPoint, webMercPoint);
                NotifyChange();
            }
        }

        private FrameworkElement _relationElement;
        public FrameworkElement RelationElement
        {
            get { return _relationElement; }
            set { _relationElement = value; }
        }
        /// <summary>
        /// 关联设备
        /// </summary>
        public Entity RelationEntity
        {
            get
            {
                // A null lookup result is not cached, so each read while the entity is missing
                // runs GetEntity again. That call also resets _isEnabled, raises IsEnabled and, in
                // Explorer mode, creates and subscribes a fresh Entity wrapper.
                return _relationEntity ?? (_relationEntity = GetEntity());
            }
        }

        #endregion

        /// <summary>
        /// 构造函数：查看数据的
        /// </summary>
        /// <param name="mapData">数据</param>
        /// <param name="gisMapA">配置助手</param>
        public GISMapData(MMapData mapData, MGISMapAssist gisMapA)
        {
            _mapData = mapData;
            _gisMapA = gisMapA;

            //初始化内容菜单数据项
            _contentModel = ContentModels.Explorer;
            // PTZ devices use the "Ex" icon variant. For example, an Encoder type with IsPTZ true
            // gives the key "MapEntityEncoderExIcoSource", and without PTZ it gives
            // "MapEntityEncoderIcoSource".
            if (_mapData.IsPTZ)
                _controlImageKey = "MapEntity" + _mapData.EntityObjectType + "ExIcoSource";
            else
                _controlImageKey = "MapEntity" + _mapData.EntityObjectType + "IcoSource";
            // The handle string is derived from the object name through the SDK. The shine handler
            // and the entity lookups compare against this value.
            base.HandleString = GlobalSDKData.EntityA.GetHandleString(_mapData.ObjName);

            //初始化设备对象
            _relationEntity = GetEntity();

            // Both subscriptions deliver on the UI thread, because their handlers change IsShine
            // and the context menu collection. Only this Explorer constructor subscribes to them.
            GlobalManager.EventAggreator.GetEvent<EAEntityShineEvent>().Subscribe(OnMMapNodeShineEvent, ThreadOption.UIThread);      //订阅闪烁设备事件
            GlobalManager.EventAggreator.GetEvent<StopEntityNodeShineEvent>().Subscribe(StopSelectedShineEvent, ThreadOption.UIThread);     //订阅停止闪烁设备事件

            // Must come after _contentModel is assigned, since InitContenxtMenu chooses which menu
            // items to create from it.
            InitContenxtMenu();
        }
        /// <summary>
        /// 函数：配置时构造方法
        /// </summary>
        /// <param name="mapData">地图数据</param>
        /// <param name="gisMapA">配置助手</param>
        /// <param name="entityOper">相关对象操作器</param>
        public GISMapData(MMapData mapData, MGISMapAssist gisMapA, EntityOperator entityOper)
        {
            _mapData = mapData;
            _gisMapA = gisMapA;
            _entityOper = entityOper;
            // Config mode resolves the entity from the EntityOperator's existing objects, so the
            // lookup is deferred until the operator reports it has loaded.
            _contentModel = ContentModels.Config;

            //初始化内容菜单数据项
            if (_mapData.IsPTZ)
                _controlImageKey = "MapEntity" + _mapData.EntityObjectType + "ExIcoSource";
            else
                _controlImageKey = "MapEntity" + _mapData.EntityObjectType + "IcoSource";
            base.HandleString = GlobalSDKData.EntityA.GetHandleString(_mapData.ObjName);

            //初始化设备对象
            if (entityOper.IsLoad) _relationEntity = GetEntity();
            else entityOper.Loaded += EntityOperLoaded;

            // The menu is built even if the entity is not yet resolved. In Config mode the remove
            // item does not depend on the entity.
            InitContenxtMenu();
        }
        /// <summary>
        /// 设备加载完成
        /// </summary>
        private void EntityOperLoaded()
        {
            // Runs when a Config-mode operator finishes loading. The RelationEntity notification
            // makes bindings read the entity that GetEntity just marked as Added.
            _relationEntity = GetEntity();
            NotifyChange("RelationEntity");
        }

        #region 打开内容菜单

        /// <summary>
        /// 初始化单选列表菜单
        /// </summary>
        public void InitContenxtMenu()
        {
            // Only the items for the current mode are created, so the other mode's fields stay
            // null. The Manage…ContextMenu methods read only the fields for the same mode.
            switch (_contentModel)
            {
                case ContentModels.Explorer:
                    // Reuses the double-click command, so opening from the menu goes through
                    // ExMouseDoubleClickCommand with the same permission, online and toggle
                    // checks.
                    _openEncoderMenu = new NormalMenuItemControlData
                    {
                        ControlName = "打开视频",
                        ControlCommand = MouseDoubleClickCommand,
                    };
                    _addLPListMenu = new NormalMenuItemControlData
                     {
                         ControlName = "添加至轮巡列表",
                         ControlCommand = new DelegateCommand(ExAddLPList),
                     };
                    _delLPListMenu = new NormalMenuItemControlData
                     {
                         ControlName = "从轮巡列表中移除",
                         ControlCommand = new DelegateCommand(param=>ExDelLPList()),
                     };
                    break;
                case ContentModels.Config:
                    _removeMenu = new NormalMenuItemControlData
                    {
                        ControlName = "移除",
                        ControlCommand = DelCommand,
                    };
                    break;
            }
        }

        /// <summary>
        /// 管理单选内容菜单
        /// </summary>
        public void ManageSingeContextMenu()
        {
            // The menu is cleared and rebuilt on every call, so the items shown always reflect the
            // current state.
            ContextMenuData.Clear();
            switch (_contentModel)
            {
                case ContentModels.Explorer:
                    // Video items appear only for an encoder when real-time play is allowed, the
                    // entity was found, and the device is online or allowed to operate anyway. In
                    // Explorer mode _isEnabled is true only when GetEntity built an entity, so the
                    // short-circuit guards the _relationEntity access.
                    if (_mapData.EntityObjectType == EntityDataTypes.Encoder && GlobalBinding.Instance.AccessOper.IsPlayRealTime && _isEnabled && (_relationEntity.IsOnLine || _relationEntity.IsAllowOperate))
                    {
                        ContextMenuData.Add(_openEncoderMenu);
                        // Exactly one patrol-list item is shown: "add" when the device is not in
                        // the list, and "remove" when it is.
                        ContextMenuData.Add(!IsInLPList ? _addLPListMenu : _delLPListMenu);
                        if (_isShine && !ContextMenuData.Contains(_shineMenuItem)) ContextMenuData.Add(_shineMenuItem);
                    }
                    break;
                case ContentModels.Config:
                    ContextMenuData.Add(_removeMenu);
                    break;
            }
        }

        /// <summary>
        /// 管理多选菜单
        /// </summary>
        public void ManageMultiContextMenu()
        {
            ContextMenuData.Clear();
            switch (_contentModel)
            {
                case ContentModels.Explorer:
                    // In the multi-select menu the shine item is added whether or not the video
                    // items qualify. With haveItem true and shining, the order is [open video,
                    // stop shine, separator, add/remove]; with haveItem false and shining, it is
                    // just [stop shine].
                    bool haveItem = _mapData.EntityObjectType == EntityDataTypes.Encoder && GlobalBinding.Instance.AccessOper.IsPlayRealTime && _isEnabled && (_relationEntity.IsOnLine || _relationEntity.IsAllowOperate);
                    if (haveItem)
                        ContextMenuData.Add(_openEncoderMenu);
                    if (_isShine && !ContextMenuData.Contains(_shineMenuItem)) ContextMenuData.Add(_shineMenuItem);
                    if (haveItem && ContextMenuData.Count > 0) ContextMenuData.Add(new SeparatorControlData());
                    if (haveItem)
                    {
                        ContextMenuData.Add(!IsInLPList ? _addLPListMenu : _delLPListMenu);
                    }
                    break;
                case ContentModels.Config:
                    ContextMenuData.Add(_removeMenu);
                    break;
            }
        }
        /// <summary>
        /// 执行添加至轮巡列表
        /// </summary>
        /// <param name="param"></param>
        private void ExAddLPList(object param)
        {
            // The "as" cast means nothing happens when the GIS module is absent or of another
            // type. The actual adding is done by whoever handles AddLPListEvent, which receives
            // the loop operator.
            GISMapManageContent mapManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage] as GISMapManageContent;
            if (mapManageContent != null)
            {
                #region 添加地图轮巡设备
                PlanarMapLPOperator mapLoop = mapManageContent.GISMapExploreOper.MapLoopTestOper;
                OnAddLPListEvent(mapLoop);

                #endregion

                #region 打开地图轮巡信息窗口
                // Switches to the first info tab when the group is set to open the loop list on
                // add.
                if (mapManageContent.GISMapExploreOper.GISMapDataGroupOper.IsGISOpenLoopList)
                {
                    mapManageContent.GISMapExploreOper.IsInfoTabOpen = true;
                    mapManageContent.GISMapExploreOper.InfoTabIndex = 0;
                }
                #endregion
            }
        }
        /// <summary>
        /// 执行从列表中移除
        /// </summary>
        private void ExDelLPList()
        {
            // Mirrors ExAddLPList. Removal is delegated to DelLPListEvent handlers together with
            // the loop operator.
            GISMapManageContent mapManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage] as GISMapManageContent;
            if (mapManageContent != null)
            {
                PlanarMapLPOperator mapLoop = mapManageContent.GISMapExploreOper.MapLoopTestOper;
                OnDelLPListEvent(mapLoop);
            }
        }
        #endregion

        #region 数据属性

        /// <summary>
        /// 标题
        /// </summary>
        public string Name
        {
            get { return _mapData.Name; }
            set 
            {
                // Writes through to the MMapData without saving, unlike Angle and MapPoint.
                _mapData.Name = value; 
                NotifyChange();
            }
        }
        /// <summary>
        /// 经度
        /// </summary>
        public double Longitude
        {
            get { return _mapData.Longitude; }
            set
            {
                // Changing the coordinate does not refresh the cached _mapPoint or _envelope;
                // those are rebuilt only through their own setters or SpatialReference.
                _mapData.Longitude = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 纬度
        /// </summary>
        public double Latitude
        {
            get { return _mapData.Latitude; }
            set
            {
                _mapData.Latitude = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 角度
        /// </summary>
        public double Angle
        {
            get { return _mapData.Angle; }
            set
            {
                _mapData.Angle = value;
                // Every angle change is persisted immediately through the map assist.
                _gisMapA.SaveData();            //保存数据
                NotifyChange();
            }
        }

        /// <summary>
        /// 数据矩形
        /// </summary>
        public Envelope Envelope
        {
            get { return _envelope; }
            set
            {
                // The envelope's center is converted back to geographic coordinates using the WKID
                // set through SpatialReference. The Longitude and Latitude setters each raise
                // their own change before Envelope's notification, but they do not save.
                _envelope = value;
                MapPoint centerPoint = _envelope.GetCenter();
                MapPoint tempPoint = (MapPoint)WebMercatorHepler.ToGeographic(_spatialReference.WKID,centerPoint);
                Longitude = tempPoint.X;
                Latitude = tempPoint.Y;
                NotifyChange();
            }
        }
        /// <summary>
        /// 数据点
        /// </summary>
        public MapPoint MapPoint
        {
            get
            {
                // Built lazily in WGS84 (WKID 4326) from the current coordinates and then cached.
                // Later Longitude or Latitude edits do not change it unless MapPoint is assigned.
                return _mapPoint ?? (_mapPoint = new MapPoint(Longitude, Latitude,new SpatialReference(4326)));
            }
            set
            {
                // X and Y are copied directly into Longitude and Latitude with no projection
                // conversion, so callers pass a geographic point. The change is then saved.
                _mapPoint = value;
                Longitude = _mapPoint.X;
                Latitude = _mapPoint.Y;
                _gisMapA.SaveData();            //保存数据
                NotifyChange();
            }
        }
        /// <summary>
        /// 是否在轮巡列表中
        /// </summary>
        public bool IsInLPList
        {
            get { return _isInLPList; }
            set 
            {
                _isInLPList = value; 
                NotifyChange();
            }
        }
        #endregion

        #region 覆盖方法

        /// <summary>
        /// 执行删除命令
        /// </summary>
        protected override void ExDelCommand()
        {
            // Asks the config group operator to delete its items before the base delete logic
            // runs.
            GISMapManageContent mapManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage] as GISMapManageContent;
            if (mapManageContent != null)
            {
                mapManageContent.GISMapConfigOper.GISMapDataGroupOper.OnDelItems();
            }
            base.ExDelCommand();
        }
        /// <summary>
        /// 响应删除命令
        /// </summary>
        public void OnDelCommand()
        {
            GISMapData tempGISMapData = this;
            // ParentObject is cast directly, so this expects to be owned by a GISMapDataOperator.
            // The view-model, its map record and its assist dictionary entry are removed before
            // saving.
            GISMapDataOperator tempGISMapDataOper = (GISMapDataOperator)ParentObject;
            tempGISMapDataOper.ObjectControlS.Remove(tempGISMapData);
            tempGISMapDataOper.GISMapDataGroupItem.MapDataList.Remove(tempGISMapData._mapData);
            _gisMapA.MMapDataForVMDic.Remove(tempGISMapData._mapData);
            _gisMapA.SaveData();        //保存数据

            // Reading RelationEntity retries the lookup if needed. The reset undoes what GetEntity
            // did in Config mode (EntityState Added and SetEncoderAdded), returning the device to
            // its unplaced state.
            if (RelationEntity != null) 
            {
                _relationEntity.EntityState = EntityStates.Normal;
                _relationEntity.GISMapEncoderCtrl.SetEncoderUnAdded();
            }
        }

        /// <summary>
        /// 执行鼠标双击
        /// </summary>
        protected override void ExMouseDoubleClickCommand()
        {
            // Double-click does nothing without real-time play permission or when no device was
            // resolved.
            if (!GlobalBinding.Instance.AccessOper.IsPlayRealTime || !IsEnabled)
                return;

            // An offline device always produces a status message. Opening continues only if the
            // device still allows operation.
            if (!_relationEntity.IsOnLine)
            {
                StatusInfo status = new StatusInfo
                    {
                        StatusType = StatusTypes.Msg,
                        Description = string.Format("【{0}】设备处于断线状态", _relationEntity.FullPath)
                    };
                GlobalMethod.SetCurrentStatusInfo(status);
                if(!_relationEntity.IsAllowOperate)
                {
                    return;
                }
            }

            GISMapManageContent mapManageContent = (GISMapManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage];
            GISMapExplorerOperator gisMapExploreOper = mapManageContent.GISMapExploreOper;
            if (gisMapExploreOper != null)
            {
                // Toggle rule: open when the real-time window is empty. Also open when this device
                // has no real-time streams and the window shows another device, and close when the
                // window already shows this device. Any other case, such as this device having
                // streams while another is shown, does nothing.
                if (gisMapExploreOper.RealTimeVideoWin.RelationEncoder == null)
                    OnOpenEncoderEvent();
                else
                {
                    if (_relationEntity.RealTimeCount == 0 && gisMapExploreOper.RealTimeVideoWin.RelationEncoder != _relationEntity) OnOpenEncoderEvent();
                    else if (gisMapExploreOper.RealTimeVideoWin.RelationEncoder == _relationEntity) gisMapExploreOper.RealTimeVideoWin.CloseVideoWin();
                }
            }
        }
        #endregion

        #region 定位到图上的相应处理过程
        /// <summary>
        /// 定位到图上命令
        /// </summary>
        public ICommand PanToPointCmd
        {
            get
            {
                // Created once and cached, so bindings always receive the same command instance.
                return _panToPointCmd ?? (_panToPointCmd = new DelegateCommand(ExPanToPointCmd));
            }
        }
        /// <summary>
        /// 执行定位到图上
        /// </summary>
        /// <param name="param">参数</param>
        private void ExPanToPointCmd(object param)
        {
            // Locating is delegated to GotoEntityItemEvent handlers.
            GotoEntityItemByDC();
        }
        /// <summary>
        /// 删除轮巡命令
        /// </summary>
        public ICommand DelLPCmd
        {
            get
            { 
                // The lambda discards the command parameter.
                return _elLPCmd ?? (_elLPCmd = new DelegateCommand(param=>ExDelLPCmd()));
            }
        }
        /// <summary>
        /// 执行删除从轮巡列表中
        /// </summary>
        private void ExDelLPCmd()
        {
            GISMapManageContent mapManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage] as GISMapManageContent;
            if (mapManageContent != null)
            {
                PlanarMapLPOperator mapLoop = mapManageContent.GISMapExploreOper.MapLoopTestOper;
                VideoWinOperator videoWin = mapManageContent.GISMapExploreOper.VideoWinOper;

                // Closes this device's video, drops it from the loop collection and clears its
                // flag. The multi-select menu is then rebuilt so it offers "add" again.
                videoWin.CloseByObject(RelationEntity);
                mapLoop.PlanarMapItemCol.Remove(this);
                IsInLPList = false;
                // Removing the last item, for example going from 1 to 0 entries, also stops the
                // patrol.
                if (mapLoop.PlanarMapItemCol.Count==0)
                    mapLoop.OnStopCmd();        //停止轮巡
                ManageMultiContextMenu();
            }
        }
        /// <summary>
        /// 响应从列表中移除命令
        /// </summary>
        public void OnDelLPCmd()
        {
            ExDelLPCmd();
        }

        #endregion

        #region 共用方法

        /// <summary>
        /// 由地理数据获取到设备
        /// </summary>
        /// <returns></returns>
        private Entity GetEntity()
        {
            // _isEnabled records only whether the SDK knows this object name. Explorer mode builds
            // a new Entity wrapper and listens to its state changes, while Config mode reuses the
            // operator's existing entity by handle string and marks it Added. The tooltip is set
            // to the handle string only when an entity was obtained.
            MIEntity entity = GlobalSDKData.EntityA.GetEntityByObj(_mapData.ObjName);
            _isEnabled = entity != null;
            Entity gisEntity = null;
            if (entity != null)
            {
                if (_contentModel == ContentModels.Explorer)
                {
                    gisEntity = new Entity(entity, EntityTypes.Encoder, "");
                    gisEntity.EntityStateChanged += EntityEntityStateChanged;

                    _controlToolTip = gisEntity.HandleString;
                }
                if (_contentModel == ContentModels.Config)
                {
                    gisEntity = (Entity)_entityOper.GetObjectControl(entity.HandleString);
                    if (gisEntity != null)
                    {
                        gisEntity.EntityState = EntityStates.Added;
                        gisEntity.GISMapEncoderCtrl.SetEncoderAdded();
                        _controlToolTip = gisEntity.HandleString;
                    }
                }
            }
            // Raised even when no entity was found, so bindings also see the disabled state.
            NotifyChange("IsEnabled");
            return gisEntity;
        }
        /// <summary>
        /// 状态转变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntityEntityStateChanged(object sender, EventArgs e)
        {
            // Keeps the open menu label matching what a double-click would do, using the same
            // toggle rule as ExMouseDoubleClickCommand. It falls back to the temporary window's
            // encoder when the real-time window is empty. The label reads "open video" or "close
            // video".
            GISMapManageContent mapManageContent = (GISMapManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage];
            GISMapExplorerOperator gisMapExploreOper = mapManageContent.GISMapExploreOper;
            if (gisMapExploreOper != null)
            {
                //当前使用的设备
                Entity lastRelationEntity = gisMapExploreOper.RealTimeVideoWin.RelationEncoder ?? gisMapExploreOper.TempVideoWin.RelationEncoder;
                if (lastRelationEntity == null)
                    _openEncoderMenu.ControlName = "打开视频";
                else
                {
                    if (_relationEntity.RealTimeCount == 0 && lastRelationEntity != _relationEntity) _openEncoderMenu.ControlName = "打开视频";
                    else if (lastRelationEntity == _relationEntity) _openEncoderMenu.ControlName = "关闭视频";
                }
            }
        }

        /// <summary>
        /// 地图节点闪烁事件
        /// </summary>
        /// <param name="data"></param>
        private void OnMMapNodeShineEvent(EAEntityShineData data)
        {
            // Only Explorer objects react. The event's object name is converted to a handle string
            // and compared with this object's own.
            if (_contentModel == ContentModels.Explorer)
                if (GlobalSDKData.EntityA.GetHandleString(data.EntityObjName) == HandleString)
                    IsShine = true;
        }

        /// <summary>
        /// 停止闪烁
        /// </summary>
        private void StopShine()
        {
            // The guard means an already stopped object does not re-raise the change, which stops
            // the echo from RemoveShineMenuItem's publish.
            if (_isShine)
                IsShine = false;
        }
        /// <summary>
        /// 订阅停止选择闪烁事件
        /// </summary>
        /// <param name="param"></param>
        private void StopSelectedShineEvent(object param)
        {
            Entity entity = (Entity)param;
            // Matches by handle string, so every map object for the same device stops shining
            // together.
            if (_relationEntity != null && entity.HandleString == _relationEntity.HandleString)
                StopShine();
        }
        /// <summary>
        /// 闪烁发生改变
        /// </summary>
        protected override void IsShineChanged()
        {
            // Chooses the action from the shine value that has just been set.
            if (_isShine)
                AddShineMenuItem();
            else
                RemoveShineMenuItem();
        }

        /// <summary>
        /// 增加闪烁菜单
        /// </summary>
        public void AddShineMenuItem()
        {
            // Shining is propagated to the grandparent (the group), so the group also shows its
            // shine state.
            TestMapShineMenu();
            if (ParentObject != null && ParentObject.ParentObject != null)
                ParentObject.ParentObject.IsShine = true;
        }

        /// <summary>
        /// 移除闪烁菜单
        /// </summary>
        private void RemoveShineMenuItem()
        {
            if (ContextMenuData.Contains(_shineMenuItem))
            {
                // The separator directly before the stop item is removed along with it. For
                // example, [open, add, separator, stop] becomes [open, add], while in [open, stop,
                // separator, add] the stop item follows "open", so only it is removed.
                int shineIndex = ContextMenuData.IndexOf(_shineMenuItem);
                if (shineIndex > 0 && ContextMenuData[shineIndex - 1] is SeparatorControlData)
                    _contextMenuData.RemoveAt(shineIndex - 1);
                _contextMenuData.Remove(_shineMenuItem);
            }
            if (ParentObject != null && ParentObject.ParentObject != null)
                ((GISMapDataGroup)ParentObject.ParentObject).TestShineMenuItem();

            // Broadcasts the stop so other subscribers showing the same device stop too. The
            // _isShine guard keeps this object from reacting again.
            GlobalManager.EventAggreator.GetEvent<StopEntityNodeShineEvent>().Publish(_relationEntity);
        }

        /// <summary>
        /// 测试添加闪烁菜单
        /// </summary>
        public void TestMapShineMenu()
        {
            // Created only once, so the Contains and IndexOf checks elsewhere always compare
            // against the same instance.
            if (_shineMenuItem == null)
                _shineMenuItem = new NormalMenuItemControlData() //停止闪烁
                {
                    ControlName = "停止闪烁",
                    ControlCommand = new DelegateCommand(param => StopShine())
                };
            // Appended after a separator only while shining and not already present, so repeated
            // calls do not duplicate it.
            if (_isShine && !ContextMenuData.Contains(_shineMenuItem))
            {
                var tempShineMenuItem = new SeparatorControlData();
                ContextMenuData.Add(tempShineMenuItem);
                ContextMenuData.Add(_shineMenuItem);
            }
        }
        #endregion

        #region 定位到地图、添加地图到轮巡列表中事件

        /// <summary>
        /// 地图上添加到轮巡列表事件
        /// </summary>
        public event Action<PlanarMapLPOperator> AddLPListEvent;
        /// <summary>
        /// 添加到轮巡列表中
        /// </summary>
        /// <param name="oper"></param>
        private void OnAddLPListEvent(PlanarMapLPOperator oper)
        {
            // Raised only when a listener is attached; with none, adding to the patrol list has no
            // effect.
            if (AddLPListEvent != null)
                AddLPListEvent(oper);
        }

        /// <summary>
        /// 地图上从轮巡列表中删除事件
        /// </summary>
        public event Action<PlanarMapLPOperator> DelLPListEvent;
        /// <summary>
        /// 从轮巡列表中删除
        /// </summary>
        /// <param name="oper"></param>
        private void OnDelLPListEvent(PlanarMapLPOperator oper)
        {
            // Like OnAddLPListEvent, removal has no effect unless a listener is attached.
            if (DelLPListEvent != null)
                DelLPListEvent(oper);
        }
        /// <summary>
        /// 地图上定位到图上事件
        /// </summary>
        public event Action<GISMapData> GotoEntityItemEvent;
        /// <summary>
        /// 定位到该设备对象
        /// </summary>
        public void GotoEntityItemByDC()
        {
            // Passes this object to the listener, which does the locating; nothing happens without
            // a subscriber.
            if (GotoEntityItemEvent != null)
                GotoEntityItemEvent(this);
        }
        /// <summary>
        /// 打开或者关闭编码器视频
        /// </summary>
        public event Action<GISMapData> OpenEncoderEvent;
        /// <summary>
        /// 地图上打开编码器视频事件
        /// </summary>
        private void OnOpenEncoderEvent()
        {
            // Raised from the double-click toggle rule; the listener receives this object and
            // opens its video.
            if (OpenEncoderEvent != null)
                OpenEncoderEvent(this);
        }
        #endregion
    }
}
