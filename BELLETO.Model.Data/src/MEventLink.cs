/*
 * Describes the event that a link rule listens for, whether the rule needs an event object, and
 * which entities it applies to: either all of them or those in EntityDataList.
 */
#region using

using System;
using System.Collections.Generic;

#endregion

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEventLink:MAEventBaseData
    {
        #region 属性

        public bool IsNeedParam { get; set; }
        public bool IsEncoderParam { get; set; }

        public bool IsAllEntity { get; set; }
        public List<MEntityData> EntityDataList { get; set; }

        #endregion

        /// <summary>
        /// Unlike the named constructor, this one leaves IsAllEntity false, so when IsNeedParam is
        /// set only objects listed in EntityDataList match.
        /// </summary>
        public MEventLink()
        {
            EntityDataList=new List<MEntityData>();
        }
        public MEventLink(string eventName,int type):base(eventName,type)
        {
            IsAllEntity = true;
            EntityDataList=new List<MEntityData>();
        }   
    }
}
