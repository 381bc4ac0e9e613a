/*
 * View model for a client recording action that targets exactly one camera. RecordTime writes
 * through to MEAClientRecord. The overrides replace the base multi-target checks with the
 * single-encoder ones.
 */
using System;
using BELLETO.Model.Data;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EAClientRecord : AAction
    {
        #region 构造函数
        /// <summary>构造函数</summary>
        public EAClientRecord(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
            GroupName = "实时";
        }
        #endregion

        #region 属性
        private MEAClientRecord ActionObject
        {
            get
            {
                return (MEAClientRecord)_actionItem;
            }
        }
        public Int32 RecordTime
        {
            get { return ActionObject.RecordTime; }
            set
            {
                ActionObject.RecordTime = value;
                NotifyChange();
            }
        }

        #endregion

        /// <summary>
        /// Requires the picker's current object to be an encoder, then stores it as the only
        /// target.
        /// </summary>
        public override Boolean ConfigTestAdd(Boolean isPre = false)
        {
            if (!TestCurrentEntity(isPre))
            {
                return false;
            }
            AddEntityListSingle();
            return true;
        }
        /// <summary>
        /// Checks only that a saved target exists.
        /// </summary>
        public override Boolean TestAdd(Boolean isPre = false)
        {
            return TestCurrentEntityParam(isPre);
        }
    }
}
