/*
 * Keeps the list of MSwitchData records read from one file and writes it back. The constructor
 * declares the list type, loads it through the MAConfigAssist base and falls back to an empty
 * list; SaveData hands the current list to Save.
 */
namespace BELLETO.Model.Data
{
    /// <summary>
    /// 切换配置写出文件帮助类
    /// </summary>
    public class MSwitchDataAssist : MAConfigAssist
    {

        #region 字段

        private System.Collections.Generic.List<MSwitchData> switchDataList;

        #endregion

        #region 属性

        /// <summary>
        /// 切换数据组
        /// </summary>
        public System.Collections.Generic.List<MSwitchData> SwitchDataList
        {
            get { return switchDataList; }
            set { switchDataList = value; }
        }

        #endregion

        #region 构造方法

        public MSwitchDataAssist(string fileName) : base(fileName)
        {
            SourceType = typeof(System.Collections.Generic.List<MSwitchData>);
            Load();

            SwitchDataList = Source as System.Collections.Generic.List<MSwitchData> ?? new System.Collections.Generic.List<MSwitchData>();
        }

        #endregion

        #region 保存数据
        /// <summary>
        /// 保存数据
        /// </summary>
        public override bool SaveData()
        {
            // Assigning Source first makes Save() write whatever SwitchDataList holds now,
            // including a list swapped in through the setter.
            Source = SwitchDataList;

            //save文件
            return Save();
        }
        #endregion
    }
}
