/*
 * Tree node view model for a map data group. Each node wraps an MGISMapDataGroup, mirrors its
 * ChildGroupList as child nodes, and owns a GISMapDataOperator for the group's map data. Nodes run
 * in Explorer mode, with no entity operator and no menu, or in Config mode, where the entity
 * operator is passed down and add/delete menu items are attached. Adding, deleting and renaming
 * change the model list and the child collection together, then persist through SaveData. Shine
 * spreads up to parent groups and is cleared down to children; the display toggle clears or
 * rebuilds map-data children recursively.
 */
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BELLETO.ViewModel.Main
{
    public class GISMapDataGroup : ObjectControl
    {
        private readonly MGISMapDataGroup _gisMapLayerItem;
        private readonly MGISMapAssist _gisMapA;
        private readonly EntityOperator _entityOper;
        /// <summary>
        /// Set by whichever constructor ran. It decides which constructor and menu setup the child
        /// nodes get.
        /// </summary>
        private readonly ContentModels _contentModel;
        private GISMapDataOperator _gisMapLayerDataOper;
        private bool _isDisplayEntity;
        private bool bIsPop = false;//解决提示窗口重复提示

        /// <summary>
        /// Explorer-mode constructor. No entity operator is kept, so children and the data operator
        /// are built without one.
        /// </summary>
        public GISMapDataGroup(MGISMapDataGroup gisMapLayer, MGISMapAssist gisMapA)
        {
            _gisMapLayerItem = gisMapLayer;
            _gisMapA = gisMapA;
            _contentModel = ContentModels.Explorer;
            InitData();
        }

        public GISMapDataGroup(MGISMapDataGroup gisMapLayer, MGISMapAssist gisMapA, EntityOperator entityOper)
        {
            _gisMapLayerItem = gisMapLayer;
            _gisMapA = gisMapA;
            _entityOper = entityOper;
            _contentModel = ContentModels.Config;
            InitData();
        }

        /// <summary>
        /// Children are created in the same mode as this node, and their own InitData recurses, so
        /// one root construction builds the whole subtree.
        /// </summary>
        protected sealed override void InitData()
        {
            _controlImageKey = "EntityRootMapIcoSource";
            if (this._contentModel == ContentModels.Explorer)
            {
                foreach (MGISMapDataGroup childLayer in _gisMapLayerItem.ChildGroupList)
                {
                    MGISMapDataGroup mGISMapLayerSon = childLayer;
                    GISMapDataGroup gisMapLayerData = new GISMapDataGroup(mGISMapLayerSon, _gisMapA) { ParentObject = this };
                    ObjectControlS.Add(gisMapLayerData);
                }
                _gisMapLayerDataOper = new GISMapDataOperator(_gisMapLayerItem, _gisMapA) { ParentObject = this };
            }
            if (this._contentModel == ContentModels.Config)
            {
                foreach (MGISMapDataGroup childLayer in _gisMapLayerItem.ChildGroupList)
                {
                    MGISMapDataGroup mGISMapLayerSon = childLayer;
                    GISMapDataGroup gisMapLayerData = new GISMapDataGroup(mGISMapLayerSon, _gisMapA, _entityOper) { ParentObject = this };
                    // The menu is installed on the child itself. Its commands act on whatever node
                    // is the DataContext of the clicked element.
                    gisMapLayerData.InitMenu(gisMapLayerData);
                    ObjectControlS.Add(gisMapLayerData);
                }
                _gisMapLayerDataOper = new GISMapDataOperator(_gisMapLayerItem, _gisMapA, _entityOper) { ParentObject = this };
            }
        }
        /// <summary>
        /// 创建管理图层
        /// </summary>
        /// <param name="parentname"></param>
        public void AddGroup(string parentname)
        {
            MGISMapDataGroup mGISMapLayerSon;
            GISMapDataGroup gisMapLayerData;
            // Name and ObjName are chosen to be free among the existing siblings; parentname is
            // passed to the name helper as extra input.
            mGISMapLayerSon = new MGISMapDataGroup
            {
                Name = ConfigHepler.GetFreeName(_gisMapLayerItem.ChildGroupList, "图层", parentname),      //名称
                ObjName = ConfigHepler.GetFreeObjName(_gisMapLayerItem.ChildGroupList, "GISMapLayer")      //对象名称
            };
            _gisMapLayerItem.ChildGroupList.Add(mGISMapLayerSon);
            // The new node always gets _entityOper, which is null in Explorer mode; only Config
            // mode adds its context menu.
            gisMapLayerData = new GISMapDataGroup(mGISMapLayerSon, _gisMapA, _entityOper) { ParentObject = this };
            if (_contentModel == ContentModels.Config)
                gisMapLayerData.InitMenu(gisMapLayerData);//右键菜单初始化
            // Expanding this node makes the new child visible in the tree.
            IsExpanded = true;
            ObjectControlS.Add(gisMapLayerData);
            _gisMapA.SaveData();
        }

        /// <summary>
        /// 删除图层
        /// </summary>
        public void OnExDel()
        {
            // Children are deleted first, depth first. The loop runs over a copy because each
            // child's OnExDel removes that child from ObjectControlS, which would break an
            // enumeration of the live collection.
            List<GISMapDataGroup> list = ObjectControlS.Cast<GISMapDataGroup>().ToList();
            foreach (GISMapDataGroup gisMapDataGroup in list)
            {
                gisMapDataGroup.OnExDel();
            }
            // The top-level group collection belongs to the data-group operator, reached through
            // the global main-menu entry for GISMapManage.
            GISMapManageContent gisMapManageContent = (GISMapManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage];
            GISMapDataGroupOperator gisMapDataGroupOper = gisMapManageContent.GISMapConfigOper.GISMapDataGroupOper;
            GISMapDataGroup parentGroupData = ParentObject as GISMapDataGroup;
            // No parent group means this is a top-level group held directly by the operator.
            if (parentGroupData == null)//图层组
            {
                // Selection is moved before removal, so SetDelCurrent can still find this node's
                // index in the collection.
                SetDelCurrent(this, gisMapDataGroupOper.ObjectControlS);
                SetMapDelState(this);
                gisMapDataGroupOper.ObjectControlS.Remove(this);
                _gisMapA.GISMapM.MapEntityLayerList.Remove(_gisMapLayerItem);//移除删除的图层
                // When the last top-level group is gone, the operator's AddLayer is called and
                // base InitData runs for this node.
                if (gisMapDataGroupOper.ObjectControlS.Count == 0)//删除完毕
                {
                    gisMapDataGroupOper.AddLayer();
                    base.InitData();
                }
            }
            else//图层
            {
                SetDelCurrent(this, parentGroupData.ObjectControlS);
                SetMapDelState(this);
                parentGroupData.ObjectControlS.Remove(this);
                parentGroupData._gisMapLayerItem.ChildGroupList.Remove(_gisMapLayerItem);
            }
            // Every node in a deleted subtree saves once. For example, a group with two children
            // triggers three saves.
            _gisMapA.SaveData();
        }

        /// <summary>
        /// Marks the map data of gisMapLayerData as deleted through its data operator. It first
        /// recurses into those child groups that have children of their own.
        /// </summary>
        public void SetMapDelState(GISMapDataGroup gisMapLayerData)
        {
            if (gisMapLayerData.ObjectControlS.Count > 0)
            {
                foreach (GISMapDataGroup childGisMapLayerData in gisMapLayerData.ObjectControlS)
                {
                    if (childGisMapLayerData.ObjectControlS.Count > 0)
                        SetMapDelState(childGisMapLayerData);
                }
            }
            gisMapLayerData.GISMapLayerDataOper.SetDelState(gisMapLayerData._gisMapLayerItem.MapDataList);
        }

        /// <summary>
        /// Picks the node to select once data leaves col: the next sibling if one exists, otherwise
        /// the previous one, or the parent when data is the only item. Example: col holds [A, B, C]
        /// and data is C at index 2; since 3 &lt; 3 is false, B becomes current. A sole item with
        /// no parent leaves the selection unchanged.
        /// </summary>
        private void SetDelCurrent(ObjectControl data, ControlDataCollection col)
        {
            if (ParentObject == null && col.Count == 1) return;

            if (col.Count == 1)
                CurrentObject = data.ParentObject;
            else
            {
                int i = col.IndexOf(data);
                CurrentObject = i + 1 < col.Count ? col[i + 1] : col[i - 1];
            }
        }

        /// <summary>
        /// Adds "add child" and "delete" items to vmmap's menu. The handlers belong to this
        /// instance but find their target from the clicked element's DataContext.
        /// </summary>
        public void InitMenu(GISMapDataGroup vmmap)
        {
            NormalMenuItemControlData menuItem1 = new NormalMenuItemControlData
            {
                ControlNameKey = "添加下级图层",
                ControlCommand = new DelegateCommand(ExAddGroup)
            };
            vmmap.ContextMenuData.Add(menuItem1);
            NormalMenuItemControlData menuItem2 = new NormalMenuItemControlData
            {
                ControlNameKey = "删除",
                ControlCommand = new DelegateCommand(ExDelCommand)
            };
            vmmap.ContextMenuData.Add(menuItem2);
        }
        /// <summary>
        /// param is expected to be the FrameworkElement the menu was opened on; anything else is
        /// ignored.
        /// </summary>
        public void ExDelCommand(object param)
        {
            FrameworkElement element = param as FrameworkElement;
            if (element == null) return;
            GISMapDataGroup entityGroupLayer = element.DataContext as GISMapDataGroup;
            if (entityGroupLayer != null)
                entityGroupLayer.OnExDel();
        }
        public void ExAddGroup(object param)
        {
            FrameworkElement element = param as FrameworkElement;
            if (element == null) return;
            GISMapDataGroup entityGroupLayer = element.DataContext as GISMapDataGroup;
            if (entityGroupLayer != null)
                entityGroupLayer.AddGroup(entityGroupLayer.Name);
        }
        public string Name
        {
            get { return _gisMapLayerItem.Name; }
            set
            {
                // A value that fails the name pattern is never applied. A valid value is stored
                // only if no sibling already uses it, yet the save and the notification run in
                // both cases.
                if (VerifyInput(value))
                {
                    SetMapName(value);
                    _gisMapA.SaveData();
                    NotifyChange();
                }
                else
                {
                    if (!bIsPop)
                    {
                        bIsPop = true;
                        Xceed.Wpf.Toolkit.MessageBox.Show("名称包含非法字符");
                    }
                    bIsPop = false;
                }
            }
        }

        /// <summary>
        /// Uniqueness is checked among siblings: the parent's ChildGroupList for nested groups, or
        /// the map's MapEntityLayerList for top-level groups. A duplicate leaves the old name in
        /// place without any message.
        /// </summary>
        private void SetMapName(string value)
        {
            GISMapDataGroup parentGroupData = ParentObject as GISMapDataGroup;
            if (parentGroupData != null)
            {
                if (!ConfigHepler.NameContains(parentGroupData._gisMapLayerItem.ChildGroupList, _gisMapLayerItem, value))
                    _gisMapLayerItem.Name = value;
            }
            else
            {
                if (!ConfigHepler.NameContains(_gisMapA.GISMapM.MapEntityLayerList, _gisMapLayerItem, value))
                    _gisMapLayerItem.Name = value;
            }
        }

        public GISMapDataOperator GISMapLayerDataOper
        {
            get { return _gisMapLayerDataOper; }
            set
            {
                _gisMapLayerDataOper = value;
                NotifyChange();
            }
        }

        public bool IsDisplayEntity
        {
            get { return _isDisplayEntity; }
            set
            {
                _isDisplayEntity = value;
                NotifyChange();
            }
        }

        public string IsDisplayTip
        {
            // Read-only text chosen from the current display flag.
            get { return _isDisplayEntity ? "显示图层设备" : "隐藏图层设备"; }
        }

        /// <summary>
        /// Turning shine on adds the stop item and spreads upward; turning it off clears the
        /// descendants.
        /// </summary>
        protected override void IsShineChanged()//重新实现IsShine
        {
            if (_isShine)
                AddShineMenuItem();
            else
                RemoveShineMenuItem();
        }
        //右键菜单执行的方法
        private void StopShine()
        {
            if (_isShine)
                IsShine = false;
        }

        NormalMenuItemControlData _shineMenuItem;
        /// <summary>
        /// Expands this node and adds the stop-shine item. The item is created once and reused, and
        /// the Contains check prevents duplicates. Setting IsShine on the parent group then repeats
        /// this through IsShineChanged, up to the top-level group.
        /// </summary>
        internal void AddShineMenuItem()
        {
            if (!IsExpanded)
                IsExpanded = true;
            if (_shineMenuItem == null)
                _shineMenuItem = new NormalMenuItemControlData
                {
                    ControlName = "停止闪烁",
                    ControlCommand = new DelegateCommand(param => StopShine())
                };
            if (!ContextMenuData.Contains(_shineMenuItem))
                ContextMenuData.Add(_shineMenuItem);

            var vm = ParentObject as GISMapDataGroup;
            if (vm != null)
                vm.IsShine = true;
        }
        /// <summary>
        /// Removes the stop item, stops every child group and every map-data item under this node,
        /// and then asks the parent group to check again whether anything it holds still shines.
        /// </summary>
        private void RemoveShineMenuItem()
        {
            if (ContextMenuData.Contains(_shineMenuItem))
                _contextMenuData.Remove(_shineMenuItem);
            foreach (GISMapDataGroup gisMapLayerData in ObjectControlS)
            {
                gisMapLayerData.StopShine();
            }
            foreach (GISMapData gisMapData in _gisMapLayerDataOper.ObjectControlS)
            {
                gisMapData.IsShine = false;
            }
            if (ParentObject != null && (ParentObject is GISMapDataGroup))
                ((GISMapDataGroup)ParentObject).TestShineMenuItem();
        }

        /// <summary>
        /// Checks direct child groups and map-data items. If none shines and the stop item is still
        /// shown, this node's shine is turned off, the item is removed, and the check repeats
        /// upward. Example: a parent with two shining children keeps its item until both have
        /// stopped.
        /// </summary>
        internal void TestShineMenuItem()
        {
            var hasShine = false;
            foreach (GISMapDataGroup gisMapLayerData in ObjectControlS)
            {
                if (gisMapLayerData.IsShine)
                    hasShine = true;
            }
            foreach (GISMapData gisMapData in _gisMapLayerDataOper.ObjectControlS)
            {
                if (gisMapData.IsShine)
                    hasShine = true;
            }
            if (!hasShine)
            {
                if (ContextMenuData.Contains(_shineMenuItem))
                {
                    IsShine = false;
                    _contextMenuData.Remove(_shineMenuItem);
                }
                var vm = ParentObject as GISMapDataGroup;
                if (vm != null)
                    vm.TestShineMenuItem();
            }
        }
        private ICommand _DisplayEntityCmd;
        public ICommand DisplayEntityCmd
        {
            get
            {
                return _DisplayEntityCmd
                    ?? (_DisplayEntityCmd = new DelegateCommand(ExDisplayEntityCmd));
            }
        }
        /// <summary>
        /// The command parameter must be the group node itself; other values do nothing. The work
        /// is done on the passed node, not on this instance.
        /// </summary>
        private void ExDisplayEntityCmd(object sender)
        {
            var vm = sender as GISMapDataGroup;
            if (vm != null)
            {
                SetEntityDisPlayD(vm);
            }
        }

        /// <summary>
        /// 前端设置标识加载设备
        /// </summary>
        /// <param name="gisMapLayerData"></param>
        public void SetEntityDisPlayD(GISMapDataGroup gisMapLayerData)
        {
            // The real-time video window is fetched so it can be closed if its encoder is about to
            // leave the tree.
            GISMapManageContent gisMapManageContent = (GISMapManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage];
            GISMapExplorerOperator gisMapExploreOper = gisMapManageContent.GISMapExploreOper;
            VideoWin videoWin = gisMapExploreOper.RealTimeVideoWin;
            // When IsDisplayEntity is true, map-data nodes are removed from this group and from
            // every descendant group. The video window is closed first if its encoder's
            // HandleString matches one of them.
            if (gisMapLayerData.IsDisplayEntity)
            {
                foreach (GISMapData gisMapData in gisMapLayerData.GISMapLayerDataOper.ObjectControlS)
                {
                    if (videoWin.RelationEncoder != null && videoWin.RelationEncoder.HandleString == gisMapData.RelationEntity.HandleString)
                        videoWin.CloseVideoWin();
                }
                gisMapLayerData.GISMapLayerDataOper.ObjectControlS.Clear();//清除图层子节点图元
                if (gisMapLayerData.ObjectControlS.Count > 0)
                {
                    foreach (GISMapDataGroup childGisMapLayerData in gisMapLayerData.ObjectControlS)
                    {
                        // Children take the same flag before the recursive call, so the whole
                        // subtree ends in one display state.
                        childGisMapLayerData.IsDisplayEntity = true;
                        foreach (GISMapData gisMapData in childGisMapLayerData.GISMapLayerDataOper.ObjectControlS)
                        {
                            if (videoWin.RelationEncoder != null && videoWin.RelationEncoder.HandleString == gisMapData.RelationEntity.HandleString)
                                videoWin.CloseVideoWin();
                        }
                        childGisMapLayerData.GISMapLayerDataOper.ObjectControlS.Clear();//清除图层子节点图元
                        SetEntityDisPlayD(childGisMapLayerData);
                    }
                }
            }
            else
            {
                // Restores the map-data nodes. Each model in MapDataList gets a new GISMapData,
                // which is added only if no existing node has the same HandleString, so restoring
                // twice does not duplicate items.
                foreach (MMapData mapData in gisMapLayerData.GISMapLayerDataOper.GISMapDataGroupItem.MapDataList)
                {
                    bool ifHave = false;
                    GISMapData gisMapData = new GISMapData(mapData, _gisMapA) { ParentObject = gisMapLayerData.GISMapLayerDataOper };
                    foreach (var gisMapDatat in gisMapLayerData.GISMapLayerDataOper.ObjectControlS)
                    {
                        GISMapData gisMapData1 = (GISMapData)gisMapDatat;
                        if (gisMapData1.HandleString == gisMapData.HandleString)
                            ifHave = true;
                    }
                    if (!ifHave)
                        gisMapLayerData.GISMapLayerDataOper.ObjectControlS.Add(gisMapData);//重新恢复图层图元
                }
                if (gisMapLayerData.ObjectControlS.Count > 0)
                {
                    foreach (GISMapDataGroup childGisMapLayerData in gisMapLayerData.ObjectControlS)
                    {
                        bool ifHave = false;
                        childGisMapLayerData.IsDisplayEntity = false;
                        foreach (MMapData mapData in childGisMapLayerData.GISMapLayerDataOper.GISMapDataGroupItem.MapDataList)
                        {
                            GISMapData gisMapData = new GISMapData(mapData, _gisMapA) { ParentObject = childGisMapLayerData.GISMapLayerDataOper };
                            foreach (var gisMapDatat in childGisMapLayerData.GISMapLayerDataOper.ObjectControlS)
                            {
                                GISMapData gisMapData1 = (GISMapData)gisMapDatat;
                                if (gisMapData1.HandleString == gisMapData.HandleString)
                                    ifHave = true;
                            }
                            if (!ifHave)
                                childGisMapLayerData.GISMapLayerDataOper.ObjectControlS.Add(gisMapData);//重新恢复图层图元
                        }
                        // Recursion carries the restore down to grandchildren and deeper groups.
                        SetEntityDisPlayD(childGisMapLayerData);
                    }
                }
            }
        }

        /// <summary>
        /// 输入验证
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool VerifyInput(string input)
        {
            // Uses the name/description pattern; the Name setter rejects any value that fails it.
            return InputRegex.RegexInputData(RegexType.名称描述, input);
        }
    }
}
