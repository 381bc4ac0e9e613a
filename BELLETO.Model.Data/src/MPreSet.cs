/*
 * Stores PTZ preset entries, each with a PreIndex and a screenshot path, plus an assist that loads
 * and saves them as a List<MPTZPresetData>. SortList orders that list in place by PreIndex using
 * PresetStorageDataComparer. It does not save, so SaveData must follow for the new order to reach
 * Save.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 预置位数据存储类
    /// </summary>
    public class MPTZPresetData : MAConfigData
    {
        /// <summary>
        /// 预置位序号
        /// </summary>
        public int PreIndex { get; set; }
        /// <summary>
        /// 预置位截图路径
        /// </summary>
        public string ImagePath { get; set; }

    }


    /// <summary>
    /// 按照预置位Index排序
    /// </summary>
    public class PresetStorageDataComparer : IComparer<MPTZPresetData>
    {
        public int Compare(MPTZPresetData x, MPTZPresetData y)
        {
            // Sorts ascending by PreIndex: presets 3, 1, 2 sort to 1, 2, 3, and equal indexes
            // compare as 0.
            return x.PreIndex.CompareTo(y.PreIndex);
        }
    }
    /// <summary>
    /// 预置位存储数据助手类
    /// </summary>
    public class MPTZPresetDataAssist : MAConfigAssist
    {
        public MPTZPresetDataAssist(string filename)
            : base(filename)
        {
            SourceType = typeof(List<MPTZPresetData>);
            Load();
            // Uses an empty list when Source is null or of another type.
            PTZPresetDataList = Source as List<MPTZPresetData> == null ? new List<MPTZPresetData>() : Source as List<MPTZPresetData>;
        }

        public List<MPTZPresetData> PTZPresetDataList { get; set; }

        public override bool SaveData()
        {
            Source = PTZPresetDataList;
            return Save();
        }
        /// <summary>
        /// 按照Index排序
        /// </summary>
        public void SortList()
        {
            PTZPresetDataList.Sort(new PresetStorageDataComparer());
        }
    }
}
