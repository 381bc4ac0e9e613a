using System;
using System.IO.Ports;


namespace BELLETO.Model.OtherSDK
{
    /// <summary>
    /// 串口操作类
    /// </summary>
    public static class SerialHelper
    {
        /// <summary>
        /// 创建默认SerialPort对象
        /// </summary>
        /// <returns>串口对象</returns>
        public static SerialPort CreateSerialPort()
        {
            return new SerialPort();
        }

        /// <summary>
        /// 初始化SerialPort对象
        /// </summary>
        /// <param name="portStr">串口名称</param>
        /// <returns>串口对象</returns>
        public static SerialPort CreateSerialPort(string portStr)
        {
            return new SerialPort(portStr);
        }

        /// <summary>
        /// 初始化SerialPort对象
        /// </summary>
        /// <param name="portStr">串口名称</param>
        /// <param name="rate">波特率</param>
        /// <returns>串口对象</returns>
        public static SerialPort CreateSerialPort(string portStr, int rate)
        {
            return new SerialPort(portStr, rate);
        }
        /// <summary>
        /// 初始化SerialPort对象
        /// </summary>
        /// <param name="portStr">串口名称</param>
        /// <param name="rate">波特率</param>
        /// <param name="parity">奇偶校验码</param>
        /// <returns>串口对象</returns>
        public static SerialPort CreateSerialPort(string portStr, int rate, Parity parity)
        {
            return new SerialPort(portStr, rate, parity);
        }
        /// <summary>
        /// 初始化SerialPort对象
        /// </summary>
        /// <param name="portStr">串口名称</param>
        /// <param name="rate">波特率</param>
        /// <param name="parity">奇偶校验码</param>
        /// <param name="dataB">数据位</param>
        /// <returns>串口对象</returns>
        public static SerialPort CreateSerialPort(string portStr, int rate, Parity parity, int dataB)
        {
            return new SerialPort(portStr, rate, parity, dataB);
        }
        /// <summary>
        /// 初始化SerialPort对象
        /// </summary>
        /// <param name="portStr">串口名称</param>
        /// <param name="rate">波特率</param>
        /// <param name="parity">奇偶校验码</param>
        /// <param name="dataB">数据位</param>
        /// <param name="stopB">停止位</param>
        /// <returns>串口对象</returns>
        public static SerialPort CreateSerialPort(string portStr, int rate, Parity parity, int dataB, StopBits stopB)
        {
            return new SerialPort(portStr, rate, parity, dataB, stopB);
        }


        /// <summary>
        /// 扩展语法：打开串口
        /// </summary>
        /// <param name="sp">串口SerialPort</param>
        /// <param name="dtr">是否启用DtrEnable</param>
        /// <param name="action">数据接收回调函数</param>
        /// <returns>是否打开</returns>
        public static bool OpenEx(this SerialPort sp, bool dtr, SerialDataReceivedEventHandler action)
        {
            try
            {
                sp.DtrEnable = dtr;
                sp.DataReceived += action;
                sp.Open();
            }
            catch (Exception)
            {
                if (sp != null)
                    sp.DataReceived -= action;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 扩张语法：取消数据接收事件，关闭且销毁串口对象
        /// </summary>
        /// <param name="sp">串口SerialPort</param>
        /// <param name="action">数据接收回调函数</param>
        public static void DisposeEx(this SerialPort sp, SerialDataReceivedEventHandler action)
        {
            if (sp != null)
            {
                sp.DataReceived -= action;
                sp.Close();
                sp.Dispose();
            }
        }

    }
}
