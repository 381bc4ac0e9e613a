using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MQueryFrameTagInfo
    {
        /// <summary>
        /// 单次获取最大条目,默认1000
        /// </summary>
        public int maxCount;

        public int startPos;

        /// <summary>
        /// 标签名称,可多个;格式：xx||xxxx
        /// </summary>
        public string tagNames;

        /// <summary>
        /// 通道名称,可多个;格式：xx||xxxx
        /// </summary>
        public string channelNames;

        /// <summary>
        /// 开始标记时间
        /// </summary>
        public string beginTagTime;

        /// <summary>
        /// 结束标记时间
        /// </summary>
        public string endTagTime;

        /// <summary>
        /// 开始创建时间
        /// </summary>
        public string beginCreateTime;

        /// <summary>
        /// 结束创建时间
        /// </summary>
        public string endCreateTime;

        /// <summary>
        /// 开始修改时间
        /// </summary>
        public string beginModifyTime;

        /// <summary>
        /// 结束修改时间
        /// </summary>
        public string endModifyTime;

        /// <summary>
        /// 类型,-1自动标签和手工标签；0：自动标签；1：手工标签
        /// </summary>
        public int tagType;

        /// <summary>
        /// 保存级别,-1：全部 2重要，1一般，0不重要
        /// </summary>
        public int level;

        /// <summary>
        /// 创建者
        /// </summary>
        public string createUser;

        /// <summary>
        /// 修改者
        /// </summary>
        public string modifyUser;

        /// <summary>
        /// 描述信息
        /// </summary>
        public string description;

        public MQueryFrameTagInfo()
        {
            this.maxCount = 1000;
            this.tagType = -1;
        }
    }
}
