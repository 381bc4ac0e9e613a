/*
 * Presents one node of a tree of planar maps, wrapping an MPlanarMap model and building the node's
 * whole subtree of child nodes at construction through InitData. All nodes share one
 * MPlanarMapAssist, which holds the root map list and persists changes through SaveData. They also
 * share a content mode that decides whether edits are saved and which context menus are built.
 * Renaming a node rewrites the slash-separated ObjName paths of the node and its descendants,
 * together with the matching child-map entries in the parent's map data. Deleting walks the
 * subtree children first, picks a new selection, marks map data as deleted and removes nodes from
 * both the model and the view lists. Blinking climbs through ancestors by adding a stop-blinking
 * menu item and is cleared downward, with each parent re-checking whether anything below it still
 * blinks.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using Xceed.Wpf.Toolkit;
using Microsoft.Win32;
using System.IO;
using BELLETO.Model.ISDK;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// Its ObjectControlS holds the child PlanarMapItem nodes, while
    /// PanarMapItemOper.ObjectControlS holds the PlanarMapData items placed on this map; both
    /// collections are cast to those types throughout.
    /// </summary>
    public class PlanarMapItem : ObjectControl
    {
        /// <summary>
        /// Fixed at construction and passed unchanged to every child: Config saves edits and builds
        /// add and delete menus, Explorer builds a browse menu, and any other value builds neither.
        /// </summary>
        readonly ContentModels _contentModel;           //模块类型
        readonly EntityOperator _entityOper;                      //系统操作总类

        private MPlanarMap _mPlanarMapItem;
        public MPlanarMap MPlanarMapItem
        {
            get { return _mPlanarMapItem; }
            private set { _mPlanarMapItem = value; }
        }

        /// <summary>
        /// One instance shared by the whole tree, since the constructor, InitData and AddGroup pass
        /// it down; it owns the root PlanarMapList, the map-item dictionary read by DragOverTest,
        /// and SaveData.
        /// </summary>
        private readonly MPlanarMapAssist _planarMapA;                  //数据类

        /// <summary>
        /// Cached bitmap for ImageNameS; the ImageName setter clears it so the next read loads the
        /// new file.
        /// </summary>
        private ImageSource _imageNameS;

        private Point _centerPoint;
        //闪烁位置中心位置
        public Point CenterPoint
        {
            get { return _centerPoint; }
            set
            {
                _centerPoint = value;
                NotifyChange();
            }
        }

        private Rect _extent;
        //闪烁位置范围
        public Rect Extent
        {
            get { return _extent; }
            set
            {
                _extent = value;
                NotifyChange();
            }
        }

        //比例尺
        public double Scale
        {
            get { return MPlanarMapItem.Scale; }

            set
            {
                // Writes straight into the model; only Config mode persists the value, so Explorer
                // changes stay in memory.
                MPlanarMapItem.Scale = value;
                if (_contentModel == ContentModels.Config)
                    _planarMapA.SaveData();
                NotifyChange();
            }
        }

        /// <summary>
        /// Operator holding the PlanarMapData items placed on this map; built in the constructor
        /// for Config or Explorer mode and left null for any other mode.
        /// </summary>
        PlanarMapItemOperator _panarMapItemOper;

        public PlanarMapItemOperator PanarMapItemOper
        {
            get { return _panarMapItemOper; }
            set
            {
                _panarMapItemOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// True exactly when the map has no background image, as set by SetMsgBlockInitData and
        /// SetImageUrl.
        /// </summary>
        bool _isVis;
        public bool IsVis
        {
            get { return _isVis; }
            set
            {
                _isVis = value;
                NotifyChange();
            }
        }

        //Change Image Button Command
        private ICommand _selectImageCmd;
        public ICommand SelectImageCmd
        {
            // Created on first read and reused, so every binding gets the same command object.
            get { return _selectImageCmd ?? (_selectImageCmd = new DelegateCommand(param => ExSelectImageCommand())); }
        }
        //Go To Config Button Command
        private ICommand _goToConfigCmd;
        public ICommand GoToConfigCmd
        {
            get { return _goToConfigCmd ?? (_goToConfigCmd = new DelegateCommand(param => ExGoToConfigCmd())); }
        }

        /// <summary>
        /// Switches the map management module from explorer to configuration view and selects the
        /// configuration-tree node for the same map. The search goes by model ID rather than by
        /// reference, so a node from another tree can find its counterpart.
        /// </summary>
        void ExGoToConfigCmd()
        {
            PlanarMapManageContent planarMapM = (PlanarMapManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage];

            if (planarMapM != null)
            {
                planarMapM.IsExplorer = false;
                PlanarMapConfigOperator config = planarMapM.PlanarMapConfigOper;
                // CurrentObject becomes null when no node with this ID exists in the configuration
                // tree.
                config.PlanarMapOper.CurrentObject = GetPlanarMapItem(config.PlanarMapOper.ObjectControlS, this);
            }
        }

        //获取PlanarMapItem
        private PlanarMapItem GetPlanarMapItem(ControlDataCollection controlData, PlanarMapItem planarMapItem)
        {
            // Depth-first search by model ID over the whole subtree. It does not stop at the first
            // hit, so when several nodes match, the last one visited wins, and a match inside a
            // node's children overrides the node itself.
            PlanarMapItem result = null;
            foreach (var data in controlData)
            {
                PlanarMapItem pmItem = (PlanarMapItem)data;
                if (pmItem.MPlanarMapItem.ID == planarMapItem.MPlanarMapItem.ID)
                {
                    result = pmItem;
                }
                if (pmItem.ObjectControlS.Count > 0)
                {
                    PlanarMapItem found = GetPlanarMapItem(pmItem.ObjectControlS, planarMapItem);
                    if (found != null)
                        result = found;
                }
            }
            return result;
        }

        private void ExSelectImageCommand()
        {
            // SetImageUrl returns early when the dialog is cancelled, leaving ImageName unchanged.
            // The next line writes the field directly, so no change notification for IsVis is
            // raised here.
            SetImageUrl(this);
            if (ImageName != null)
                _isVis = false;
        }


        #region Constructor
        /// <summary>
        /// Fields are set before the operator is built and before InitData runs, because InitData
        /// creates the child nodes from _entityOper, _planarMapA and _contentModel. HandleString is
        /// derived from the model's ObjName.
        /// </summary>
        public PlanarMapItem(MPlanarMap planarMap, EntityOperator entityoper, MPlanarMapAssist planarmapA, ContentModels models)
        {
            _planarMapA = planarmapA;
            MPlanarMapItem = planarMap;
            _entityOper = entityoper;
            _contentModel = models;

            HandleString = GlobalSDKData.EntityA.GetHandleString(planarMap.ObjName, null);

            // Config mode hands the operator the shared assist object and adds its editing menu;
            // Explorer builds it without the assist and with the explorer menu.
            if (models == ContentModels.Config)
            {
                _panarMapItemOper = new PlanarMapItemOperator(MPlanarMapItem, entityoper, _planarMapA) { ParentObject = this };
                _panarMapItemOper.AddMenuItem();
            }
            else if (models == ContentModels.Explorer)
            {
                _panarMapItemOper = new PlanarMapItemOperator(MPlanarMapItem, entityoper) { ParentObject = this };
                _panarMapItemOper.ExplorerMune();
            }

            InitData();
        }

        #endregion

        #region 初始化地图树

        /// <summary>
        /// Builds one child node per model in ChildrenList. Each child's constructor calls InitData
        /// again, so the full depth of the map tree is created here. ParentObject is assigned by
        /// the object initializer, which runs after the child's constructor, so the child's own
        /// InitData runs while its ParentObject is still unset.
        /// </summary>
        protected sealed override void InitData()
        {
            _controlImageKey = "EntityChildMapIcoSource";

            foreach (MPlanarMap mapItem in MPlanarMapItem.ChildrenList)
            {
                PlanarMapItem item = new PlanarMapItem(mapItem, _entityOper, _planarMapA, _contentModel)
                {
                    IsExpanded = true,
                    ParentObject = this
                };
                SetMsgBlockInitData(item);

                if (_contentModel == ContentModels.Config)
                {
                    InitMenu(item);
                    // Config children get add and delete menus and a collection-change hook that
                    // refreshes the configuration operator's add menu.
                    item.RealColChanged(ObjectControlSCollectionChanged);
                }
                else if (_contentModel == ContentModels.Explorer)
                {
                    InitExplorerTreeMenu(item);
                }
                ObjectControlS.Add(item);
            }
        }

        /// <summary>
        /// The command captures vmPlanarMap, so the menu item opens that node whatever parameter is
        /// passed when it is invoked.
        /// </summary>
        public void InitExplorerTreeMenu(PlanarMapItem vmPlanarMap)
        {
            NormalMenuItemControlData exenitem = new NormalMenuItemControlData
            {
                ControlNameKey = "浏览地图",
                ControlCommand = new DelegateCommand((param) => ExMultiTabViewCommand(vmPlanarMap))
            };
            vmPlanarMap.ContextMenuData.Add(exenitem);
        }

        //打开多标签浏览地图
        private void ExMultiTabViewCommand(object sender)
        {
            // Does nothing when the map management module is not registered; otherwise the
            // explorer dock opens the node in a tab.
            var per = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (per == null) return;
            PlanarMapItem vmplanarMapItem = sender as PlanarMapItem;
            per.PlanarMapExplorerOper.PlanarMapDockOper.ShowPlanExplorerControl(vmplanarMapItem);
        }
        #endregion

        #region 地图名
        /// <summary>
        /// A new name must first pass the RefPointName pattern. If it fails, an error box is queued
        /// and the model is left untouched. If it passes, SaveData and NotifyChange run even when
        /// SetMapName declines the name.
        /// </summary>
        public string Name
        {
            get { return MPlanarMapItem.Name; }
            set
            {
                if (MPlanarMapItem.Name != value)
                {
                    if (InputRegex.RegexInputData(RegexType.RefPointName, value))
                    {
                        // Only in Config mode are the ObjName paths of this node and its subtree
                        // rebuilt afterwards.
                        SetMapName(value);
                        //地图名称设置后导致ObjName的修改,需要逐级修改ObjName
                        if (_contentModel == ContentModels.Config)
                            SetHandleString(this);

                        _planarMapA.SaveData();

                        NotifyChange();
                    }
                    else
                    {
                        // BeginInvoke queues the box on the UI dispatcher, so the setter returns
                        // before it appears.
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
               {
                   MessageBox.Show("名称包含特殊字符！");
               }));
                    }
                }
            }
        }

        //修改-地图名称
        private void SetMapName(string value)
        {
            // A child node checks the name against its siblings in the parent's ChildrenList and
            // then runs VerifyStringInput. A root node checks only against the shared
            // PlanarMapList. In each refused case the model name stays as it was.
            PlanarMapItem parentObject = ParentObject as PlanarMapItem;

            if (parentObject != null)
            {
                if (!ConfigHepler.NameContains(parentObject.MPlanarMapItem.ChildrenList, MPlanarMapItem, value))
                {
                    if (VerifyStringInput(value))
                        MPlanarMapItem.Name = value;
                    else
                        return;
                }
            }
            else
            {
                if (!ConfigHepler.NameContains(_planarMapA.PlanarMapList, MPlanarMapItem, value))
                    MPlanarMapItem.Name = value;
            }
        }
        #endregion

        #region 地图背景
        /// <summary>
        /// Passes the previous non-empty image name to GlobalMethod.RemoveImage and then stores the
        /// new one. It clears the bitmap cache, saves only in Config mode, and also notifies
        /// ImageNameS, because that property is derived from this one.
        /// </summary>
        public string ImageName
        {
            get
            {
                return MPlanarMapItem.ImageName;
            }
            set
            {
                _imageNameS = null;

                if (!string.IsNullOrEmpty(MPlanarMapItem.ImageName))
                    GlobalMethod.RemoveImage(MPlanarMapItem.ImageName);
                MPlanarMapItem.ImageName = value;

                if (_contentModel == ContentModels.Config) _planarMapA.SaveData();
                NotifyChange();
                NotifyChange("ImageNameS");
            }
        }

        public ImageSource ImageNameS
        {
            // The stored name is a path relative to the application base directory, joined by
            // plain string concatenation with no separator added; the bitmap is built once and
            // reused until ImageName changes.
            get { return _imageNameS ?? (_imageNameS = GlobalMethod.CreateBitmapImage(AppDomain.CurrentDomain.BaseDirectory + ImageName)); }
        }
        #endregion

        #region 设置对象事件响应

        /// <summary>
        /// Rebuilds ObjName, the slash-separated chain of names from the root, after a rename. For
        /// a node with a parent the path becomes the parent path plus '/' plus the name; for
        /// example, parent 'A' and new name 'B' give 'A/B'. The parent's ChildMap PlanarMapData
        /// items and MapDataList entries whose DataPath equals this node's ID take the new name and
        /// path.
        /// </summary>
        private void SetHandleString(object mapItem)
        {
            PlanarMapItem vmMapItem = mapItem as PlanarMapItem;

            if (vmMapItem != null)
            {
                PlanarMapItem vmParentMapItem = vmMapItem.ParentObject as PlanarMapItem;

                if (vmParentMapItem != null)
                {
                    vmMapItem.MPlanarMapItem.ObjName = vmParentMapItem.MPlanarMapItem.ObjName + "/" + vmMapItem.Name;

                    foreach (var data in vmParentMapItem.PanarMapItemOper.ObjectControlS)
                    {
                        PlanarMapData planarMapData = (PlanarMapData)data;
                        if (planarMapData.MapDataItem.EntityObjectType == EntityDataTypes.ChildMap &&
                            planarMapData.MapDataItem.DataPath == vmMapItem.MPlanarMapItem.ID)
                        {
                            planarMapData.Name = vmMapItem.Name;
                            planarMapData.HandleString = vmMapItem.MPlanarMapItem.ObjName;
                        }
                    }

                    foreach (MMapData item in vmParentMapItem.PanarMapItemOper.planarMapItem.MapDataList)
                    {
                        if (item.EntityObjectType == EntityDataTypes.ChildMap && item.DataPath == vmMapItem.MPlanarMapItem.ID)
                        {
                            item.Name = vmMapItem.Name;
                            item.ObjName = vmMapItem.MPlanarMapItem.ObjName;
                        }
                    }

                    // Direct children get their paths rebuilt from this node's new path, and their
                    // entries in this node's operator are updated. Deeper levels go through
                    // SetParentHandle, which calls back into this method.
                    foreach (PlanarMapItem mapitem in vmMapItem.ObjectControlS)
                    {
                        PlanarMapItem item = mapitem;

                        PlanarMapItem parentItem = item.ParentObject as PlanarMapItem;
                        if (parentItem != null)
                        {
                            item.MPlanarMapItem.ObjName = parentItem.MPlanarMapItem.ObjName + "/" + item.Name;

                            foreach (var data in parentItem.PanarMapItemOper.ObjectControlS)
                            {
                                PlanarMapData vmPlanarMapData = (PlanarMapData)data;
                                if (vmPlanarMapData.MapDataItem.EntityObjectType == EntityDataTypes.ChildMap &&
                                    vmPlanarMapData.MapDataItem.DataPath == item.MPlanarMapItem.ID)
                                {
                                    vmPlanarMapData.Name = item.Name;
                                    vmPlanarMapData.HandleString = item.MPlanarMapItem.ObjName;
                                }
                            }
                        }

                        if (item.ObjectControlS.Count > 0)
                            SetParentHandle(item);
                    }
                }
                else
                {
                    // Root rename: the path is just the name, and each descendant's first path
                    // segment is swapped for it.
                    MPlanarMapItem.ObjName = Name;
                    foreach (var data in vmMapItem.ObjectControlS)
                    {
                        PlanarMapItem item = (PlanarMapItem)data;
                        if (item.ObjectControlS.Count > 0)
                            SetChildHandle(item);
                        else
                        {
                            // Replaces only the first segment: with old path 'Old/X' and Name
                            // 'New', Split gives 'Old' first, Remove(0, 3) leaves '/X', and the
                            // result is 'New/X'.
                            var arr = item.MPlanarMapItem.ObjName.Split('/');
                            item.MPlanarMapItem.ObjName = Name + item.MPlanarMapItem.ObjName.Remove(0, arr[0].Length);

                            // Child-map entries on the root's own operator are updated for leaf
                            // children here; children with their own subtree go through
                            // SetChildHandle, which changes paths only.
                            foreach (var planarMapData in vmMapItem.PanarMapItemOper.ObjectControlS)
                            {
                                PlanarMapData vmPlanarMapData = (PlanarMapData)planarMapData;
                                if (vmPlanarMapData.MapDataItem.EntityObjectType == EntityDataTypes.ChildMap &&
                                    vmPlanarMapData.MapDataItem.DataPath == item.MPlanarMapItem.ID)
                                {
                                    vmPlanarMapData.Name = item.Name;
                                    vmPlanarMapData.HandleString = item.MPlanarMapItem.ObjName;
                                }
                            }

                        }
                    }
                }
            }

        }

        //递归修改所有子对象的HandleString 
        private void SetChildHandle(PlanarMapItem mapItem)
        {
            // Swaps the first path segment for Name across the whole subtree below mapItem. Name
            // belongs to the node this runs on, which is the renamed root when called from
            // SetHandleString. PlanarMapData and MapDataList entries are not touched here.
            var arr = mapItem.MPlanarMapItem.ObjName.Split('/');
            mapItem.MPlanarMapItem.ObjName = Name + mapItem.MPlanarMapItem.ObjName.Remove(0, arr[0].Length);
            foreach (var data in mapItem.ObjectControlS)
            {
                PlanarMapItem item = (PlanarMapItem)data;
                if (item.ObjectControlS.Count > 0)
                    SetChildHandle(item);
                else
                {
                    var arr1 = item.MPlanarMapItem.ObjName.Split('/');
                    item.MPlanarMapItem.ObjName = Name + item.MPlanarMapItem.ObjName.Remove(0, arr1[0].Length);
                }
            }
        }

        //递归修改所有父类对象的HandleString
        private void SetParentHandle(PlanarMapItem mapItem)
        {
            // Rebuilds each child's path from its parent's already updated path. Children with
            // subtrees go to SetHandleString, which sets the same path again, updates the parent's
            // map data and continues downward. The two methods recurse into each other until
            // leaves are reached.
            foreach (var data in mapItem.ObjectControlS)
            {
                PlanarMapItem vmMapItem = (PlanarMapItem)data;
                PlanarMapItem vmParentMapItem = vmMapItem.ParentObject as PlanarMapItem;

                if (vmParentMapItem != null)
                    vmMapItem.MPlanarMapItem.ObjName = vmParentMapItem.MPlanarMapItem.ObjName + "/" + vmMapItem.Name;

                if (vmMapItem.ObjectControlS.Count > 0)
                    SetHandleString(vmMapItem);
            }
        }

        // 删除地图后，设置当前选的地图                     
        private void SetDelCurrent(ObjectControl data, ControlDataCollection col)
        {
            //如果父控件为空且当前数组长度为1，则为根对象，不修改当前选择对象
            if (data.ParentObject == null && col.Count == 1) return;
            else
            {
                // Reaching here with a single entry means data has a parent, since the
                // root-without-siblings case returned above, so the selection moves up to that
                // parent.
                if (col.Count == 1)
                    CurrentObject = (ControlData)data.ParentObject;
                else
                {
                    // Otherwise the next sibling is chosen, or the previous one when data is last:
                    // with three entries, deleting index 2 selects index 1, and deleting index 0
                    // also selects index 1.
                    int index = col.IndexOf(data);
                    CurrentObject = index + 1 < col.Count ? col[index + 1] : col[index - 1];
                }
            }
        }

        /// <summary>
        /// Works bottom-up: children that have children of their own are visited first, then this
        /// node's operator receives its MapDataList through SetDelState. Childless child nodes are
        /// not visited by the loop.
        /// </summary>
        public void SetMapDelState(PlanarMapItem mapItem)
        {
            if (mapItem.ObjectControlS.Count > 0)
            {
                foreach (var item in mapItem.ObjectControlS.Cast<PlanarMapItem>().Where(controlData => controlData.ObjectControlS.Count > 0))
                {
                    SetMapDelState(item);
                }
            }

            mapItem.PanarMapItemOper.SetDelState(mapItem.MPlanarMapItem.MapDataList);
        }
        #endregion

        #region 右键菜单命令

        //增加地图分组
        private static void ExAddGroup(object param)
        {
            // The parameter is expected to be the element whose DataContext is the target node,
            // and anything else is ignored. Being static, it acts on the node found there, not on
            // the node that built the menu.
            FrameworkElement fe = param as FrameworkElement;
            if (fe == null) return;
            var data = fe.DataContext as PlanarMapItem;
            if (data != null)
            {
                data.AddGroup(PlanarMapNodeTypes.Group, data.Name);
            }
        }

        //为地图配置图片
        public void SetImageUrl(PlanarMapItem mapItem)
        {
            // Lets the user pick an image, copies it into the configuration image folder under a
            // fresh name and stores a relative path to it; nothing changes when the dialog is
            // cancelled.
            string path = GlobalMethod.GetConfigFilename("PlanarMapManage\\PlanarMapCaputer");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            OpenFileDialog dialog = new OpenFileDialog { Filter = "图片格式|*.jpg;*.bmp;*.png;*.jpeg" };

            if (dialog.ShowDialog() != true) return;

            string oldFilePath = dialog.FileName;
            // The new name is a GUID in N format (32 hex digits, no hyphens) plus the source
            // extension, so a picked photo.png becomes those 32 digits followed by .png. File.Copy
            // throws when the target already exists, so a fresh name per pick matters.
            string pngfileName = Guid.NewGuid().ToString("N") + Path.GetExtension(oldFilePath);
            string newFilePath = Path.Combine(path, pngfileName);

            File.Copy(oldFilePath, newFilePath);

            // The folder is keyed by the server IP and port from the login info. Assigning through
            // the property removes the previous image and saves in Config mode.
            mapItem.ImageName = "ModuleConfigure\\" + GlobalBinding.Instance.LoginInfo.ServerIP + "_" + GlobalBinding.Instance.LoginInfo.ServerPort + "\\PlanarMapManage\\PlanarMapCaputer\\" + pngfileName;

            // Saves again regardless of mode, so an image picked in Explorer mode is persisted
            // too.
            _planarMapA.SaveData();

            var per = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (per == null) return;
            PlanarMapDataOperator planarMapData = per.PlanarMapConfigOper.PlanarMapOper;
            planarMapData.ReflashAddMenu();
            // Reached only when the map management module is found; the image name is non-empty at
            // this point, so IsVis becomes false.
            mapItem.IsVis = string.IsNullOrEmpty(mapItem.ImageName);
        }

        /// <summary>
        /// 拖放控件到地图上时检测该控件是否已放置在地图上
        /// </summary>
        /// <param name="encoder">控件</param>
        /// <returns>返回是否可以放置</returns>
        public bool DragOverTest(Entity encoder)
        {
            // Compares the encoder's handle string with the one derived from each key's ObjName in
            // the shared dictionary; returns true when none match, including when the dictionary
            // is empty.
            return _planarMapA.MMapItemForVMDic.Keys.All(mapitem => GlobalSDKData.EntityA.GetHandleString(mapitem.ObjName, null) != encoder.HandleString);
        }
        #endregion


        #region ContexMenu event

        /// <summary>
        /// Adds the add-child and delete entries to mapItem's menu; both commands resolve their
        /// target node from the parameter's DataContext when invoked.
        /// </summary>
        public void InitMenu(PlanarMapItem mapItem)
        {
            NormalMenuItemControlData itemData = new NormalMenuItemControlData()
            {
                ControlNameKey = "添加下级地图",
                ControlCommand = new DelegateCommand(ExAddGroup)
            };
            mapItem.ContextMenuData.Add(itemData);

            NormalMenuItemControlData itemdelData = new NormalMenuItemControlData()
            {
                ControlNameKey = "删除",
                ControlCommand = new DelegateCommand(ExDelCommand)
            };
            mapItem.ContextMenuData.Add(itemdelData);
        }

        public void ExDelCommand(object param)
        {
            FrameworkElement fe = param as FrameworkElement;
            if (fe == null) return;
            PlanarMapItem item = fe.DataContext as PlanarMapItem;

            if (item != null) item.OnExDel();
        }

        /// <summary>
        /// Deletes this node and its subtree from both the models and the tree, deepest nodes
        /// first.
        /// </summary>
        public void OnExDel()
        {
            // Copied to a list because each child's OnExDel removes that child from this
            // collection, which would disturb a direct enumeration.
            List<PlanarMapItem> dels = ObjectControlS.Cast<PlanarMapItem>().ToList();

            foreach (var mapitem in dels)
            {
                mapitem.OnExDel();
            }

            PlanarMapItem vmparentitem = ParentObject as PlanarMapItem;
            // Root node: removed from the shared PlanarMapList and from the configuration
            // operator's tree. When that empties the tree, AddRoot creates a new first entry,
            // which becomes current, so this branch does not leave the tree empty.
            if (vmparentitem == null)
            {
                var per = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
                // Without the map management module nothing more is removed, though the children
                // were already deleted above.
                if (per == null) return;
                PlanarMapDataOperator planarMapOper = per.PlanarMapConfigOper.PlanarMapOper;

                //设置当前选择地图
                SetDelCurrent(this, planarMapOper.ObjectControlS);

                ////设置被选中地图块状态为删除状态
                SetMapDelState(this);

                _planarMapA.PlanarMapList.Remove(MPlanarMapItem);
                _planarMapA.SaveData();
                planarMapOper.ObjectControlS.Remove(this);
                if (planarMapOper.ObjectControlS.Count == 0)
                {
                    planarMapOper.AddRoot();
                    planarMapOper.CurrentObject = planarMapOper.ObjectControlS[0];
                }

            }
            else
            {
                //设置当前选择地图
                SetDelCurrent(this, vmparentitem.ObjectControlS);

                //设置被选中地图块状态为删除状态
                SetMapDelState(this);

                // Child node: only the first MapDataList entry and the first PlanarMapData whose
                // DataPath equals this node's ID are removed from the parent, and any further
                // matches stay.
                List<MMapData> mapDataList = vmparentitem.MPlanarMapItem.MapDataList;

                var mapDatas = mapDataList.Where(a => a.DataPath == MPlanarMapItem.ID);

                var mmapDatas = mapDatas as MMapData[] ?? mapDatas.ToArray();
                if (mmapDatas.Any())
                    vmparentitem.MPlanarMapItem.MapDataList.Remove(mmapDatas.ToList()[0]);

                List<PlanarMapData> controllist = vmparentitem.PanarMapItemOper.ObjectControlS.Select(controlData => controlData as PlanarMapData).ToList();

                var controls = controllist.Where(a => a.MapDataItem.DataPath == MPlanarMapItem.ID);

                var planarMapDatas = controls as PlanarMapData[] ?? controls.ToArray();

                if (planarMapDatas.Any())
                    vmparentitem.PanarMapItemOper.ObjectControlS.Remove(planarMapDatas.ToList()[0]);

                // The model is detached from the parent and saved before the view node leaves the
                // parent's collection.
                vmparentitem.MPlanarMapItem.ChildrenList.Remove(MPlanarMapItem);
                _planarMapA.SaveData();

                vmparentitem.ObjectControlS.Remove(this);
            }
        }
        /// <summary>
        /// Sets IsVis of the given node, not of this one, to true exactly when that node has no
        /// background image.
        /// </summary>
        public void SetMsgBlockInitData(PlanarMapItem planarMapItem)
        {
            planarMapItem.IsVis = string.IsNullOrEmpty(planarMapItem.ImageName);
        }

        /// <summary>
        /// Creates a child map whose name ConfigHepler.GetFreeName derives from the siblings, the
        /// base text and parentname. Its path is this node's ObjName plus '/' plus that name, and
        /// it gets a new ID. The model joins ChildrenList before its view node is built; it has no
        /// children yet, so that node's InitData adds nothing.
        /// </summary>
        public void AddGroup(object sender, string parentname)
        {
            MPlanarMap mapItem = new MPlanarMap
            {
                Name = ConfigHepler.GetFreeName(MPlanarMapItem.ChildrenList, "地图", parentname)
            };

            mapItem.ObjName = MPlanarMapItem.ObjName + "/" + mapItem.Name;
            mapItem.ID = Guid.NewGuid().ToString("N");
            MPlanarMapItem.ChildrenList.Add(mapItem);
            PlanarMapItem vmMapItem = new PlanarMapItem(mapItem, _entityOper, _planarMapA, _contentModel) { ParentObject = this };

            vmMapItem.SetMsgBlockInitData(vmMapItem);
            vmMapItem.InitMenu(vmMapItem);
            IsExpanded = true;
            ObjectControlS.Add(vmMapItem);
            //保存数据修改
            _planarMapA.SaveData();
            // Hooks the new node's children collection so later changes refresh the configuration
            // operator's add menu.
            vmMapItem.RealColChanged(ObjectControlSCollectionChanged);
        }

        /// <summary>
        /// Shared by every hooked node: it ignores sender, refreshes the configuration operator's
        /// add menu and does nothing without the map management module.
        /// </summary>
        private static void ObjectControlSCollectionChanged(ObjectControl sender)
        {
            var per = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (per == null) return;
            PlanarMapDataOperator planarMapData = per.PlanarMapConfigOper.PlanarMapOper;
            planarMapData.ReflashAddMenu();
        }
        #endregion

        #region 设备上云闪烁
        /// <summary>
        /// 设备发生变化闪烁提示时对默认属性发生变化
        /// </summary>
        protected override void IsShineChanged()
        {
            // Setting the inherited flag shows the stop item here and on every ancestor; clearing
            // it removes the item, clears blinking below and makes ancestors re-check.
            if (_isShine)
                AddShineMenuItem();
            else
                RemoveShineMenuItem();
        }

        /// <summary>
        /// Goes through the IsShine property only when the flag is set, so a node that is not
        /// blinking is left alone.
        /// </summary>
        private void StopShine()
        {
            if (_isShine)
                IsShine = false;
        }

        /// <summary>
        /// Expands this node, adds the stop-blinking item unless it is already present, and repeats
        /// on each ancestor up to the root. The ancestors' own IsShine is not set by this.
        /// </summary>
        internal void AddShineMenuItem()
        {
            if (!IsExpanded)
                IsExpanded = true;

            // Created once per node and reused, so the Contains and Remove calls match it by
            // reference.
            if (_shineMenuItem == null)
                _shineMenuItem = new NormalMenuItemControlData
                {
                    ControlName = "停止闪烁",
                    ControlCommand = new DelegateCommand(param => StopShine())
                };
            if (!ContextMenuData.Contains(_shineMenuItem))
                ContextMenuData.Add(_shineMenuItem);

            if (ParentObject is PlanarMapItem)
                ((PlanarMapItem)ParentObject).AddShineMenuItem();
        }

        //删除闪烁菜单项
        private void RemoveShineMenuItem()
        {
            // Clears blinking downward: each child node goes through StopShine and every
            // PlanarMapData on this map stops blinking. The parent then re-checks whether anything
            // else below it still blinks.
            if (ContextMenuData.Contains(_shineMenuItem))
                _contextMenuData.Remove(_shineMenuItem);

            foreach (PlanarMapItem pla in ObjectControlS)
            {
                pla.StopShine();
            }

            foreach (PlanarMapData data in _panarMapItemOper.ObjectControlS)
            {
                data.IsShine = false;
            }

            if (ParentObject != null && ParentObject is PlanarMapItem)
                ((PlanarMapItem)ParentObject).TestShineMenuItem();

        }

        /// <summary>
        /// Keeps the stop item while any child node or any map data of this node still blinks.
        /// Otherwise, if the item is present, it clears IsShine and removes the item, then asks its
        /// own parent to re-check. The climb stops at the first ancestor with something still
        /// blinking.
        /// </summary>
        internal void TestShineMenuItem()
        {
            bool isparentshine = false;

            foreach (var data in ObjectControlS)
            {
                PlanarMapItem planardata = (PlanarMapItem)data;

                if (planardata.IsShine)
                    isparentshine = true;
            }

            foreach (PlanarMapData data in _panarMapItemOper.ObjectControlS)
            {
                if (data.IsShine)
                    isparentshine = true;
            }

            if (!isparentshine)
            {
                if (ContextMenuData.Contains(_shineMenuItem))
                {
                    IsShine = false;
                    _contextMenuData.Remove(_shineMenuItem);
                }

                PlanarMapItem parentplan = ParentObject as PlanarMapItem;
                if (parentplan != null)
                    parentplan.TestShineMenuItem();
            }
        }
        #endregion

        #region 功能模块

        /// <summary>
        /// 验证，命名是否为空，是否存在特殊字符
        /// </summary>
        private bool VerifyStringInput(string input)
        {
            // Shows a message box and returns false for a null, empty or pattern-failing name;
            // these boxes are shown at once, unlike the queued one in the Name setter.
            if (String.IsNullOrEmpty(input))
            {
                MessageBox.Show("名称不能为空！");
                return false;
            }
            if (!InputRegex.RegexInputData(RegexType.RefPointName, input))
            {
                MessageBox.Show("名称不能包含特殊字符！");
                return false;
            }
            return true;
        }

        #endregion
   
        #region 菜单命令私有备份
        /// <summary>
        /// The stop-blinking menu item, null until AddShineMenuItem first runs on this node.
        /// </summary>
        NormalMenuItemControlData _shineMenuItem;
        #endregion //菜单命令私有备份
    }
}
