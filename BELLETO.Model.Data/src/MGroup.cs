/*
 * Defines a group of terminals (MEntityData entries) with an interval time and a real-time
 * parameter string. MGroupAssist loads a List<MGroup> into GroupList and writes it back through
 * SaveData.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 组
    /// </summary>
    [Serializable]
    public class MGroup : MAConfigData
    {
        public MGroup()
        {
            // A new group starts with an interval of 10 and an empty terminal list.
            IntervalTime = 10;
            MEntityInfoList = new List<MEntityData>();
        }
        /// <summary>
        /// 间隔时间
        /// </summary>
        public int IntervalTime { get; set; }
        /// <summary>
        /// 组里的终端
        /// </summary>
        public List<MEntityData> MEntityInfoList { get; set; }
        /// <summary>
        /// 实时任务参数
        /// </summary>
        public string RealTimeParam { get; set; }
    }

    public class MGroupAssist : MAConfigAssist
    {
        public MGroupAssist( string filename):base(filename)
        {
            SourceType = typeof(List<MGroup>);
            Load();
            // Any Source that is null or not a List<MGroup> yields an empty GroupList.
            GroupList =Source as List<MGroup> ==null?new List<MGroup>(): Source as List<MGroup>;
        }
        public List<MGroup> GroupList { get; set; }

        public override bool SaveData()
        {
            Source = GroupList;
            return Save();
        }
    }
}
