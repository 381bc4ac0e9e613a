/*
 * Describes one planar map image as a tree node: each MPlanarMap carries an ID, an image file
 * name, a default scale, the element records (MMapData) placed on it, and nested child maps in
 * ChildrenList. A whole hierarchy therefore serializes as one object graph, and MPlanarMapAssist
 * holds the top-level list of these nodes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BELLETO.Model.Common;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 描述平面图的类
    /// </summary>
    [Serializable]
    public class MPlanarMap : MAConfigData
    {
        #region 构造方法

        public MPlanarMap()
        {
            // Both lists are created here so a new map never starts with null collections; the
            // setters still accept null, so code that replaces them must allow for that.
            ChildrenList = new List<MPlanarMap>();
            MapDataList = new List<MMapData>();
        }

        #endregion

        #region 字段

        private string id;             //图片ID

        private string imageName;     //图片名

        /// <summary>
        /// Scale starts at 0 because nothing in this class assigns it.
        /// </summary>
        private double scale;           //默认scale值

        private List<MPlanarMap> childrenList;    //子节点获取的数据

        private List<MMapData> mapDataList;    //平面图元素数据

        #endregion

        #region 属性

        /// <summary>
        /// ID
        /// </summary>
        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// 获取或设置平面图文件名
        /// </summary>
        public string ImageName
        {
            get
            {
                return this.imageName;
            }
            set
            {
                this.imageName = value;
            }
        }

        /// <summary>
        /// 默认scale值
        /// </summary>
        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        /// <summary>
        /// 获取或设置子节点引用数据
        /// </summary>
        public List<MPlanarMap> ChildrenList
        {
            get
            {
                return this.childrenList;
            }
            set
            {
                this.childrenList = value;
            }
        }

        /// <summary>
        /// 获取或设置记录
        /// </summary>
        public List<MMapData> MapDataList
        {
            get
            {
                return this.mapDataList;
            }
            set
            {
                this.mapDataList = value;
            }
        }

        #endregion
    }
}
