/*
 * Loads a list of MMultiDecoderData from the file named in the constructor, exposes it as
 * MultiDecoderDataList for editing, and writes the list back through the base class's Save when
 * SaveData is called.
 */
namespace BELLETO.Model.Data
{
    /// <summary>
    /// 数字解码器配置写出文件帮助类
    /// </summary>
    public class MMultiDecoderDataAssist : MAConfigAssist
    {
        #region 字段

        private System.Collections.Generic.List<MMultiDecoderData> multiDecoderDataList;

        #endregion

        #region 属性

        /// <summary>
        /// 数字解码器数据组
        /// </summary>
        public System.Collections.Generic.List<MMultiDecoderData> MultiDecoderDataList
        {
            get { return multiDecoderDataList; }
            set { multiDecoderDataList = value; }
        }

        #endregion

        #region 构造方法

        public MMultiDecoderDataAssist(string filename) : base(filename)
        {
            // SourceType is assigned before Load() runs; afterwards, if Source is null or not a
            // List<MMultiDecoderData>, an empty list takes its place, so MultiDecoderDataList is
            // never null after construction.
            SourceType = typeof(System.Collections.Generic.List<MMultiDecoderData>);
            Load();

            MultiDecoderDataList = Source as System.Collections.Generic.List<MMultiDecoderData> ?? new System.Collections.Generic.List<MMultiDecoderData>();
        }
        #endregion

        #region 保存数据
        /// <summary>
        /// 保存数据
        /// </summary>
        public override bool SaveData()
        {
            // Source is replaced with the current list, so items added or removed since loading
            // are what Save() writes; its bool result is returned unchanged.
            Source = MultiDecoderDataList;

            //save文件
            return Save();
        }
        #endregion
    }
}
