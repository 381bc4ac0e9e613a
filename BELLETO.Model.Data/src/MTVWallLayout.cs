/*
 * Represents one saved TV-wall layout: a list of MTVWallScreen entries plus a path to a thumbnail
 * image, kept as a serializable config record.
 */
namespace BELLETO.Model.Data
{
    /// <summary>
    /// TVWall布局数据类
    /// </summary>
    [System.Serializable]
    public class MTVWallLayout : MAConfigData
    {
        #region 构造函数

        public MTVWallLayout()
        {
            // The list starts empty rather than null, and every instance built here gets a new
            // GUID string as ObjName, so separately created layouts get distinct names.
            TVWallScreenList = new System.Collections.Generic.List<MTVWallScreen>();

            //给定唯一标识的ObjName
            ObjName = System.Guid.NewGuid().ToString();
        }

        #endregion

        #region 字段

        private System.Collections.Generic.List<MTVWallScreen> tvWallScreenList;

        private string thumbnailPath;

        #endregion

        #region 属性

        /// <summary>
        /// 数据
        /// </summary>
        public System.Collections.Generic.List<MTVWallScreen> TVWallScreenList
        {
            get { return tvWallScreenList; }
            set { tvWallScreenList = value; }
        }

        /// <summary>
        /// 布局展示截图
        /// </summary>
        public string ThumbnailPath
        {
            get { return thumbnailPath; }
            set { thumbnailPath = value; }
        }

        #endregion
    }
}
