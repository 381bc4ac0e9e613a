/*
 * Serves as the view model for one planar map node. It keeps the node's placed items, which are
 * entities and child-map markers, as PlanarMapData controls, and it builds the node's context
 * menu. The constructor picks one of two modes. Explorer mode only wraps the existing MMapData for
 * viewing. Config mode also fills the shared MPlanarMapAssist dictionary that maps each MMapData
 * to its control, and it calls SaveData after each placement. Placement turns a context-menu point
 * or the mouse position into map coordinates and registers the new item in the model list, the
 * control collection and that dictionary.
 */
namespace BELLETO.ViewModel.Main
{
    using BELLETO.Model.Data;
    using BELLETO.Model.ISDK;
    using BELLETO.ViewModel.Base;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WPFCtl.Complex;
    using WPFCtl.Common;

    public class PlanarMapItemOperator : ConfigControl
    {
        /// <summary>
        /// Submenu of child maps that can be marked on this map; SetIsEnable fills its entries and
        /// MarkChildMapItem reads back which one was just checked.
        /// </summary>
        public NormalMenuItemControlData AddChildMapExist;
        public NormalMenuItemControlData AddChildMap;
        public NormalMenuItemControlData SetParanMapCaputer;
        /// <summary>
        /// Fixed by the constructor: Explorer for the two-argument form, Config for the form taking
        /// MPlanarMapAssist; InitData branches on it.
        /// </summary>
        private readonly ContentModels _contentModel;
        private readonly EntityOperator _entityOper;
        /// <summary>
        /// The value (-1, -1) means no context-menu point is recorded, so placement falls back to
        /// the current mouse position.
        /// </summary>
        private Point _contextMenuOpeningPoint = new Point(-1, -1);
        private ControlDataCollection _selectedDevice = new ControlDataCollection();
        public Entity CurrentEncoder;
        private VideoWin _realTimeVideoWin;
        private VideoWin _tempVideoWin;
        private double _pointX;
        private double _pointY;

        /// <summary>
        /// Explorer-mode constructor: _planarMapA stays unset here, so InitData uses the
        /// PlanarMapData form that does not touch the assist dictionary.
        /// </summary>
        public PlanarMapItemOperator(MPlanarMap planarMap, EntityOperator entity)
        {
            this.planarMapItem = planarMap;
            this._entityOper = entity;
            this._contentModel = ContentModels.Explorer;
            this.InitData();
        }

        public Point ContextMenuOpeningPoint
        {
            get { return this._contextMenuOpeningPoint; }
            set { this._contextMenuOpeningPoint = value; }
        }

        /// <summary>
        /// Places a marker for an existing child map at the clicked point. It takes the first
        /// submenu entry that is checked and still enabled, which is the one just ticked, because
        /// entries already on the map were disabled by SetIsEnable. Disabling it then stops the
        /// same child map from being placed twice.
        /// </summary>
        private void MarkChildMapItem(object sender)
        {
            var ms = sender as PlanarMap;
            if (ms != null)
            {
                var d = ms.FindName("MyPlanarMapLayer") as PlanarLayer;
                Point point;
                // The recorded point is used only when both coordinates differ from -1; otherwise
                // the mouse position relative to the layer is read.
                if (_contextMenuOpeningPoint.X != -1 && _contextMenuOpeningPoint.Y != -1)
                {
                    point = _contextMenuOpeningPoint;
                }
                else
                {
                    point = Mouse.GetPosition(d);
                }
                // ToPoint converts the screen-side position into map coordinates, which are stored
                // below as Longitude and Latitude.
                var point2 = ms.ToPoint(point);
                var item = base.ParentObject as PlanarMapItem;
                IsCheckedMenuItemControlData itemmenu = null;
                foreach (IsCheckedMenuItemControlData control in this.AddChildMapExist.ObjectControlS)
                {
                    if (control.IsChecked && control.IsEnabled)
                    {
                        itemmenu = control;
                        control.IsEnabled = false;
                        break;
                    }
                }
                // Single requires exactly one child map whose ID matches the entry's HandleString
                // and throws for zero or several matches.
                MPlanarMap map = (from a in this.planarMapItem.ChildrenList
                                                       where a.ID == itemmenu.HandleString
                                                       select a).Single();
                MMapData mapData = new MMapData();
                if (map != null)
                {
                    mapData.Name = map.Name;
                    mapData.ObjName = map.ObjName;
                    mapData.DataPath = map.ID;
                }
                // DataPath holds the child map's ID, so SetIsEnable can later match this marker
                // back to its submenu entry.
                mapData.EntityObjectType = EntityDataTypes.ChildMap;
                mapData.Longitude = point2.X;
                mapData.Latitude = point2.Y;
                if (item != null)
                {
                    // The marker is registered in three places: the model list, this operator's
                    // controls, and the assist dictionary used in Config mode.
                    PlanarMapData o = new PlanarMapData(mapData, this._planarMapA, this, this._entityOper) {
                        ParentObject = item.PanarMapItemOper
                    };
                    this.planarMapItem.MapDataList.Add(mapData);
                    base.ObjectControlS.Add(o);
                    this._planarMapA.MMapItemForVMDic.Add(mapData, o);
                }
            }
            // Saves even when the sender was not a PlanarMap, so nothing new is placed in that
            // case.
            this._planarMapA.SaveData();
        }
        public NormalMenuItemControlData GotoParentMap { get; set; }

        /// <summary>
        /// Config-mode constructor; _planarMapA must be assigned before InitData, because the
        /// Config branch adds to its dictionary.
        /// </summary>
        public PlanarMapItemOperator(MPlanarMap planarMap, EntityOperator entityoper, MPlanarMapAssist planarMapA)
        {
            this._planarMapA = planarMapA;
            this.planarMapItem = planarMap;
            this._entityOper = entityoper;
            this._contentModel = ContentModels.Config;
            this.InitData();
        }
        private MPlanarMapAssist _planarMapA { get; set; }
        public MPlanarMap planarMapItem { get; private set; }

        /// <summary>
        /// Creates a new child map under the parent tree item and places its marker at the clicked
        /// point. The new MPlanarMap is added to the model, a PlanarMapItem tree node is built for
        /// it, and a ChildMap MMapData marker is added to the parent's map data and its operator.
        /// </summary>
        private void AddChildMapItem(object sender)
        {
            var ms = base.ParentObject as PlanarMapItem;
            var map = sender as PlanarMap;
            if (map != null && ms != null)
            {
                var p = map.FindName("MyPlanarMapLayer") as PlanarLayer;
                Point point;
                if (_contextMenuOpeningPoint.X != -1 && _contextMenuOpeningPoint.Y != -1)
                {
                    point = _contextMenuOpeningPoint;
                }
                else
                {
                    point = Mouse.GetPosition(p);
                }
                Point tnt = map.ToPoint(point);
                // add MPlanarMap to ms.
                MPlanarMap item = new MPlanarMap
                {
                    Name = ConfigHepler.GetFreeName(ms.MPlanarMapItem.ChildrenList, "地图",ms.Name),
                };
                // ObjName forms a slash-separated path from the parent map's ObjName down to this
                // child.
                item.ObjName = ms.MPlanarMapItem.ObjName + "/" + item.Name;
                // The "N" format gives 32 hex digits without hyphens; this ID is also written to
                // the marker's DataPath.
                item.ID = Guid.NewGuid().ToString("N");
                ms.MPlanarMapItem.ChildrenList.Add(item);

                // add PlanarMapItem to Child of
                PlanarMapItem child = new PlanarMapItem(item, this._entityOper, this._planarMapA, this._contentModel)
                {
                    ParentObject = ms,
                    IsExpanded = true //为ChangAdd中传出时需要造成选中下级地图情况。即：当创建下级地图时，父地图会被选中
                };
                // Hooks the child's control-collection changes to ObjectControlSCollectionChanged,
                // which refreshes the add menu of the planar map configuration page.
                child.RealColChanged(ObjectControlSCollectionChanged);
                // The child's message block and context menu are set up only after ParentObject is
                // assigned, since menu state such as GotoParent depends on the parent chain.
                child.SetMsgBlockInitData(child);
                child.InitMenu(child);
                
                // add Mmapdata
                MMapData mapData = new MMapData()
                {
                    Name = item.Name,
                    DataPath = item.ID,
                    ObjName = item.ObjName,
                    EntityObjectType = EntityDataTypes.ChildMap,
                    Longitude = tnt.X,
                    Latitude = tnt.Y
                };
                ms.MPlanarMapItem.MapDataList.Add(mapData);
                ms.ObjectControlS.Add(child);
                PlanarMapData encoderCtrl = new PlanarMapData(mapData, this._planarMapA, this, this._entityOper)
                {
                    ParentObject = ms.PanarMapItemOper
                };
                // The marker goes to the parent item's PanarMapItemOper rather than necessarily to
                // this instance.
                ms.PanarMapItemOper.ObjectControlS.Add(encoderCtrl);
                this._planarMapA.MMapItemForVMDic.Add(mapData, encoderCtrl);
            }
            this._planarMapA.SaveData();
        }

        /// <summary>
        /// Selects the grandparent, which is the tree item of the parent map, when one exists.
        /// </summary>
        internal void SetParentMapItem()
        {
            if (base.ParentObject.ParentObject != null)
                base.ParentObject.ParentObject.IsSelected = true;
        }

        /// <summary>
        /// Explorer-mode context menu: it has only the "go to parent map" entry.
        /// </summary>
        public void ExplorerMune()
        {
            base.ContextMenuData.Clear();
            this.GotoParentMap = new NormalMenuItemControlData { ControlName = "跳转至上级地图", ControlCommand = new DelegateCommand(param => this.SetParentMapItem()) };
            this.ContextMenuData.Add(this.GotoParentMap);
        }
        public event EventHandler RefEvent;

        /// <summary>
        /// Raises RefEvent with a null sender and null arguments when subscribers exist.
        /// </summary>
        public void ExRefEvent()
        {
            if (RefEvent != null)
                RefEvent(null, null);
        }

        /// <summary>
        /// Places an entity at a point already in map coordinates. The entity type is converted by
        /// name, so Enum.Parse throws an ArgumentException if EntityDataTypes has no member named
        /// like the entity's EntityType.
        /// </summary>
        public void AddEntity(Point point, Entity encoder)
        {
            MMapData item = new MMapData
            {
                Name = encoder.ControlName,
                ObjName = encoder.EntityItem.ObjName,
                EntityObjectType = (EntityDataTypes)Enum.Parse(typeof(EntityDataTypes), encoder.EntityItem.EntityType.ToString()),
                IsPTZ = encoder.EntityItem.IsPTZ,
                Longitude = point.X,
                Latitude = point.Y,
                EntityName = encoder.EntityItem.Name
            };
            this.AddMapItem(item);
        }

        /// <summary>
        /// Places an entity near the visible map centre. The code walks up two UserControl levels
        /// from the sender to find the "PlanarMapMapObject" control and its "MyMap" PlanarMap, and
        /// it returns quietly if either is missing.
        /// </summary>
        public void AddEntityByDC(object sender,Entity encoder)
        {
            var o = sender as FrameworkElement;
            var dp = o.GetParentElement<UserControl>();
            var dp1 = dp.GetParentElement<UserControl>();
            var encoderlistctl = (UserControl)dp1.FindName("PlanarMapMapObject");
            if (encoderlistctl == null)
                return;
            var PlanarLayerPV = (UIElement)encoderlistctl.FindName("MyMap");
            var mapctl = PlanarLayerPV as PlanarMap;
            if (mapctl == null)
                return;

            // Repeated adds at an unchanged centre are staggered diagonally. IntCount counts them
            // and resets to 0 when the centre moves. Example: centre (400, 300), Scale 2, fourth
            // add gives IntCount 3, so the offset is 50/2*3 = 75 and the point is (475, 375).
            if (mapctl.CenterPoint == _planarMapA.MapCenterPoint)
                _planarMapA.IntCount += 1;
            else
            {
                _planarMapA.MapCenterPoint = mapctl.CenterPoint;
                _planarMapA.IntCount = 0;
            }
            Point point = mapctl.CenterPoint;
            point.X += 50 / mapctl.Scale * _planarMapA.IntCount;
            point.Y += 50 / mapctl.Scale * _planarMapA.IntCount;

            // These two blocks clamp each coordinate to the image size on its own. In the example,
            // a width of 450 gives (450, 375), with Y left at centre plus offset because it is
            // within the height.
            if (point.X > mapctl.MapSource.Width)
            {
                point.X = mapctl.MapSource.Width;
                if (point.Y > mapctl.MapSource.Height)
                    point.Y = mapctl.MapSource.Height;
                else point.Y = mapctl.CenterPoint.Y + 50 / mapctl.Scale * _planarMapA.IntCount;
            }

            if (point.Y > mapctl.MapSource.Height)
            {
                point.Y = mapctl.MapSource.Height;
                if (point.X > mapctl.MapSource.Width)
                    point.X = mapctl.MapSource.Width;
                else point.X = mapctl.CenterPoint.X + 50 / mapctl.Scale * _planarMapA.IntCount;

            }
            AddEntity(point, encoder);
        }

        /// <summary>
        /// Config-mode registration of one item: model list, control collection, assist dictionary,
        /// then save. It relies on _planarMapA being set.
        /// </summary>
        private void AddMapItem(MMapData mapdata)
        {
            planarMapItem.MapDataList.Add(mapdata);
            PlanarMapData encoderCtrl = new PlanarMapData(mapdata, this._planarMapA, this, this._entityOper)
            {
                ParentObject = this
            };
            base.ObjectControlS.Add(encoderCtrl);
            _planarMapA.MMapItemForVMDic.Add(mapdata, encoderCtrl);
            _planarMapA.SaveData();
        }

        /// <summary>
        /// Undoes the entity side of removed items. The entity is looked up by the handle derived
        /// from the item's ObjName. Each item is removed from the assist dictionary whether or not
        /// an entity was found. No save is made here.
        /// </summary>
        public void SetDelState(List<MMapData> mapDatas)
        {
            foreach (MMapData mapData in mapDatas)
            {
                 string name = GlobalSDKData.EntityA.GetHandleString(mapData.ObjName, null);
                Entity enEncoder = _entityOper.GetObjectControl(name) as Entity;
                if (enEncoder != null) //如果实体已添加到地图上，则修改对应对象状态。
                {
                    enEncoder.EntityState = EntityStates.Normal;
                    enEncoder.PlanarMapEncoderCtrl.SetEncoderUnAdded();
                }
                this._planarMapA.MMapItemForVMDic.Remove(mapData);
            }
        }

        /// <summary>
        /// Both windows show the same encoder in SimpleRT mode; CurrentEncoder records which
        /// encoder is on display.
        /// </summary>
        public void OpenVideoWin(Entity encoder)
        {
            this.RealTimeVideoWin.OpenVideoWin(encoder, VideoWinUseTypes.SimpleRT);
            this.TempVideoWin.OpenVideoWin(encoder, VideoWinUseTypes.SimpleRT);
            this.CurrentEncoder = encoder;
            this.NotifyChange();
        }

        /// <summary>
        /// In Explorer mode InitData sets this to the same collection as ObjectControlS, not a
        /// copy.
        /// </summary>
        public ControlDataCollection SelectedDevice
        {
            get { return this._selectedDevice; }
            set { this._selectedDevice = value; NotifyChange("SelectedDevice"); }
        }

        /// <summary>
        /// Created on first read, and the closed handler is attached only then; a window assigned
        /// through the setter is stored as given.
        /// </summary>
        public VideoWin RealTimeVideoWin
        {
            get
            {
                if (_realTimeVideoWin == null)
                {
                    _realTimeVideoWin = new VideoWin();
                    _realTimeVideoWin.ClosedEvent += new EventHandler(VideoWinClosedEvent);
                }
                return _realTimeVideoWin;
            }
            set { _realTimeVideoWin = value; NotifyChange(); }
        }

        public VideoWin TempVideoWin
        {
            get
            {
                if (_tempVideoWin == null)
                {
                    _tempVideoWin = new VideoWin();
                    _tempVideoWin.ClosedEvent += new EventHandler(VideoWinClosedEvent);
                }
                return _tempVideoWin;
            }
            set { _tempVideoWin = value; NotifyChange(); }
        }

        public double PointX
        {
            get { return this._pointX; }
            set { this._pointX = value; NotifyChange(); }
        }

        public double PointY
        {
            get { return this._pointY; }
            set { this._pointY = value; NotifyChange(); }
        }
        /// <summary>
        /// 添加右键菜单
        /// </summary>
        public void AddMenuItem()
        {
            // Rebuilds the Config-mode menu from scratch. SetIsEnable must run last because it
            // reads the four items created here.
            this.ContextMenuData.Clear();
            this.SetParanMapCaputer = new NormalMenuItemControlData
            {
                ControlName = "选择地图图片",
                ControlCommand = new DelegateCommand(param => this.ExSelectedCaputer())
            };
            this.ContextMenuData.Add(this.SetParanMapCaputer);


            this.GotoParent = new NormalMenuItemControlData { ControlName = "跳转至上级地图", ControlCommand = new DelegateCommand(this.ExGoToParent) };
            this.ContextMenuData.Add(this.GotoParent);

            this.AddChildMap = new NormalMenuItemControlData { ControlName = "添加下级地图", ControlCommand = new DelegateCommand(AddChildMapItem) };
            this.ContextMenuData.Add(this.AddChildMap);

            // Has no command of its own; its entries are the child maps that SetIsEnable adds.
            this.AddChildMapExist = new NormalMenuItemControlData
            {
                ControlName = "标记子地图",
            };
            this.ContextMenuData.Add(this.AddChildMapExist);
            this.SetIsEnable();
        }
        /// <summary>
        /// 设置菜单选项是否可用
        /// </summary>
        public void SetIsEnable()
        {
            // "Go to parent map" is enabled only when the tree item has a parent.
            this.GotoParent.IsEnabled = base.ParentObject.ParentObject != null;

            var p = base.ParentObject as PlanarMapItem;
            // Adding child maps needs a background image on this map, so both entries stay
            // disabled while the image name is empty.
            if (p != null && string.IsNullOrEmpty(p.ImageName))
            {
                this.AddChildMap.IsEnabled = false;
                this.AddChildMapExist.IsEnabled = false;
            }
            else
            {
                this.AddChildMap.IsEnabled = true;
                this.AddChildMapExist.IsEnabled = true;
            }
            // This later check overrides the earlier setting for AddChildMapExist. The submenu is
            // enabled and rebuilt only when the tree item already has child nodes, with one entry
            // per child map.
            if (p != null && p.ObjectControlS.Count > 0)
            {
                this.AddChildMapExist.IsEnabled = true;
                this.AddChildMapExist.ObjectControlS.Clear();
                List<MPlanarMap> list = this.planarMapItem.ChildrenList;
                foreach (IsCheckedMenuItemControlData control in from planarMap in list
                                                                 select new IsCheckedMenuItemControlData
                                                                 {
                                                                     ControlNameKey = planarMap.Name,
                                                                     HandleString = planarMap.ID,
                                                                     ControlCommand = new DelegateCommand(this.MarkChildMapItem)
                                                                 } into n
                                                                 select n)
                {
                    this.AddChildMapExist.ObjectControlS.Add(control);
                    // A child map that already has a marker, found by DataPath equal to its ID, is
                    // shown checked and disabled so it cannot be marked again.
                    foreach (MMapData item in this.planarMapItem.MapDataList)
                    {
                        if (control.HandleString == item.DataPath)
                        {
                            control.IsEnabled = false;
                            control.IsChecked = true;
                        }
                    }
                }
            }
            else
                this.AddChildMapExist.IsEnabled = false;
        }

        /// <summary>
        /// 地图背景截图
        /// </summary>
        private void ExSelectedCaputer()
        {
            // Asks the tree item to pick a background image; IsVis is cleared only if an image
            // name results.
            var item = base.ParentObject as PlanarMapItem;
            if (item == null)
                return;
            item.SetImageUrl(item);
            if (!string.IsNullOrEmpty(item.ImageName))
            {
                item.IsVis = false;
            }

        }

        /// <summary>
        /// 跳转上级地图背景所在地图对象
        /// </summary>
        private void ExGoToParent(object sender)
        {
            var item = base.ParentObject as PlanarMapItem;
            if (item != null)
                if (item.ParentObject != null)
                    item.ParentObject.IsSelected = true;
        }



        /// <summary>
        /// Looks up the planar map management module through the global main menu and refreshes its
        /// add menu; if that module is not a PlanarMapManageContent, nothing happens.
        /// </summary>
        private void ObjectControlSCollectionChanged(ObjectControl sender)
        {
            PlanarMapManageContent p = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (p != null)
            {
                PlanarMapDataOperator item = p.PlanarMapConfigOper.PlanarMapOper;
                item.ReflashAddMenu();
            }
        }

        /// <summary>
        /// Reads the fields rather than the properties, so no video window is created just to be
        /// closed.
        /// </summary>
        public override void CleanData()
        {
            if (_realTimeVideoWin != null)
                _realTimeVideoWin.CloseVideoWin();
            if (_tempVideoWin != null)
                _tempVideoWin.CloseVideoWin();
        }

        protected sealed override void InitData()
        {
            if (this._contentModel == ContentModels.Explorer)
            {
                // Explorer mode wraps each stored MMapData without the assist object or entity
                // operator.
                foreach (PlanarMapData control in from mapitem in this.planarMapItem.MapDataList select new PlanarMapData(mapitem, this) { ParentObject = this })
                {
                    base.ObjectControlS.Add(control);
                }
                SelectedDevice = base.ObjectControlS;
            }
            else if (this._contentModel == ContentModels.Config)
            {
                foreach (var item in this.planarMapItem.MapDataList)
                {
                    var encoderCtrl = new PlanarMapData(item, this._planarMapA, this, this._entityOper) { ParentObject = this };
                    base.ObjectControlS.Add(encoderCtrl);
                    this._planarMapA.MMapItemForVMDic.Add(item, encoderCtrl);
                }
            }
        }

        protected override void ExDelCommand()
        {
            // The selection is copied into a list first, so the loop does not run over the live
            // selection while each item's delete runs. Cast throws if any selected control is not
            // a PlanarMapData.
            List<PlanarMapData> datas = base.SelectedObjectControlS.Cast<PlanarMapData>().ToList();
            foreach (PlanarMapData data in datas)
            {
                data.OnDelCommand();
            }
        }

        public void MyPlanarMapLayer_SelectEnd(IList obj, bool IsMulitMouseDown, object UnSelectedItemHeader)
        {
        }

        public BELLETO.ViewModel.Base.NormalMenuItemControlData GotoParent { get; set; }
        #region VideoWin
        /// <summary>
        /// When either window closes, every window still in use is closed too, so the two always
        /// close together.
        /// </summary>
        private void VideoWinClosedEvent(object sender, EventArgs e)
        {
            if (_realTimeVideoWin != null && _realTimeVideoWin.IsUsed)
                _realTimeVideoWin.CloseVideoWin();
            if (_tempVideoWin != null && _tempVideoWin.IsUsed)
                _tempVideoWin.CloseVideoWin();
        }
        #endregion
    }
}
