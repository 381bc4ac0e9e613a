using System;
using ValroRio.Event;

namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 实体类型
    /// </summary>
    [Flags]
    public enum EntityTypes
    {
        /// <summary>
        /// 为空;
        /// </summary>
        Empty = 0,

        /// <summary>
        /// 服务器;
        /// </summary>
        Server = 1,

        /// <summary>
        /// 网关服务器;
        /// </summary>
        GatewayServer = 2,

        /// <summary>
        /// PVG分组;
        /// </summary>
        PVGGroup = 4,

        /// <summary>
        /// ORG分组;
        /// </summary>
        ORGGroup = 8,

        /// <summary>
        /// 设备;
        /// </summary>
        Device = 16,

        /// <summary>
        /// 编码器类型;
        /// </summary>
        Encoder = 32,

        /// <summary>
        /// 解码器类型;
        /// </summary>
        Decoder = 64,

        /// <summary>
        /// 双向语音;包括语音对讲和语音监听;
        /// </summary>
        AudioTwoWay = 128,

        /// <summary>
        /// 语音对讲;
        /// </summary>
        AudioTalk = 256,

        /// <summary>
        /// 语音监听;
        /// </summary>
        AudioListen = 512,

        /// <summary>
        /// 报警输入类型;
        /// </summary>
        AlarmIn = 4096,

        /// <summary>
        /// 报警输出类型;
        /// </summary>
        AlarmOut = 8192,

        /// <summary>
        /// 用户类型;
        /// </summary>
        User = 65536,

        FavoritesGroup = 131072,

        /// <summary>
        /// 电视墙;
        /// </summary>
        TVWall = 262144,

        /// <summary>
        /// 实体树的根;
        /// </summary>
        Root = 524288,
    }
}
