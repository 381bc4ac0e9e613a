/*
 * Reads the list of MTVWallLayout records from one file through the MAConfigAssist base and writes
 * it back when SaveData is called.
 */
namespace BELLETO.Model.Data
{
    /// <summary>
    /// TVWall布局写出文件帮助类
    /// </summary>
    public class MTVWallLayoutAssist : MAConfigAssist
    {
        #region 字段

        private System.Collections.Generic.List<MTVWallLayout> tvWallLayoutList;

        #endregion

        #region 属性

        /// <summary>
        /// TVWall数据组
        /// </summary>
        public System.Collections.Generic.List<MTVWallLayout> TVWallLayoutList
        {
            get { return tvWallLayoutList; }
            set { tvWallLayoutList = value; }
        }

        #endregion

        #region 构造方法

        public MTVWallLayoutAssist(string filename) : base(filename)
        {
            // SourceType is assigned before Load(); a null or mistyped Source afterwards is
            // replaced by an empty list, so TVWallLayoutList is non-null after construction.
            SourceType = typeof(System.Collections.Generic.List<MTVWallLayout>);
            Load();

            TVWallLayoutList = Source as System.Collections.Generic.List<MTVWallLayout> ?? new System.Collections.Generic.List<MTVWallLayout>();
        }

        #endregion

        #region 保存数据
        /// <summary>
        /// 保存数据
        /// </summary>
        public override bool SaveData()
        {
            // The current list, not the one originally loaded, is what Save() writes, and its bool
            // result is passed straight back.
            Source = TVWallLayoutList;

            //保存文件
            return Save();
        }
        #endregion
    }
}
