/*
 * Builds and manages the top-level planar map tree, wrapping each MPlanarMap from the assist's
 * PlanarMapList in a PlanarMapItem. The constructor used picks the mode: Explorer, or Config with
 * an EntityOperator. Both constructors call InitData, which sets mode-specific menus on each item,
 * creates a default root when the list is empty and selects the first node. Config mode also adds
 * a root context menu, routes collection changes to a recursive refresh of add-menu enable state,
 * and sets the add command. The drag-and-drop helpers test, add, locate and remove map entries by
 * matching entity names against the assist's MMapItemForVMDic, saving through the assist after
 * changes.
 */
using System.Windows.Input;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Data;
using System.Collections.Generic;
using System.Windows;

using WPFCtl.Complex;
using AvalonDock;
using WPFCtl.Common;
using System.Linq;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

namespace BELLETO.ViewModel.Main
{
    public class PlanarMapDataOperator : ConfigControl
    {
        #region 成员:

        /// <summary>
        /// Supplies the model list, the entity-to-map-entry dictionary (MMapItemForVMDic) and
        /// persistence through SaveData.
        /// </summary>
        private readonly MPlanarMapAssist _planarMapA;
        private readonly ContentModels _contentModel;

        /// <summary>
        /// Taken from the assist's PlanarMapList at construction; AddRoot appends new models here
        /// before calling SaveData.
        /// </summary>
        private readonly List<MPlanarMap> _planarMapModelList;
        /// <summary>
        /// Only the Config constructor assigns this, so it stays null in Explorer mode; InitData
        /// and AddRoot pass it into every PlanarMapItem they create.
        /// </summary>
        public EntityOperator _entityOper { get; set; }

        #endregion

        #region 构造:

        //Explorer
        public PlanarMapDataOperator(MPlanarMapAssist planarmapA)
        {
            _planarMapA = planarmapA;
            _contentModel = ContentModels.Explorer;
            _planarMapModelList = planarmapA.PlanarMapList;

            // The Explorer selection handler is attached only after InitData has already selected
            // the first node.
            InitData();

            CurrentObjectChanged += PlanarMapOperatorCurrentObjectChangedBeforeAndAfterEvent;
        }

        //config
        public PlanarMapDataOperator(MPlanarMapAssist planarmapA, EntityOperator entityOper)
        {
            _planarMapA = planarmapA;
            _contentModel = ContentModels.Config;
            _planarMapModelList = planarmapA.PlanarMapList;
            _entityOper = entityOper;

            // _entityOper is set before InitData so every item receives it; the menu,
            // collection-change and selection handlers are attached after the items exist.
            InitData();
            AddRootMeun();
            RealColChanged(ObjectControlSCollectionChanged);
            CurrentObjectChanged += PlanarMapOperatorCurrentObjectChanged;
            // ExAddCommand expects a PlanarMapNodeTypes value as its command parameter.
            _addCommand = new DelegateCommand(ExAddCommand);
        }

        #endregion
        #region 数据初始化

        protected sealed override void InitData()
        {
            PlanarMapItem item;
            foreach (MPlanarMap model in _planarMapModelList)
            {
                // Every top-level node starts expanded.
                item = new PlanarMapItem(model, _entityOper, _planarMapA, _contentModel) {IsExpanded = true};
                item.SetMsgBlockInitData(item);
                if (_contentModel == ContentModels.Config)
                {
                    item.InitMenu(item);
                    item.RealColChanged(ObjectControlSCollectionChanged);
                }
                else if (_contentModel == ContentModels.Explorer)
                {
                    item.InitExplorerTreeMenu(item);
                }
                ObjectControlS.Add(item);
            }
            // With no stored maps a default root is created (AddRoot also saves) and the data is
            // marked refreshed, so ObjectControlS[0] below always exists.
            if (ObjectControlS.Count == 0)
            {
                AddRoot();
                _planarMapA.SaveData();
                _planarMapA.SetRefreshed();
            }
            CurrentObject = ObjectControlS[0];

            // If the stored text does not parse as a boolean, TryParse sets the field to false.
            string value = GlobalManager.ParamM["IsPlanarOpenLoopList"];
            bool.TryParse(value, out _isPlanarOpenLoopList);
        }

        /// <summary>
        /// Explorer selection handler: closes real-time video windows for encoder entries on the
        /// newly selected map (e.NewValue), then brings up the document for CurrentObject as read
        /// when the event fires.
        /// </summary>
        private void PlanarMapOperatorCurrentObjectChangedBeforeAndAfterEvent(object sender, DataChangedArgs e)
        {
            var currentPlanarMapData = CurrentObject as PlanarMapItem;
            var newPlanarMapData = e.NewValue as PlanarMapItem;

            if (newPlanarMapData != null)
            {
                // Only entries whose entity type is Encoder have their video window closed.
                foreach (var controlData in newPlanarMapData.PanarMapItemOper.ObjectControlS.Cast<PlanarMapData>()
                                                                .Where(item => item.MapDataItem.EntityObjectType == EntityDataTypes.Encoder))
                {
                    newPlanarMapData.PanarMapItemOper.RealTimeVideoWin.CloseVideoWin(controlData.RelationEntity);
                }
            }

            var planarManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            // If the planar map manage module is not a PlanarMapManageContent, no document is
            // activated or shown.
            if (planarManageContent == null) return;
            
            var result = false;

            if (currentPlanarMapData != null) result = planarManageContent.PlanarMapExplorerOper.PlanarMapDockOper.SetActivateDocument(currentPlanarMapData);
            // When SetActivateDocument returns false, the map is shown through
            // ShowPlanExplorerControl instead.
            if (!result && currentPlanarMapData != null) planarManageContent.PlanarMapExplorerOper.PlanarMapDockOper.ShowPlanExplorerControl(currentPlanarMapData);
        }

        /// <summary>
        /// Raised for changes in the root list and, through RealColChanged, in each item's list, so
        /// add-menu enable state is recomputed over the whole tree.
        /// </summary>
        private void ObjectControlSCollectionChanged(ObjectControl sender)
        {
            ReflashAddMenu();
        }

        /// <summary>
        /// Config selection handler: resets the assist's IntCount to -1 and rebuilds the add menu
        /// of the selected map.
        /// </summary>
        private void PlanarMapOperatorCurrentObjectChanged(object sender, System.EventArgs e)
        {
            var planarMapItem = CurrentObject as PlanarMapItem;
            _planarMapA.IntCount = -1;

            if (planarMapItem != null) planarMapItem.PanarMapItemOper.AddMenuItem();      
        }

        #endregion
        #region 数据集

        private bool _isPlanarOpenLoopList;

        /// <summary>
        /// The setter writes "True" or "False" back to GlobalManager.ParamM before notifying, so
        /// the next InitData reads the same value.
        /// </summary>
        public bool IsPlanarOpenLoopList
        {
            get { return _isPlanarOpenLoopList; }
            set
            {
                _isPlanarOpenLoopList = value;
                OnIsPlanarOpenLoopList();
                this.NotifyChange();
            }
        }

        #endregion

        #region 添加地图:

        /// <summary>
        /// param must be a boxed PlanarMapNodeTypes; Group adds a child under the selected map,
        /// passing that map's name, and Root adds a new top-level map.
        /// </summary>
        private void ExAddCommand(object param)
        {
            
            var planarMapItem = _currentObject as PlanarMapItem;

            if ((PlanarMapNodeTypes) param == PlanarMapNodeTypes.Group)
            {
                if (planarMapItem != null) planarMapItem.AddGroup(param, planarMapItem.Name);
            }
            else if ((PlanarMapNodeTypes) param == PlanarMapNodeTypes.Root) AddRoot();
        }


        /// <summary>
        /// Deletion is handed to the selected map item; nothing happens when the selection is not a
        /// PlanarMapItem.
        /// </summary>
        protected override void ExDelCommand()
        {
            var planarMapItem = _currentObject as PlanarMapItem;

            if (planarMapItem != null) planarMapItem.OnExDel();
        }

        #region 设置电子地图默认显示比例:

        public ICommand _setMapDefaultScaleCmd;

        public ICommand SetMapDefaultScaleCmd
        {
            // The command is created on first access and reused afterwards.
            get { return _setMapDefaultScaleCmd ?? (_setMapDefaultScaleCmd = new DelegateCommand(ExSetMapDefaultScaleCommand)); }
        }

        #endregion

        /// <summary>
        /// Config-only context menu entry that adds a new top-level map.
        /// </summary>
        private void AddRootMeun()
        {
            var meun = new NormalMenuItemControlData()
                           {
                               ControlNameKey = "添加首级地图",
                               ControlCommand = new DelegateCommand(param => AddRoot())
                           };
            ContextMenuData.Add(meun);
        }

        private void OnIsPlanarOpenLoopList()
        {
            GlobalManager.ParamM["IsPlanarOpenLoopList"] = IsPlanarOpenLoopList.ToString();
        }

        /// <summary>
        /// In Explorer mode sender is the DockingManager, and the active document's content is
        /// searched for an element named "MyMap"; in Config mode sender is the PlanarMap itself.
        /// Either way the map's Extent is reset to DefautExtend.
        /// </summary>
        private void ExSetMapDefaultScaleCommand(object sender)
        {
            var currentContentElement = sender as FrameworkElement;
            if (_contentModel == ContentModels.Explorer)
            {
                var content = ((DockingManager) currentContentElement).ActiveContent;
                if (content == null) return;
                var element = ((ManagedContent) content).Content as FrameworkElement;
                if (element != null)
                {
                    var map = element.FindName("MyMap") as PlanarMap;
                    if (map != null)
                    {
                        map.Extent = map.DefautExtend;
                    }
                }
            }
            else
            {
                var map = currentContentElement as PlanarMap;
                if (map != null) map.Extent = map.DefautExtend;
            }
        }

        /// <summary>
        /// Updates enable state for every node at every depth, then raises change notification
        /// once.
        /// </summary>
        public void ReflashAddMenu()
        {
            ReflashAddMenuChild(ObjectControlS);
            this.NotifyChange();
        }

        private void ReflashAddMenuChild(IEnumerable<ControlData> col)
        {
            foreach (var item in col)
            {
                // Every child list is cast item by item to PlanarMapItem, so all nodes at every
                // level must be of that type.
                var pitem = (PlanarMapItem) item;
                pitem.PanarMapItemOper.SetIsEnable();
                if (pitem.ObjectControlS.Count > 0)
                    ReflashAddMenuChild(pitem.ObjectControlS);
            }
        }

        /// <summary>
        /// New top-level map: the name is a free name built on "地图", ObjName copies it, and the ID
        /// is a GUID in "N" format (32 hex digits, no hyphens). The item is wired as in InitData
        /// but not expanded, then the data is saved.
        /// </summary>
        public void AddRoot()
        {
            MPlanarMap model = new MPlanarMap();
            model.Name = ConfigHepler.GetFreeName(_planarMapModelList, "地图");
            model.ObjName = model.Name;

            model.ID = System.Guid.NewGuid().ToString("N");
            _planarMapModelList.Add(model);
            var item = new PlanarMapItem(model, _entityOper, _planarMapA, _contentModel);
            item.SetMsgBlockInitData(item);
            if (_contentModel == ContentModels.Config)
            {
                item.RealColChanged(ObjectControlSCollectionChanged);
                item.InitMenu(item);
            }
            else if (_contentModel == ContentModels.Explorer)
            {
                item.InitExplorerTreeMenu(item);
            }
            ObjectControlS.Add(item);
            _planarMapA.SaveData();
        }
        #endregion 添加地图:
        #region 拖拽操作:
        /// <summary>
        /// Allows a drop only when something is selected, the dragged entity is not already placed
        /// on any map, and the map currently selected on the config side has an image.
        /// </summary>
        public bool DragOverTest(object param)
        {
            if (CurrentObject == null) return false;

            var flag = true;
            var encoder = param as Entity;

            #region 编码器测试;

            if (encoder != null)
            {
                if (_planarMapA.MMapItemForVMDic.Keys.Count != 0)
                {
                    // Each placed entry's ObjName is turned into a handle string and compared with
                    // the dragged entity's HandleString.
                    if (_planarMapA.MMapItemForVMDic.Keys.Any(mapItem => encoder.HandleString == GlobalSDKData.EntityA.GetHandleString(mapItem.ObjName)))
                    {
                        flag = false;
                    }
                }
            }

            #endregion

            var planarManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;

            if (planarManageContent != null)
            {
                // This reads the config operator's selected map, not this instance's
                // CurrentObject.
                var currentPlanarMapData = planarManageContent.PlanarMapConfigOper.PlanarMapOper.CurrentObject as PlanarMapItem;
                if (currentPlanarMapData != null && string.IsNullOrEmpty(currentPlanarMapData.ImageName))
                    flag = false;
            }
            return flag;
        }

        #endregion

        /// <summary>
        /// Only Encoder, AlarmIn and AudioTwoWay entities are added, to the selected map;
        /// CurrentObject is cast directly, so it must be a PlanarMapItem.
        /// </summary>
        public void AddEntityByDC(object sender, object param) 
        {
            var encoder = param as Entity;

            if (encoder != null
                && (encoder.EntityType == EntityTypes.Encoder
                || encoder.EntityType == EntityTypes.AlarmIn
                || encoder.EntityType == EntityTypes.AudioTwoWay
                ))
            {
                var mapItem = (PlanarMapItem)CurrentObject;
                mapItem.PanarMapItemOper.AddEntityByDC(sender, encoder);
            }
        }

        public void GotoEntityItemByDC(object param)
        {
            if (CurrentObject == null) return;
            var encoder = param as Entity;
            if (encoder == null) return;
            // For every placed entry with a matching ObjName, the node two levels above it is
            // selected and the view moves to that entry.
            foreach (var mapItem in _planarMapA.MMapItemForVMDic
                .Where(keyvalue => encoder.EntityItem.ObjName == keyvalue.Key.ObjName)
                .Select(keyvalue => (PlanarMapData)keyvalue.Value))
            {
               ((ControlData) mapItem.ParentObject.ParentObject).IsSelected = true;
               mapItem.GotoEntityItemByDC();
            }
        }

        public void RemoveEntityItem(object sender, object param)
        {
            var encoder = param as Entity;
            if (encoder == null) return;
            // The return inside the loop means only the first matching entry is removed and saved.
            foreach (var mapItem in _planarMapA.MMapItemForVMDic
                 .Where(keyvalue => encoder.EntityItem.ObjName == keyvalue.Key.ObjName)
                 .Select(keyvalue => (PlanarMapData)keyvalue.Value))
            {
                // State is cleared first, then the entry leaves its parent list and, when the
                // parent is a PlanarMapItemOperator, its model leaves that map's MapDataList.
                mapItem.DelState(mapItem.MapDataItem, _entityOper);

                mapItem.ParentObject.ObjectControlS.Remove(mapItem);

                var temp = mapItem.ParentObject as PlanarMapItemOperator;
                if (temp != null) temp.planarMapItem.MapDataList.Remove(mapItem.MapDataItem);
                _planarMapA.SaveData();
                return;
            }
        }

    }
}
