/*
 * Carries one network adapter's MAC address, IP address, subnet mask and gateway as strings. The
 * single constructor fills all four, and converting the object to a string yields only the MAC
 * address.
 */
using System;

namespace Calrolia.DecoderService.GenericObject
{
    /// <summary>
    /// 网卡信息结构
    /// </summary>
    [Serializable]
    public class NetWorkAdapterInfo
    {
        private string _macAddress = string.Empty;
        /// <summary>
        /// 适配器MAC地址
        /// </summary>
        public string MacAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }
        private string _ipAddress = string.Empty;
        /// <summary>
        /// 适配器IP地址
        /// </summary>
        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }
        private string _subNetMask = string.Empty;
        /// <summary>
        /// 子网掩码
        /// </summary>
        public string SubNetMask
        {
            get { return _subNetMask; }
            set { _subNetMask = value; }
        }
        private string _gateWay = string.Empty;
        /// <summary>
        /// 获取或设置网关
        /// </summary>
        public string GateWay
        {
            get { return _gateWay; }
            set { _gateWay = value; }
        }

        /// <summary>
        /// The values are stored as given without any format check. Null arguments replace the
        /// empty-string defaults.
        /// </summary>
        public NetWorkAdapterInfo(string macAddress, string ipAddress, string subNetMask, string gateWay)
        {
            _macAddress = macAddress;
            _ipAddress = ipAddress;
            _subNetMask = subNetMask;
            _gateWay = gateWay;
        }

        public override string ToString()
        {
            // Because ToString returns only the MAC address, two adapters with the same MAC show
            // the same text.
            return _macAddress;
        }
    }
}
