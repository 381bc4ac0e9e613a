namespace BELLETO.Model.ISDK.Video.VoiceIntercom
{
    /// <summary>
    /// 对讲接口
    /// </summary>
    public interface IMVoiceIntercom
    {
        /// <summary>
        /// 声音设备是否被占用
        /// </summary>
        bool IsAudioUsed { get; }

        /// <summary>
        /// 是否支持实体类型
        /// </summary>
        bool IsDeviceSurpport(object obj);

        /// <summary>
        /// 对某一实体进行录音
        /// </summary>
        /// <param name="userHD">用户ID用来识别录音请求发起方</param>
        /// <param name="inOrOut">声音输入输出类型 1(输入)2(输出)</param>
        /// <param name="entity">实体对象</param>
        int StartTalk(int userHD, object entity, int inOrOut);

        /// <summary>
        /// 取消某一实体的录音
        /// </summary>
        /// <param name="isCloseAudioIn">是否取消占用,true/取消，false/不取消都占用</param>
        /// <param name="inOrOut">声音输入输出类型 1(输入)2(输出)</param>
        bool StopTalk(bool isCloseAudioIn, int inOrOut);

        /// <summary>
        /// 打开电脑playmp3声音
        /// </summary>
        bool OpenSystemAudio();

        /// <summary>
        /// 关闭电脑playmp3声音
        /// </summary>
        bool CloseSystemAudio();

        /// <summary>
        /// 设备对讲输入输出是否已初始化
        /// </summary>
        /// <param name="entity">设备实体</param>
        /// <returns>true/初始化过，false/没有初始化</returns>
        bool IsTalkInit(object entity);

        /// <summary>
        /// 设备对讲输入设备是否被占用
        /// </summary>
        /// <param name="entity">设备实体</param>
        /// <returns>true/占用，false/没有占用</returns>
        bool IsTalkInAccupied(object entity);

        /// <summary>
        /// 设备对讲输出设备是否被占用
        /// </summary>
        /// <param name="entity">设备实体</param>
        /// <returns>true/占用，false/没有占用</returns>
        bool IsTalkOutAccupied(object entity);

        /// <summary>
        /// 设置设备对讲输入是否被占用
        /// </summary>
        /// <param name="entity">设备实体</param>
        /// <param name="status">true/占用，false/没有占用</param>
        void SetTalkInStatus(object entity, bool status);

        /// <summary>
        /// 设置设备对讲输出是否占用
        /// </summary>
        /// <param name="entity">设备实体</param>
        /// <param name="status">true/占用，false/没有占用</param>
        void SetTalkOutStatus(object entity, bool status);
    }
}
