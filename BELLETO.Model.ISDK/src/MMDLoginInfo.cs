using System;

namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 用户登录MD返回数据
    /// </summary>
    [Serializable]
    public class MMDLoginInfo
    {
        /// <summary>
        /// PVG地址
        /// </summary>
        public string PVGIPAddress;
        /// <summary>
        /// PVG端口
        /// </summary>
        public int PVGPort;
        /// <summary>
        /// UD
        /// </summary>
        public string PVGUid;
        /// <summary>
        /// 用户密码
        /// </summary>
        public string PVGPassWord;
        public string AvName;
        public int StreamType;
        public int VodType;
        public string Description;
    }
}
