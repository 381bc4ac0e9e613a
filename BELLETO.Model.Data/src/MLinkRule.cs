/*
 * One linkage rule: an enable flag, a time window, the event it listens for and the actions to
 * run, as used by MEventLinkManage.
 */
#region

using System;
using System.Collections.Generic;
using BELLETO.Model.Common;

#endregion

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MLinkRule : MAConfigData
    {
        /// <summary>
        /// EventLink is not created here and must be assigned before the rule is checked, since
        /// MEventLinkManage reads EventLink.Name on each rule.
        /// </summary>
        public MLinkRule() {
            DateTimeA = new MDateTimeAssist();
            ActionList = new List<MAAction>();
        }
        public bool IsDefenseChecked { get; set; }
        public MDateTimeAssist DateTimeA { get; set; }
        public MEventLink EventLink { get; set; }
        public List<MAAction> ActionList { get; set; }
    }
}
