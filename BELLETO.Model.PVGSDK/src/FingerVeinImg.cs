/*
 * Wraps the finger-vein device calls of FingerCollectionSDK behind the MIFingerVeinImg interface:
 * asking whether the device is open, opening and closing it, switching its LED, grabbing an image
 * and scoring that image's quality. Each method makes one SDK call and writes its boolean result
 * to the debug trace log. It then returns that result, records a readable message through
 * ErrorMsgCom, or repeats the call once. The class keeps no state, so whether the device is open
 * is asked of the SDK each time.
 */
using System;
using System.Windows.Threading;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using System.Diagnostics;


namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 指静脉图像信息
    /// </summary>
    public  class FingerVeinImg:MIFingerVeinImg
    {
        public  bool FingerDevIsOpen()
        {
            bool iRet = false;
            iRet = FingerCollectionSDK.isDevOpen();
            GlobalManager.DebugLogM.AddLog(LogTypes.Debug, LogLevels.Trace, DateTime.Now , "FingerDevIsOpen设备是否打开返回值:"+iRet.ToString());
            return iRet;
        }
        /// <summary>
        /// 打开指静脉数据采集设备
        /// </summary>
        /// <param name="index"></param>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public  bool OpenFingerDev(int index, IntPtr hwnd)
        {
            bool iRet = false;
            iRet = FingerCollectionSDK.fvdev_open(index, IntPtr.Zero);  
            GlobalManager.DebugLogM.AddLog(LogTypes.Debug, LogLevels.Trace, DateTime.Now, "OpenFingerDev打开设备返回值:" + iRet.ToString());
            // A message is recorded only on failure, so after a false return the caller can read
            // the reason through ErrorMsgCom.
            if (iRet == false)
            {
                ErrorMsgCom.SetErrorStr("打开指静脉采集设备失败!");
            }
            return iRet;
        }       
        /// <summary>
        /// 关闭指静脉数据设备
        /// </summary>
       public void CloseFingerDev()
        {
            bool iRet = false;
            iRet = FingerCollectionSDK.fvdev_close();
            GlobalManager.DebugLogM.AddLog(LogTypes.Debug, LogLevels.Trace, DateTime.Now , "CloseFingerDev关闭设备返回值:" + iRet.ToString());
            // A failed close is tried exactly once more; that second result is neither logged nor
            // reported, since the method returns nothing.
            if (iRet == false)
               FingerCollectionSDK.fvdev_close();
        }
        /// <summary>
        /// 设置指示灯LED，点亮或者熄灭
        /// </summary>
        /// <param name="color"></param>
        /// <param name="isSet"></param>
        public void SetLED(BELLETO.Model.ISDK.FingerColor color, bool isSet)
        {
            bool iRet = false;
            iRet = FingerCollectionSDK.fvdev_set_led((FingerColor)color, isSet);
            GlobalManager.DebugLogM.AddLog(LogTypes.Debug, LogLevels.Trace, DateTime.Now , "SetLED设置LED返回值:" + iRet.ToString());
            // Same single retry as CloseFingerDev, with the outcome of the second call ignored.
            if (iRet == false)
                 FingerCollectionSDK.fvdev_set_led((FingerColor)color, isSet);
        }
        /// <summary>
        /// 获取指静脉采集数据
        /// </summary>
        /// <param name="img"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public  bool GrabFingerData(byte[] img, ref int length)
        {
            bool iRet = false;
            // The caller must allocate img before the call; length goes by reference, so the SDK
            // can change it to the size it reports.
            iRet = FingerCollectionSDK.fvdev_grab(img,ref  length);
            GlobalManager.DebugLogM.AddLog(LogTypes.Debug, LogLevels.Trace, DateTime.Now , "GrabFingerData获取指静脉数据返回值:" + iRet.ToString());
            return iRet;
        }
        /// <summary>
        /// 检查指静脉数据质量是否合格
        /// </summary>
        /// <param name="img"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public int FingerDataQulity(byte[] img, int len)
        {
            // Both outputs start at -1, so a caller sees -1 wherever the SDK leaves a value
            // untouched.
            int iResult = -1;
            int qulity = -1;
            bool iRet = false;
            iRet = FingerCollectionSDK.fv_quality(img, len, ref qulity ,ref iResult);
            GlobalManager.DebugLogM.AddLog(LogTypes.Debug, LogLevels.Trace, DateTime.Now , "GrabFingerData获取指静脉数据返回值:" + iRet.ToString() + "输出值为:" + iResult);
            if (iRet == false)
            {
                ErrorMsgCom.SetErrorStr("指静脉数据质量不佳!");
            }
            // Only the result code is returned, even after a failed call; the quality score the
            // SDK wrote into qulity is dropped here.
            return iResult;
        }
    }
}
