/*
 * Enumerations and structures for a video player interface: stream kinds, play modes, speed steps,
 * playback commands, on-screen drawing shapes (text, lines, rectangles), frame details, image
 * enhancement flags and hardware decoder kinds. The structures hold only data, and the MarshalAs
 * attributes on the text fields give them a fixed layout that can be passed to native code. Field
 * order in each structure is part of that layout, so reordering or retyping fields changes what
 * native code reads.
 */
using ValroRio.Log;
using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace BELLETO.Model.PVGSDK
{
    public enum NPPlayStreamType
    {
        NPPLAY_STREAMTYPE_REALSTREAM = 0,       //实况流
        NPPLAY_STREAMTYPE_NONREALSTREAM = 1,    //非实况流
    };
    public enum NPPlayMode
    {
        NPPLAY_MODE_REVERSE = -1,       //倒放
        NPPLAY_MODE_REAL = 0,           //实时
        NPPLAY_MODE_FILE = 1,           //文件
    };

    /// <summary>
    /// 以倒退方式回放码流视频时的控制参数
    /// </summary>
    public enum NPPlaySpeedControl : int
    {
        /// <summary>
        /// Each step is a power of two: a value n above zero means 2^n times faster and n below
        /// zero means 2^-n times slower, so -4 gives one sixteenth and 5 gives thirty-two times.
        /// </summary>
        NPPLAY_SPEED_SLOW16 = -4,//十六分之一倍慢速
        NPPLAY_SPEED_SLOW8 = -3,//八分之一倍慢速
        NPPLAY_SPEED_SLOW4 = -2,//四分之一倍慢速
        NPPLAY_SPEED_SLOW2 = -1,//二分之一倍慢速
        NPPLAY_SPEED_NORMAL = 0,//正常速度
        NPPLAY_SPEED_FAST2 = 1,//二倍快速
        NPPLAY_SPEED_FAST4 = 2,//四倍快速
        NPPLAY_SPEED_FAST8 = 3,//八倍快速
        NPPLAY_SPEED_FAST16 = 4,//十六倍快速
        NPPLAY_SPEED_FAST32 = 5,//三十二倍快速
    };

    public enum NPPlayControl : int
    {
        NPPLAY_CMD_PLAY = 0,
        NPPLAY_CMD_PAUSE = 1,
        NPPLAY_CMD_FAST = 2,
        NPPLAY_CMD_SLOW = 3,
        NPPLAY_CMD_NORMAL = 4,
        NPPLAY_CMD_FULL = 5,
        NPPLAY_CMD_FRAME = 6,
        NPPLAY_CMD_GETTIME = 7,
        NPPLAY_CMD_GETSTATUS = 8,
        NPPLAY_CMD_GETSPEED = 9,
    };

    public struct NPPlayRect
    {
        public Int32 x;//矩形区域左上角的x坐标
        public Int32 y;//矩形区域左上角的y坐标
        public Int32 w;//矩形区域的宽度
        public Int32 h;//矩形区域的高度
    };

    public struct NPPlayOSDLine
    {
        public double x1;//线起始点x1坐标
        public double y1;//线起始点y1坐标
        public double x2;//线结束点x2坐标
        public double y2;//线结束点y2坐标
        public Int32 lineWidth;//线宽
        /// <summary>
        /// With red in byte0, the value 0x000000FF is pure red and 0x00FF0000 is pure blue.
        /// </summary>
        public Int32 color;//线颜色,低三个字节,R-byte0,G-byte1,B-byte2
    };

    public struct NPPlayOSDRect
    {
        public double x1;//矩形区域左上角的x1坐标
        public double y1;//矩形区域左上角的y1坐标
        public double w;//矩形区域的宽度
        public double h;//矩形区域的高度
        public Int32 lineWidth;//矩形框边线宽度
        public Int32 color;//轮廓线条颜色,低三个字节,R-byte0,G-byte1,B-byte2
        public Int32 fillColor;//是否填充,只有当高字节的byte2==0xff时,根据低三个字节,否则不填充/ R-byte0,G-byte1,B-byte2
    };

    public struct NPPlayPoint
    {
        public double x1;//文字键值坐标x1
        public double y1;//文字键值坐标y1
    };

    public enum NPPlayOSDTextAlignType
    {
        NPPLAY_ALIGNMENT_LEFT = 1,//字体对齐方式,靠左
        NPPLAY_ALIGNMENT_RIGHT = 2,//字体对齐方式,靠右
    };

    public struct NPPlayOSDText
    {
        public NPPlayPoint point;
        /// <summary>
        /// ByValTStr with SizeConst 256 marshals the string inline as a fixed buffer of 256
        /// characters that includes the terminating null, so longer text is cut short.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String text;//叠加字符串
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String fontFamily;//字体名称,目前仅支持宋体
        /// <summary>
        /// By default a bool in a marshaled structure becomes a 4-byte Win32 BOOL, not one byte.
        /// </summary>
        public bool autoColor;//true enable color,false 忽略color值,根据背景色自动选择反色
        public Int32 color;//字体颜色,低三个字节,R-byte0,G-byte1,B-byte2,如果autoColor==TRUE，此处无用
        public Int32 backColor;//字符串背景颜色,填充规则如color
        public double fontSize;//字符大小
        public Int32 alignment;//字体对齐方式,左对齐(NPPLAY_ALIGNMENT_LEFT),右对齐(NPPLAY_ALIGNMENT_RIGHT)
    };

    public enum NPPlayOSDType
    {
        NPPLAY_OSD_TEXT = 0x0000,
        NPPLAY_OSD_LINE = 0x0001,
        NPPLAY_OSD_RECT = 0x0002,
    };

    public struct NPPlayFrameInfo
    {
        public Int64 width;//视频x
        public Int64 height;//视频y
        public Int64 type;//视频类型,NPPLAY_VIDEO_YUV
        public Int32 pts;//pts,秒级
    };

    public enum NPPlayEnhanceType
    {
        /// <summary>
        /// The values are single bits that can be combined with bitwise OR, for example
        /// NPPLAY_ILLUMIANTION | NPPLAY_DEHAZE gives 0x11.
        /// </summary>
        NPPLAY_ILLUMIANTION = 0x00000001,//低光照图像增强增强
        NPPLAY_SCALEIMAGERANGE = 0x00000002,//局部增强(自动增强图像中共同包含的暗区域和亮区域中的细节信息，扩大图像中不同目标之间的反差具有抑制噪声的能力)
        NPPLAY_EMPHASIZE = 0x00000004,//细部增强
        NPPLAY_SMOOTH = 0x00000008,//平滑增强
        NPPLAY_DEHAZE = 0x00000010,//雾天增强
        NPPLAY_RETINA = 0x00000020,//视神经增强
        NPPLAY_RESTORATION = 0x00000040,//恢复增强
    };

    /// <summary>
    /// 硬件解码类型
    /// </summary>
    public enum NPPlayHWDecodeType : int
    {
        NPPLAY_HWDECODE_INTEL = 0, //intel
        NPPLAY_HWDECODE_CUDA = 1, //cuda
        NPPLAY_HWDECODE_AMD = 2, //amd
        NPPLAY_HWDECODE_DXVA = 3, //dxva
    };

    public struct NPPlayEnhanceRect
    {
        /// <summary>
        /// The fields are ordered x, y, h, w, unlike NPPlayRect's x, y, w, h, and the sequential
        /// layout makes that order binding.
        /// </summary>
        public double x;//x坐标
        public double y;//y坐标
        public double h;//矩形区域的高度
        public double w;//矩形区域的宽度
    };
}
