/*
 * Reads text records from a serial keyboard and turns them into pan, tilt, zoom, focus and iris
 * adjustments on the linked encoder. StartControl opens the port from configured settings. The
 * serial receive handler then appends raw text to a shared buffer, and a background loop drains
 * complete carriage-return-terminated records from it under the same lock. Each record is split on
 * commas into a command code and a parameter and dispatched to the encoder's PTZ control.
 * StopControl releases the port and thread and empties the buffer; the constructor reaches it
 * through StartControl, and Dispose calls it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using System.Threading;

namespace BELLETO.Model.OtherSDK
{
    public class MKeyboardControl : MIKeyboardControl, IDisposable
    {
        #region 解码器关系
        /// <summary>
        /// 解码器关系
        /// </summary>
        public MIEntity RelationEncoder { get; set; }
        #endregion

        #region 构造

        public MKeyboardControl()
        {
            // The buffer must exist before StartControl runs, because StartControl first calls
            // StopControl, which clears it.
            sb = new StringBuilder();
            ser = SerialHelper.CreateSerialPort();
            _syncObj = new Object();
            StartControl();
        }

        #endregion

        /// <summary>
        /// 启动键盘串口采集
        /// </summary>
        public void StartControl()
        {
            // Calling StopControl first lets this method act as a restart: any previous port and
            // reader thread are released and stale buffered text is discarded.
            StopControl();
            // Settings fall back to COM1, 9600 baud, even parity (value 2), 7 data bits and one
            // stop bit; a non-numeric rate or data-bit value, or an unknown enum value, throws out
            // of this method and so out of the constructor.
            string portName = GlobalManager.ParamM["Keyboard_com", "COM1"];
            int rate = int.Parse(GlobalManager.ParamM["Keyboard_rate", "9600"]);
            Parity parity = (Parity)Enum.Parse(typeof(Parity), GlobalManager.ParamM["Keyboard_parity", "2"]);
            int databit = int.Parse(GlobalManager.ParamM["Keyboard_databit", "7"]);
            StopBits stopbit = (StopBits)Enum.Parse(typeof(StopBits), GlobalManager.ParamM["Keyboard_stopbit", "1"]);
            ser = SerialHelper.CreateSerialPort(portName, rate, parity, databit, stopbit);
            var blResult = ser.OpenEx(true, ser_DataReceived);
            // If the port cannot be opened, no reader thread starts, so received text is never
            // parsed until a later StartControl succeeds.
            if (!blResult)
                return;
            _thread = new Thread(DataSer);
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start();
        }

        /// <summary>
        /// Guards sb between the serial receive callback and the DataSer loop; the constructor
        /// replaces this null before any use.
        /// </summary>
        private object _syncObj = null;

        /// <summary>
        /// 数据接收
        /// </summary>
        /// <param name="sender">串口SerialPort</param>
        /// <param name="e"></param>
        void ser_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort _sp = (SerialPort)sender;
            lock (_syncObj)
            {
                // ReadExisting may return only part of a record; DataSer completes it later
                // because it consumes text only up to the last carriage return.
                sb.Append(_sp.ReadExisting());
            }
        }

        public void StopControl()
        {
            if (ser != null)
            {
                // The same handler that was passed to OpenEx is handed to DisposeEx; nulling the
                // field makes a second StopControl call skip this step.
                ser.DisposeEx(ser_DataReceived);
                ser = null;
            }
            if (_thread != null)
            {
                // The reader loop never exits on its own, so aborting the thread is how it stops.
                _thread.Abort();
                _thread = null;
            }

            sb.Clear();
        }

        private Thread _thread;

        private SerialPort ser;

        private StringBuilder sb;

        /// <summary>
        /// Polls the buffer every 10 ms until the thread is aborted, holding the lock for the whole
        /// parse and dispatch, so the receive callback waits while PTZ commands are sent.
        /// </summary>
        private void DataSer()
        {
            while (true)
            {
                lock (_syncObj)
                {
                    try
                    {
                        string str = sb.ToString();
                        // Text after the last carriage return is an incomplete record and stays in
                        // the buffer. With no carriage return, end is -1, nothing is removed and
                        // the substring is empty, so the pass does nothing.
                        int end = str.LastIndexOf('\r');
                        sb.Remove(0, end + 1);
                        List<string> strls = str.Substring(0, end + 1).Split('\r').ToList();
                        // Records shorter than 11 characters are discarded, including the empty
                        // pieces left between consecutive carriage returns.
                        strls.RemoveAll(x => x.Length < 11);
                        for (int i = 0; i < strls.Count; i++)
                        {
                            try
                            {
                                // Field 1 is the command code and field 2 the parameter; for
                                // example "K,96,05,ABC" gives Cmd 96 and Params "05". A record
                                // with too few fields or a non-numeric code throws, and only that
                                // record is skipped.
                                string[] strs = strls[i].Split(',');
                                MKeyboardData data = new MKeyboardData()
                                {
                                    Cmd = int.Parse(strs[1]),
                                    Params = strs[2]
                                };
                                // Exceptions from dispatch, such as a non-numeric parameter, are
                                // swallowed by the same catch, so one bad record never stops the
                                // loop.
                                OnKeyboardDataReveived(data);
                            }
                            catch { }
                        }
                    }
                    catch { }
                }

                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            StopControl();
        }

        /// <summary>
        /// Maps a command code to a PTZ adjustment on the related encoder; codes that are not
        /// listed, and those whose case is empty, are ignored.
        /// </summary>
        private void OnKeyboardDataReveived(MIKeyboardData data)
        {
            if (RelationEncoder == null)
                return;

            int cmd = data.Cmd;
            string params1 = data.Params;
            int value = 0;
            PTZControlTypes type;
            switch (cmd)
            {
                case 96://right
                    type = PTZControlTypes.PAN_RIGHT;
                    // Pan and tilt speeds are the parameter tripled, e.g. "5" becomes 15.
                    value = int.Parse(params1) * 3;
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 97://left
                    type = PTZControlTypes.PAN_LEFT;
                    value = int.Parse(params1) * 3;
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 98://up+
                    type = PTZControlTypes.TILT_UP;
                    value = int.Parse(params1) * 3;
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 99://down+
                    type = PTZControlTypes.TILT_DOWN;
                    value = int.Parse(params1) * 3;
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 86://变倍+
                    type = PTZControlTypes.ZOOM_IN;
                    value = int.Parse(params1);
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 87://变倍-
                    type = PTZControlTypes.ZOOM_OUT;
                    // The decreasing zoom, focus and iris codes send the parameter negated, e.g.
                    // "4" becomes -4, while their increasing counterparts send it unchanged.
                    value = int.Parse(params1) * -1;
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 88://变焦+
                    type = PTZControlTypes.FOCUS_FAR;
                    value = int.Parse(params1);
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 89://变焦-
                    type = PTZControlTypes.FOCUS_NEAR;
                    value = int.Parse(params1) * -1;
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 90://光圈+
                    type = PTZControlTypes.IRIS_OPEN;
                    value = int.Parse(params1);
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 91://光圈-
                    type = PTZControlTypes.IRIS_CLOSE;
                    value = int.Parse(params1) * -1;
                    RelationEncoder.EncoderCtrl.PTZCtrl.PTZAdjustSet(type, value);
                    break;
                case 74:
                    break;
                case 62://OFF
                    break;
                case 63://LAMP
                    break;
                case 64://视频输出源切换
                    break;
                case 66://P1
                    break;
                case 67://P2
                    break;
                case 68://P3
                    break;
                case 70://画中画开关
          

                    break;
                case 71://切换模式
                    break;
                case 72://图像切换
                    break;
                case 75://自动对焦/手动对焦
                    break;
                case 26://单次自动对焦
                    break;
                case 76://选择聚焦模式
                    break;
                case 94://ABC/RGB
                    break;
                case 65://点1亮度调节
                    break;
                case 69://点2亮度调节
                    break;
                case 73://点3亮度调节
                    break;
                case 77://点4亮度调节
                    break;
                case 78://R亮度调节
                    break;
                case 79://G亮度调节
                    break;
                case 80://B亮度调节
                    break;
                case 81://电气变倍
                    break;
                case 82://电子防抖
                    break;
                case 83://图像冻结
                    break;
                case 84://图像切换
                    break;
                case 85://素描
                    break;
                case 92://转到右下
                    break;
                case 93://转到左下
                    break;
                case 95://遥控聚焦位置查询
                    break;
            }
        }
    }


    /// <summary>
    /// Parsed keyboard record passed to the dispatch method; the parser fills only Cmd and Params.
    /// </summary>
    public class MKeyboardData : MIKeyboardData
    {
        public DateTime RecevidTime { get; set; }

        public int Cmd { get; set; }

        public string Params { get; set; }
    }
}
