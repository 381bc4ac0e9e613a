/*
 * Supplies the GIS-map context menu for an encoder entity: add, locate and remove items are placed
 * into the related encoder's menu data. Their commands forward to the GIS data group operator,
 * found through the global main-menu module table. Add starts enabled and the other two disabled;
 * a successful add or SetEncoderAdded flips them, and SetEncoderUnAdded flips them back.
 * InitEncoderContextMenu must run before those setters, since it creates the items.
 */
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{    
    /// <summary>
    ///  GIS设备编码Frame类
    /// </summary>
    public class GISMapEncoderControl: AEncoderControl
    {
        private NormalMenuItemControlData _gisGoToEntity;
        private NormalMenuItemControlData _gisDelEntity;
        private NormalMenuItemControlData _gisAddEntity;

        public GISMapEncoderControl(Entity entity):base(entity)
        {
        }

        /// <summary>
        /// 初始化编码器上下文菜单块
        /// </summary>
        public override void InitEncoderContextMenu()
        {
            // Clearing first means repeated calls replace the items instead of adding duplicates.
            _relationEncoder.ContextMenuData.Clear();

            _gisAddEntity = new NormalMenuItemControlData()
            {
                ControlName = "添加设备",
                ControlCommand = new DelegateCommand(ExAddGISEntityCmd),
                IsEnabled = true
            };
            _relationEncoder.ContextMenuData.Add(_gisAddEntity);

            _gisGoToEntity = new NormalMenuItemControlData()
            {
                ControlName = "定位设备",
                ControlCommand = new DelegateCommand(ExGISGoToEntityCmd),
                IsEnabled = false
            };
            _relationEncoder.ContextMenuData.Add(_gisGoToEntity);

            _gisDelEntity = new NormalMenuItemControlData()
            {
                ControlName = "移除设备",
                ControlCommand = new DelegateCommand(param => ExGISDelEntityCmd()),
                IsEnabled = false
            };
            _relationEncoder.ContextMenuData.Add(_gisDelEntity);

            _relationEncoder.TestEntityShineMenu();
        }

        //添加设备
        private void ExAddGISEntityCmd(object sender)
        {
            // If the GIS module entry is missing or of another type, the command does nothing.
            var gisMapManage = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage] as GISMapManageContent;
            if (gisMapManage != null)
            {
                GISMapDataGroupOperator dataGroupOp = gisMapManage.GISMapConfigOper.GISMapDataGroupOper;
                // The entity is added, and the menu states flipped, only when DragOverTest accepts
                // this control.
                if (dataGroupOp.DragOverTest(this))
                {
                    dataGroupOp.AddEntityByDC(sender, _relationEncoder);
                    _gisAddEntity.IsEnabled = false;
                    _gisGoToEntity.IsEnabled = true;
                    _gisDelEntity.IsEnabled = true;
                }
            }
        }

        //定位到设备
        private void ExGISGoToEntityCmd(object sender)
        {
            var gisMapManage = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage] as GISMapManageContent;
            if (gisMapManage != null)
            {
                GISMapDataGroupOperator dataGroupOp = gisMapManage.GISMapConfigOper.GISMapDataGroupOper;
                dataGroupOp.GotoEntityItemByDC(sender, _relationEncoder);
            }			
        }

        //删除设备
        private void ExGISDelEntityCmd()
        {
            var gisMapManage = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage] as GISMapManageContent;
            if (gisMapManage != null)
            {
                GISMapDataGroupOperator dataGroupOp = gisMapManage.GISMapConfigOper.GISMapDataGroupOper;
                // Unlike adding, removal does not change the menu item states here.
                dataGroupOp.RemoveEntityItem(null, _relationEncoder);
            }			
        }

        /// <summary>
        /// 设置编码器已添加
        /// </summary>
        public void SetEncoderAdded()
        {
            // Throws NullReferenceException if called before InitEncoderContextMenu has created
            // the items.
            _gisAddEntity.IsEnabled = false;
            _gisGoToEntity.IsEnabled = true;
            _gisDelEntity.IsEnabled = true;
        }

        /// <summary>
        /// 设置编码器未添加
        /// </summary>
        public void SetEncoderUnAdded()
        {
            _gisAddEntity.IsEnabled = true;
            _gisDelEntity.IsEnabled = false;
            _gisGoToEntity.IsEnabled = false;
        }
    }
}
