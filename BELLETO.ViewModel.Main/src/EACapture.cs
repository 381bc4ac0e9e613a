/*
 * View model for a capture action placed in the real-time group; CaptureCount and IntervalTime
 * read and write the MEACapture model directly and raise change notification.
 */
using System;
using BELLETO.Model.Data;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EACapture : AAction
    {
        #region 构造函数
        /// <summary>构造函数</summary>
        /// <param name="linkRule">关联规则项</param>
        /// <param name="action">联动动作项</param>
        public EACapture(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
            GroupName = "实时";
        }
        #endregion

        #region 类型
        /// <summary>
        /// Casts the shared model, so the action passed in must be an MEACapture or every property
        /// access throws InvalidCastException.
        /// </summary>
        private MEACapture ActionObject
        {
            get
            {
                return (MEACapture)_actionItem;
            }
        }
        public Int32 CaptureCount
        {
            get { return ActionObject.CaptureCount; }
            set
            {
                ActionObject.CaptureCount = value;
                NotifyChange();
            }
        }
        public Int32 IntervalTime
        {
            get { return ActionObject.IntervalTime; }
            set
            {
                ActionObject.IntervalTime = value;
                NotifyChange();
            }
        }
        #endregion
    }
}
