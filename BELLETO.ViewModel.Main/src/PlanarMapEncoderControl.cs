/*
 * Gives a channel entity a context menu for placing it on the planar map. InitEncoderContextMenu
 * replaces the entity's menu with add, locate and remove items and sets their enabled states from
 * EntityState. Each command finds the planar-map module through the main menu and forwards the
 * entity to its PlanarMapOper. SetEncoderAdded and SetEncoderUnAdded toggle the three items
 * between the placed and unplaced states, so InitEncoderContextMenu must have run before either is
 * called.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.VideoShare;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;


namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 平面地图设备
    /// </summary>
    public class PlanarMapEncoderControl : AEncoderControl
    {

        /// <summary>
        /// The menu items are kept as fields so their IsEnabled can be toggled after the menu is
        /// built.
        /// </summary>
        private NormalMenuItemControlData _planarGoToEntity;
        private NormalMenuItemControlData _planarDelEntity;
        private NormalMenuItemControlData _planarAddEntity;
        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="entity"></param>
        public PlanarMapEncoderControl(Entity entity)
            : base(entity)
        {

        }

        /// <summary>
        /// 初始化实体菜单
        /// </summary>
        public override void InitEncoderContextMenu()
        {
            // Clearing first drops whatever menu was already there, so the three items below
            // become the entire menu.
            _relationEncoder.ContextMenuData.Clear();//清除预定义菜单
            //添加平面图元素
            _planarAddEntity = new NormalMenuItemControlData
            {
                ControlName = "添加设备",
                ControlCommand = new DelegateCommand(ExAddPlanarMapEntityCmd)
            };
            _relationEncoder.ContextMenuData.Add(_planarAddEntity);

            //定位平面图元素
            _planarGoToEntity = new NormalMenuItemControlData
            {
                ControlName = "定位设备",
                ControlCommand = new DelegateCommand(param => ExPlanarMapGoToEntityCmd()),
                IsEnabled = false
            };
            // Locate starts disabled, as does remove below; both are enabled only once the entity
            // is placed on the map.
            _relationEncoder.ContextMenuData.Add(_planarGoToEntity);
            //移除平面图元素
            _planarDelEntity = new NormalMenuItemControlData
            {
                ControlName = "移除设备",
                ControlCommand = new DelegateCommand(param => ExPlanarMapDelEntityCmd(_relationEncoder)),
                IsEnabled = false
            };
            _relationEncoder.ContextMenuData.Add(_planarDelEntity);

            // An entity that is already placed gets the added state right away.
            if (_relationEncoder.EntityState == EntityStates.Added)
                SetEncoderAdded();

            _relationEncoder.TestEntityShineMenu();
        }
        #endregion

        #region 实体菜单事件

        /// <summary>
        /// 添加实体命令
        /// </summary>
        private void ExAddPlanarMapEntityCmd(object sender)
        {
            // Does nothing if the planar-map module is missing or of another type.
            var moduleContent =
                GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (moduleContent != null)
            {
                var oper = moduleContent.PlanarMapConfigOper.PlanarMapOper;
                // Placement happens only when DragOverTest accepts the entity, and the menu state
                // changes only then, in the same way as SetEncoderAdded.
                if (oper.DragOverTest(_relationEncoder))
                {
                    // The sender is the command parameter passed by the menu item.
                    oper.AddEntityByDC(sender, _relationEncoder);//添加设备
                    _planarAddEntity.IsEnabled = false;
                    _planarGoToEntity.IsEnabled = true;
                    _planarDelEntity.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// 平面地图中跳转命令
        /// </summary>
        private void ExPlanarMapGoToEntityCmd()
        {
            var moduleContent =
                GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (moduleContent != null)
            {
                var oper = moduleContent.PlanarMapConfigOper.PlanarMapOper;
                // Does nothing if the planar-map module is missing or of another type.
                oper.GotoEntityItemByDC(_relationEncoder);
            }
        }

        /// <summary>
        /// 平面地图中移除
        /// </summary>
        /// <param name="sender"></param>
        private void ExPlanarMapDelEntityCmd(object sender)
        {

            var moduleContent =
                GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (moduleContent != null)
            {
                var oper = moduleContent.PlanarMapConfigOper.PlanarMapOper;
                // Removal passes null as the first argument. The menu items keep their enabled
                // states here; SetEncoderUnAdded is what switches them back.
                oper.RemoveEntityItem(null, _relationEncoder);
            }
        }
        #endregion

        #region 事件



        /// <summary>
        /// 设置编码器为已添加状态
        /// </summary>
        public void SetEncoderAdded()
        {
            // The same toggle that follows a successful add: only locate and remove are offered.
            _planarAddEntity.IsEnabled = false;
            _planarGoToEntity.IsEnabled = true;
            _planarDelEntity.IsEnabled = true;
        }

        /// <summary>
        /// 设置编码器状态为未添加
        /// </summary>
        public void SetEncoderUnAdded()
        {
            // The inverse of SetEncoderAdded: only adding is offered.
            _planarAddEntity.IsEnabled = true;
            _planarGoToEntity.IsEnabled = false;
            _planarDelEntity.IsEnabled = false;
        }
        #endregion
    }
}
