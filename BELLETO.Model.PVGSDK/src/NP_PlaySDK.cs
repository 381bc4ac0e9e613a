using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BELLETO.Model.PVGSDK
{
    public class NP_PlaySDK
    {
        private const string libPath = ".\\PVGSDK\\np_playsdk.dll";

        /// <summary>
        /// 获取SDK版本信息
        /// </summary>
        /// <param name="infoBuf">版本字符指针</param>
        /// <param name="len">版本字符指针长度</param>
        /// <param name="realLen">实际返回的版本长度</param>
        /// <returns>错误码</returns>
        public static int NP_PLAY_GetSDK_Version([Out] out string infoBuf, int len, [Out] out int realLen)
        {
            StringBuilder sb = new StringBuilder(len);
            int ret = NP_PLAY_GetSDK_Version_Native(sb, len, out realLen);
            infoBuf = sb.ToString();
            return ret;
        }

        [DllImport(libPath, EntryPoint = "NP_PLAY_GetSDK_Version")]
        private static extern int NP_PLAY_GetSDK_Version_Native(StringBuilder infoBuf, int len, [Out] out int realLen);

        /// <summary>
        /// SDK初始化
        /// </summary>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_Init")]
        public static extern int NP_PLAY_Init();

        /// <summary>
        /// 释放播放SDK资源
        /// </summary>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_Cleanup")]
        public static extern int NP_PLAY_Cleanup();

        /// <summary>
        /// 创建播放句柄
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="hwnd">句柄</param>
        /// <param name="streamType">视频流类型</param>
        /// <param name="fnOnDecoder">解码后数据回调</param>
        /// <param name="userParam">用户参数</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_CreatePlayer")]
        public static extern int NP_PLAY_CreatePlayer([Out] out int playHD, int hwnd, NPPlayStreamType streamType,
            Callback_OnDecodeData fnOnDecoder, int userParam);

        /// <summary>
        /// 创建硬件播放句柄
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="hwnd">句柄</param>
        /// <param name="streamType">视频流类型</param>
        /// <param name="fnOnDecoder">解码后数据回调</param>
        /// <param name="userParam">用户参数</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_CreateHWPlayer")]
        public static extern int NP_PLAY_CreateHWPlayer([Out] out int playHD, int hwnd, NPPlayStreamType streamType,
            Callback_OnDecodeData fnOnDecoder, int userParam);

        /// <summary>
        /// 设置硬件解码方式
        /// </summary>
        /// <param name="hwDecodeType">硬件解码方式</param>
        /// <param name="nSupport">输出支持方式</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetHwDecType")]
        public static extern int NP_PLAY_SetHwDecType(NPPlayHWDecodeType hwDecodeType, [Out] out int nSupport);

        /// <summary>
        /// 释放播放SDK资源
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_ReleasePlayer")]
        public static extern int NP_PLAY_ReleasePlayer(int playHD);

        /// <summary>
        /// 输入视频流数据
        /// </summary>
        /// <param name="playHD">播放句柄</param>
        /// <param name="data">数据</param>
        /// <param name="len">数据长度</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_InputData")]
        public static extern int NP_PLAY_InputData(int playHD, IntPtr data, int len);

        /// <summary>
        /// 获取视频信息
        /// </summary>
        /// <param name="playHD">播放句柄</param>
        /// <param name="width">视频宽度</param>
        /// <param name="height">视频高度</param>
        /// <param name="rate">视频码率</param>
        /// <param name="streamType">视频编码方式</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_GetVideoInfo")]
        public static extern int NP_PLAY_GetVideoInfo(int playHD, [Out] out int width, [Out] out int height, [Out] out int rate,
            [Out] out UInt64 streamType);

        /// <summary>
        /// 视频流的播放控制
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="cmd">控制command</param>
        /// <param name="inParam">输入参数指针</param>
        /// <param name="outParam">输出参数指针</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_PlayControl")]
        public static extern int NP_PLAY_PlayControl(int playHD, NPPlayControl cmd, int inParam, [Out] out Int64 outParam);

        /// <summary>
        /// 设置画面比
        /// </summary>
        /// <param name="playHD">句柄指针</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetPane")]
        public static extern int NP_PLAY_SetPane(int playHD, bool ratio);

        /// <summary>
        /// 清除播放缓冲
        /// </summary>
        /// <param name="playHD">播放器句柄指针</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_ClearPlayBuffer")]
        public static extern int NP_PLAY_ClearPlayBuffer(int playHD);

        /// <summary>
        /// 捕捉图片
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="fileName">文件名</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_CapturePicture")]
        public static extern int NP_PLAY_CapturePicture(int playHD, string fileName);

        /// <summary>
        /// 声音控制
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="enable">声音控制标志</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SoundEnable")]
        public static extern int NP_PLAY_SoundEnable(int playHD, bool enable);

        /// <summary>
        /// 声音状态
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="enable">声音状态</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SoundIsEnable")]
        public static extern int NP_PLAY_SoundIsEnable(int playHD, [Out] out bool enable);

        /// <summary>
        /// 获取色彩信息
        /// </summary>
        /// <param name="playHD">播放器句柄指针></param>
        /// <param name="brightness">亮度</param>
        /// <param name="contrast">对比度</param>
        /// <param name="saturation">饱和度</param>
        /// <param name="hue">色度</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_GetColor")]
        public static extern int NP_PLAY_GetColor(int playHD, [Out] out int brightness, [Out] out int contrast,
            [Out] out int saturation, [Out] out int hue);

        /// <summary>
        /// 设置色彩信息
        /// </summary>
        /// <param name="playHD">播放器句柄</param>
        /// <param name="brightness">亮度</param>
        /// <param name="contrast">对比度</param>
        /// <param name="saturation">饱和度</param>
        /// <param name="hue">色度</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetColor")]
        public static extern int NP_PLAY_SetColor(int playHD, int brightness, int contrast, int saturation, int hue);

        /// <summary>
        /// 创建视频放大句柄
        /// </summary>
        /// <param name="playHD">视频播放句柄</param>
        /// <param name="zoomHD">放大句柄指针</param>
        /// <param name="rect">放大区域信息</param>
        /// <param name="hwnd">显示区域句柄(创建视频放大句柄后,必须设置)</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_CreateZoomRect")]
        public static extern int NP_PLAY_CreateZoomRect(int playHD, [Out] out int zoomHD, ref NPPlayOSDRect rect, int hwnd);

        /// <summary>
        /// 获取放大的矩形区域
        /// </summary>
        /// <param name="zoomHD">放大句柄</param>
        /// <param name="lpRect">放大区域</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_GetZoomRect")]
        public static extern int NP_PLAY_GetZoomRect(int zoomHD, [Out] out NPPlayOSDRect lpRect);

        /// <summary>
        /// 设置放大的矩形区域
        /// </summary>
        /// <param name="zoomHD">放大句柄</param>
        /// <param name="lpRect">放大区域</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetZoomRect")]
        public static extern int NP_PLAY_SetZoomRect(int zoomHD, ref NPPlayOSDRect lpRect);

        /// <summary>
        /// 释放视频放大句柄
        /// </summary>
        /// <param name="zoomHD">视频放大句柄指针</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_ReleaseZoomRect")]
        public static extern int NP_PLAY_ReleaseZoomRect(int zoomHD);

        /// <summary>
        /// 创建OSD叠加信息内容
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="osdHD">OSD叠加信息句柄</param>
        /// <param name="type">OSD类型</param>
        /// <param name="osdInfo">OSD叠加内容信息</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_CreateOSD")]
        public static extern int NP_PLAY_CreateOSD(int playHD, [Out] out int osdHD, NPPlayOSDType type, IntPtr osdInfo);

        /// <summary>
        /// 获取OSD叠加描述
        /// </summary>
        /// <param name="osdHD">OSD叠加信息句柄</param>
        /// <param name="type">OSD类型</param>
        /// <param name="osdInfo">OSD叠加内容信息</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_GetOSD")]
        public static extern int NP_PLAY_GetOSD(int osdHD, NPPlayOSDType type, int osdInfo);

        /// <summary>
        /// 设置OSD叠加描述
        /// </summary>
        /// <param name="osdHD">OSD叠加信息句柄</param>
        /// <param name="type">OSD类型</param>
        /// <param name="osdInfo">OSD叠加内容信息</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetOSD")]
        public static extern int NP_PLAY_SetOSD(int osdHD, NPPlayOSDType type, IntPtr osdInfo);

        /// <summary>
        /// 释放OSD叠加信息句柄
        /// </summary>
        /// <param name="osdHD">OSD叠加信息句柄</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_ReleaseOSD")]
        public static extern int NP_PLAY_ReleaseOSD(int osdHD);

        /// <summary>
        /// 创建相对于窗口的画矩形句柄
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rectHD">矩形句柄</param>
        /// <param name="rectInfo">矩形信息</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_CreateRectOnWindow")]
        public static extern int NP_PLAY_CreateRectOnWindow(int playHD, [Out] out int rectHD, IntPtr rectInfo);

        /// <summary>
        /// 设置相对于窗口的画矩形句柄
        /// </summary>
        /// <param name="rectHD">矩形句柄</param>
        /// <param name="rectInfo">矩形信息</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetRectOnWindow")]
        public static extern int NP_PLAY_SetRectOnWindow(int rectHD, IntPtr rectInfo);


        /// <summary>
        /// 获取相对于窗口的画矩形句柄
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_PLAY_GetRectOnWindow")]
        public static extern int NP_PLAY_GetRectOnWindow(int rectHD, IntPtr rectInfo);


        /// <summary>
        /// 释放相对于窗口的画矩形内容
        /// </summary>
        /// <param name="rectHD">矩形句柄</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_ReleaseRectOnWindow")]
        public static extern int NP_PLAY_ReleaseRectOnWindow(int rectHD);

        /// <summary>
        /// 设置图像增强中的高清晰度
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rect">源区域</param>
        /// <param name="maskWidth">高通掩模宽度</param>
        /// <param name="maskHeight">高通掩模高度</param>
        /// <param name="factor">增益系数</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetIllumination")]
        public static extern int NP_PLAY_SetIllumination(int playHD, NPPlayEnhanceRect rect, int maskWidth, int maskHeight, double factor);

        /// <summary>
        /// 图像增强中的增强局部应
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rect">源区域</param>
        /// <param name="min">亮度最小值(0-512)</param>
        /// <param name="max">亮度最大值</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetScaleImageRange")]
        public static extern int NP_PLAY_SetScaleImageRange(int playHD, NPPlayEnhanceRect rect, int min, int max);

        /// <summary>
        /// 图像增强中的清晰度
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rect">源区域</param>
        /// <param name="maskWidth">高通掩模宽度</param>
        /// <param name="maskHeight">高通掩模高度</param>
        /// <param name="factor">增益系数</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetEmphasize")]
        public static extern int NP_PLAY_SetEmphasize(int playHD, NPPlayEnhanceRect rect, int maskWidth, int maskHeight, double factor);

        /// <summary>
        /// 图像增强中去振铃
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rect">源区域</param>
        /// <param name="maskWidth">高通掩模宽度</param>
        /// <param name="maskHeight">高通掩模高度</param>
        /// <param name="factor">去振铃系数</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetSmooth")]
        public static extern int NP_PLAY_SetSmooth(int playHD, NPPlayEnhanceRect rect, int maskWidth, int maskHeight, double factor);

        /// <summary>
        /// 图像增强中的去雾化
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rect">源区域</param>
        /// <param name="transMin">最小透射率</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetDehaze")]
        public static extern int NP_PLAY_SetDehaze(int playHD, NPPlayEnhanceRect rect, double transMin);

        /// <summary>
        /// 图像增强中的视网膜效果
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rect">源区域</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetRetina")]
        public static extern int NP_PLAY_SetRetina(int playHD, NPPlayEnhanceRect rect);

        /// <summary>
        /// 图像增强中的颜色反转
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rect">源区域</param>
        /// <param name="blurring">去模糊</param>
        /// <param name="angle">角度</param>
        /// <param name="type">类型</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetRestoration")]
        public static extern int NP_PLAY_SetRestoration(int playHD, NPPlayEnhanceRect rect, int blurring, double angle, int type);

        /// <summary>
        /// 图像增强中去除指定的增强项
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        /// <param name="rect">源区域</param>
        /// <param name="enhanceType">图像增强类型</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_DelEnhance")]
        public static extern int NP_PLAY_DelEnhance(int playHD, NPPlayEnhanceRect rect, int enhanceType);

        /// <summary>
        /// 获取音量
        /// </summary>
        /// <param name="volume">音量值</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_GetMasterVolume")]
        public static extern int NP_PLAY_GetMasterVolume(out int volume);

        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="volume">音量值</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetMasterVolume")]
        public static extern int NP_PLAY_SetMasterVolume(int volume);

        /// <summary>
        /// 设置音量是否静音
        /// </summary>
        /// <param name="mute">静音标志  0-非静音状态|1-静音状态</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetMasterVolumeMute")]
        public static extern int NP_PLAY_SetMasterVolumeMute(int mute);

        /// <summary>
        /// 获取音量是否静音
        /// </summary>
        /// <param name="mute">静音标志  0-非静音状态|1-静音状态</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_GetMasterVolumeMute")]
        public static extern int NP_PLAY_GetMasterVolumeMute(out int mute);

        /// <summary>
        /// 媒体播放显示数据输入回调
        /// </summary>
        /// <param name="playHD">播放句柄指</param>
        /// <param name="fnInputData">显示数据输入回调</param>
        /// <param name="userParam">用户参数</param>
        /// <returns>错误码</returns>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetInputDataCallBack")]
        public static extern int NP_PLAY_SetInputDataCallBack(int playHD, Callback_OnInputData fnInputData, int userParam);

        /// <summary>
        /// 重置显示回调
        /// </summary>
        /// <param name="playHD">播放句柄指针</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_ResetInputDataFlag")]
        public static extern int NP_PLAY_ResetInputDataFlag(int playHD);

        /// <summary>
        /// 时间戳等OSD信息开关
        /// </summary>
        /// <param name="playHD">播放句柄指</param>
        /// <param name="id">类型id</param>
        /// <param name="enable">是否开启</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_StreamOSDInfoEnable")]
        public static extern int NP_PLAY_StreamOSDInfoEnable(int playHD, int id, bool enable);

        /// <summary>
        /// 音频采集打开
        /// </summary>
        /// <param name="channels">通道数量</param>
        /// <param name="bitsPerSample">位宽</param>
        /// <param name="samplesPerSec">采样率</param>
        /// <param name="fnCallBack">音频数据回调处理</param>
        /// <param name="userParam">用户参数</param>
        [DllImport(libPath, EntryPoint = "NP_PLAY_OpenSystemAudioIn")]
        public static extern int NP_PLAY_OpenSystemAudioIn(int channels, int bitsPerSample, int samplesPerSec,
            Callback_OnAudioInData fnCallBack, int userParam);

        /// <summary>
        /// 开始采集
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_PLAY_StartSystemAudioIn")]
        public static extern int NP_PLAY_StartSystemAudioIn();

        /// <summary>
        /// 停止采集
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_PLAY_StopSystemAudioIn")]
        public static extern int NP_PLAY_StopSystemAudioIn();

        /// <summary>
        /// 关闭采集
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_PLAY_CloseSystemAudioIn")]
        public static extern void NP_PLAY_CloseSystemAudioIn();

        /// <summary>
        /// 音频数据回调
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetAudioCallback")]
        public static extern int NP_PLAY_SetAudioCallback(int playHD, Callback_OnAudioDecodeData fnOnAudio,
            int userParam);

        /// <summary>
        /// 设置播放模式
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_PLAY_SetPlayMode")]
        public static extern int NP_PLAY_SetPlayMode(int playHD, int mode);

        #region NP_PlaySDK 能力集回调

        public delegate void Callback_OnAudioDecodeData(int playHD, ref NPPlayPcmFrame pcmFrame, int userParam);

        public delegate void Callback_OnAudioInData(int channels, int bitsPerSample, int samplesPerSec, IntPtr buf,
            int size, int userParam);

        public delegate void Callback_OnDecodeData(int playHD, IntPtr buf, int len, int userParam);

        public delegate void Callback_OnInputData(int count, int userParam);

        public struct NPPlayPcmFrame
        {
            private int pts;
            private int channelType;
            private int channels;
            private int bitsPerSample;
            private int samplesPerSec;
            private int samples;
            private byte pcm;
        }

        #endregion
    }
}
