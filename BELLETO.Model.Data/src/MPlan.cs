/*
 * Defines a plan: a type, real-time and TV wall parameter strings, and a list of MPlanWin entries,
 * each linking a window handle string to a group name and group handle string. MPlanAssist loads a
 * List<MPlan> into PlanList after setting SourceType. It saves by assigning the list back to
 * Source before calling Save.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 方案
    /// </summary>
    [Serializable]
    public class MPlan : MAConfigData
    {
        public MPlan()
        {
            PlanWinList = new List<MPlanWin>();
            // Each new plan gets a fresh GUID string as ObjName, so plans created this way get
            // distinct names.
            ObjName = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// 方案类型
        /// </summary>
        public PlanTypes PlanType { get; set; }
        /// <summary>
        /// 实时串口参数
        /// </summary>
        public string RealTimeParam { get; set; }

        public string TVWallParam { get; set; }

        /// <summary>
        /// 信息集合
        /// </summary>
        public List<MPlanWin> PlanWinList { get; set; }
    }

    public class MPlanAssist : MAConfigAssist
    {
        public MPlanAssist( string filename):base(filename)
        {
            SourceType = typeof(List<MPlan>);
            Load();
            PlanList =Source as List<MPlan> ==null?new List<MPlan>(): Source as List<MPlan>;
        }
        public List<MPlan> PlanList { get; set; }

        public override bool SaveData()
        {
            Source = PlanList;
            return Save();
        }
    }
    [Serializable]
    public class MPlanWin
    {
        /// <summary>
        /// 窗体名称
        /// </summary>
        public string HandleString { get; set; }
        /// <summary>
        /// 组名称
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 组值
        /// </summary>
        public string GroupHandleString { get; set; }
    }
}
