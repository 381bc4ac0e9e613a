using System;

namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 设备类型;
    /// </summary>
    public enum DeviceTypes
    {
        ALL,
        PVG,
        VS800,
        MD
    }

    /// <summary>
    /// 设备类;
    /// MDevice -> IP, Port, Devicetype;
    /// </summary>
    [Serializable]
    public class MDevice
    {
        //属性字段--->ip地址;
        private string deviceIP;
        /// <summary>
        /// ip地址
        /// </summary>
        public string DeviceIP
        {
            set { deviceIP = value; }
            get { return deviceIP; }
        }

        //属性字段--->端口;
        private int devicePort;
        /// <summary>
        /// 端口
        /// </summary>
        public int DevicePort
        {
            set { devicePort = value; }
            get { return devicePort; }
        }

        //属性字段--->设备类型;
        private DeviceTypes deviceType;
        /// <summary>
        /// 设备类型;
        /// </summary>
        public DeviceTypes DeviceType
        {
            set { deviceType = value; }
            get { return deviceType; }
        }
    }
}
