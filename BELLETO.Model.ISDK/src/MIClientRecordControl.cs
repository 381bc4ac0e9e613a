namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 录像机的接口
    /// </summary>
    public interface MIClientRecordControl
    {
        #region 属性
        MRecord Record
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// 停止录像
        /// </summary>
        /// <returns>操作成功，返回true</returns>
        bool StopRecord();
    }
}
