namespace BELLETO.Model.Data
{
    /// <summary>
    /// 日期单位类型枚举
    /// </summary>
    [System.Serializable]
    public enum DateUnitTypes
    {
        /// <summary>
        /// 特定日
        /// </summary>
        ByOneDay = 1,

        /// <summary>
        /// 特定周
        /// </summary>
        ByWeekDay = 2,

        /// <summary>
        /// 每天
        /// </summary>
        ByEveryDay = 3,

        /// <summary>
        /// 每时段
        /// </summary>
        ByEveryTime = 4
    }
}
