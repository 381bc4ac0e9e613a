/*
 * Exposes the recording time of a real-time record action as a DateTime, while the underlying
 * MEAServerRecord keeps it as text; the action is built with its link rule and the group name
 * "实时".
 */
using System;
using BELLETO.Model.Common;
using BELLETO.Model.Data;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EAServerRecord : AAction
    {
        #region ----构造函数----

        /// <summary>
        /// 实时录像
        /// </summary>
        /// <param name="action"></param>
        public EAServerRecord(MLinkRule linkRule, MAAction action)
            : base(linkRule,action)
        {
            GroupName = "实时";
        }

        #endregion

        #region ----属性----

        private MEAServerRecord ActionObject
        {
            get { return (MEAServerRecord)_actionItem; }
        }

        #endregion

        #region ----方法----

        /// <summary>
        /// 实时录像时间
        /// </summary>
        public DateTime RecordTime
        {
            get
            {
                // Only the time of day is kept and placed on today's date, so a stored time of
                // 08:30:00 reads back as today at 08:30:00 whatever date was saved.
                var shortTime = DateTime.Parse(ActionObject.RecordTime).ToLongTimeString();
                var nowTime = DateTime.Now.ToShortDateString();
                var cTime = DateTime.Parse(nowTime + " " + shortTime);
                return cTime;
            }
            set
            {
                // Stored in the current culture's full date and time format, which the getter
                // parses back with the same culture.
                ActionObject.RecordTime = value.ToString();
                NotifyChange();
            }
        }


        #endregion
    }
}
