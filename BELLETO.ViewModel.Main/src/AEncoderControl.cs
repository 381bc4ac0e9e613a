/*
 * Base for view models bound to one encoder entity. The constructor keeps the entity and its
 * encoder control, then builds PTZ helpers (control, preset, cruise and switch) according to the
 * entity's IsPTZControl flag and object name. Derived classes use these helpers to fill the
 * encoder's context menu through InitEncoderContextMenu. CleanEncoderContextMenu empties the
 * entity's ContextMenuData collection.
 */
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public abstract class AEncoderControl : OperatorControl
    {
        #region 成员变量
        /// <summary>
        /// 关联编码器
        /// </summary>
        protected readonly MIEncoderControl _encoderCtrl;
        /// <summary>
        /// 编码器
        /// </summary>
        protected Entity _relationEncoder;
        public bool IsBuildContextMenu;
        /// <summary>
        /// 解码器控制对象
        /// </summary>
        protected PTZControl _ptzControl;
        /// <summary>
        /// 解码器预置位信息操作对象
        /// </summary>
        protected PTZPresetOperator _presetInfoOper;
        /// <summary>
        /// 巡航数据参数类
        /// </summary>
        protected CruiseDataOperator _cruiseDataOper;
        /// <summary>
        /// 解码器控制
        /// </summary>
        protected PTZSwitchOperator _ptzSwitchOper;
        #endregion
        #region 属性
        /// <summary>
        /// 关联编码器
        /// </summary>
        public Entity RelationEncoder { get { return _relationEncoder; } set { _relationEncoder = value; } }
        #endregion
        #region 构造函数
        /// <summary>
        /// The entity must be non-null and have a non-null EntityItem, since both are dereferenced
        /// before InitControlObject runs.
        /// </summary>
        protected AEncoderControl(Entity encoder)
        {
            _relationEncoder = encoder;
            // Captured once; replacing RelationEncoder later changes neither this field nor the
            // PTZ helpers built from the original entity.
            _encoderCtrl = encoder.EntityItem.EncoderCtrl;

            InitControlObject();
        }
        #endregion

        /// <summary>
        /// 接口函数：初始化编码器视频项右键菜单集合
        /// </summary>
        public abstract void InitEncoderContextMenu();

        #region 私有方法
        /// <summary>
        /// 初始化控制对象
        /// </summary>
        private void InitControlObject()
        {
            // When IsPTZControl is false and the name check below also fails, all four helpers
            // stay null, so their properties return null.
            if (_relationEncoder.IsPTZControl)
            {
                _ptzControl = new PTZControl(_relationEncoder.EntityItem.EncoderCtrl.PTZCtrl);
                _presetInfoOper = new PTZPresetOperator(_relationEncoder);
                _cruiseDataOper = new CruiseDataOperator(_relationEncoder);
                _ptzSwitchOper = new PTZSwitchOperator(_relationEncoder.EntityItem.EncoderCtrl.PTZCtrl);
            }
            //由于硬盘录像机初始化PTZ会启动协议，导致直接抛异常，所以转换成是否是“fy”监控服务器
            if (_relationEncoder.EntityItem.ObjName.Contains("fy"))
            {
                // Contains is a case-sensitive ordinal match; when IsPTZControl was also true,
                // this replaces the PTZControl created above with a new one over the same PTZCtrl.
                _ptzControl = new PTZControl(_relationEncoder.EntityItem.EncoderCtrl.PTZCtrl);
            }
        }
        #endregion

        /// <summary>
        /// 解码器控制对象
        /// </summary>
        public PTZControl PTZControl { get { return _ptzControl; } set { _ptzControl = value; } }
        /// <summary>
        /// 解码器预置位信息操作对象
        /// </summary>
        public PTZPresetOperator PresetInfoOper { get { return _presetInfoOper; } set { _presetInfoOper = value; } }
        /// <summary>
        /// 巡航数据参数类
        /// </summary>
        public CruiseDataOperator CruiseDataOper { get { return _cruiseDataOper; } set { _cruiseDataOper = value; } }
        /// <summary>
        /// PTZ开关对象
        /// </summary>
        public PTZSwitchOperator PTZSwitchOper { get { return _ptzSwitchOper; } set { _ptzSwitchOper = value; } }
        /// <summary>
        /// 清空当前视频操作菜单
        /// </summary>
        public void CleanEncoderContextMenu()
        {
            // Empties the menu collection on the entity itself rather than a copy held by this
            // class.
            _relationEncoder.ContextMenuData.Clear();
        }
    }
}
