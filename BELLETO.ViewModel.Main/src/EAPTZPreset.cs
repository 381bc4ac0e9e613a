/*
 * Moves one camera to a PTZ preset. ActionParamInit restores the saved camera and selects its
 * saved preset. ConfigTestAdd requires a camera with a chosen preset. It rejects a camera that is
 * also a source of the rule's current event when that event's link type is 10541. Otherwise it
 * stores the preset index and the camera. TestAdd checks the saved camera and index only.
 */
using System;
using System.Linq;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using System.Windows;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EAPTZPreset : AAction
    {
        #region 构造函数
        /// <summary>构造函数</summary>
        /// <param name="linkRule">关联规则项</param>
        /// <param name="action">联动动作项</param>
        public EAPTZPreset(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
            GroupName = "实时";
        }

        protected override void ActionParamInit()
        {
            // The base restore runs only when a target was saved, so a new action keeps the
            // picker's defaults.
            if (ActionObject.EntityDataList.Cast<MEntityData>().Any())
            {
                base.ActionParamInit();
                //特殊处理
                Entity encoder = (Entity)_entityOper.CurrentObject;
                if (encoder != null && encoder.EntityType == EntityTypes.Encoder)
                {
                    EntityOper.CurrentObject = encoder;
                    // Presets are looked up by the index as text, so index 3 is found by "3".
                    PTZPreset newItem = (PTZPreset)encoder.EncoderCtrl.PresetInfoOper.GetObjectControl(ActionObject.PresetIndex.ToString());
                    encoder.EncoderCtrl.PresetInfoOper.CurrentObject = newItem;
                }
            }
        }
        #endregion
        #region 属性
        private MEAPTZPreset ActionObject
        {
            get
            {
                return (MEAPTZPreset)_actionItem;
            }
        }
        #endregion

        #region Method

        public override Boolean ConfigTestAdd(Boolean isPre = false)
        {
            if (!TestCurrentEntity(isPre))
            {
                return false;
            }
            // TestCurrentEntity has already confirmed an encoder here when the action needs
            // parameters.
            Entity encoder = (Entity)_entityOper.CurrentObject;

            if (encoder.EncoderCtrl.PresetInfoOper == null)
            {
                String head = isPre ? String.Format("【{0}】", ControlName) : "";
                String msg = String.Format("{0}{1}!", head, "该摄像机不能添加预置位");
                MessageBox.Show(msg);
                return false;
            }
            PTZPreset ptzPreset = (PTZPreset)encoder.EncoderCtrl.PresetInfoOper.CurrentObject;
            if (ptzPreset == null)
            {
                String head = isPre ? String.Format("【{0}】", ControlName) : "";
                String msg = String.Format("{0}{1}!", head, "请选择预置位点");
                MessageBox.Show(msg);
                return false;
            }

            if (ParentObject != null && ParentObject.ParentObject != null)
            {
                // The grandparent must be the LinkRule whose EventOper holds the selected event.
                Event ev = (Event)((LinkRule)ParentObject.ParentObject).EventOper.CurrentObject;
                if (ev.EventLinkItem.Type == 10541 && ev.EventLinkItem.EntityDataList.Exists(x => x.ObjName == encoder.EntityItem.ObjName))
                {
                    MessageBox.Show("错误，调用预置位联动动作中不能包含云台控制的事件源对象。", "错误");
                    return false;
                }
            }

            // The index is written before AddEntityListSingle, so both parts of the model come
            // from the same selection.
            ActionObject.PresetIndex = ptzPreset.PreIndex;
            AddEntityListSingle();
            return true;
        }
        public override Boolean TestAdd(Boolean isPre = false)
        {
            if (!TestCurrentEntityParam(isPre))
            {
                return false;
            }
            // A negative index means no preset has been saved.
            if (ActionObject.PresetIndex < 0)
            {
                String head = isPre ? String.Format("【{0}】", ControlName) : "";
                String msg = String.Format("{0}{1}!", head, "请选择预置位点");
                MessageBox.Show(msg);
                return false;
            }
            return true;
        }
        #endregion
    }
}
