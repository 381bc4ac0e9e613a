/*
 * Reads and sets IPv4 settings of local network adapters. It lists them with
 * System.Net.NetworkInformation and changes them through WMI Win32_NetworkAdapterConfiguration.
 * Both paths pass MAC addresses through NormalizeMac, so a MAC returned by GetNetWorkAdapter can
 * be passed back to SetNetWorkAdapter to select the same adapter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Calrolia.DecoderService.GenericObject;

namespace Calrolia.Common.ComHelper
{
    /// <summary>
    /// 读取和修改本机网卡的IP参数
    /// </summary>
    public static class NetWorkAdapter
    {
        /// <summary>
        /// 把MAC地址为macAddress的网卡设为静态IP
        /// </summary>
        public static void SetNetWorkAdapter(string macAddress, string ipAddress, string subNetMask, string gateWay)
        {
            using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Only IP-enabled configurations whose normalized MAC equals the requested one
                    // are changed. Every match is updated, and if none matches nothing happens.
                    if (!(bool)mo["IPEnabled"] || !string.Equals(NormalizeMac(mo["MACAddress"] as string), NormalizeMac(macAddress)))
                        continue;
                    // The address and mask are applied with EnableStatic before the gateway is set
                    // with SetGateways at cost metric 1.
                    ManagementBaseObject ipParams = mo.GetMethodParameters("EnableStatic");
                    ipParams["IPAddress"] = new string[] { ipAddress };
                    ipParams["SubnetMask"] = new string[] { subNetMask };
                    mo.InvokeMethod("EnableStatic", ipParams, null);
                    ManagementBaseObject gwParams = mo.GetMethodParameters("SetGateways");
                    gwParams["DefaultIPGateway"] = new string[] { gateWay };
                    gwParams["GatewayCostMetric"] = new int[] { 1 };
                    mo.InvokeMethod("SetGateways", gwParams, null);
                }
            }
        }

        /// <summary>
        /// 取得本机已启用的以太网卡的MAC、IPv4地址、子网掩码和网关
        /// </summary>
        public static List<NetWorkAdapterInfo> GetNetWorkAdapter()
        {
            List<NetWorkAdapterInfo> list = new List<NetWorkAdapterInfo>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Loopback adapters and adapters not in the Up state are left out, as are adapters
                // without an IPv4 unicast address.
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback || adapter.OperationalStatus != OperationalStatus.Up)
                    continue;
                IPInterfaceProperties props = adapter.GetIPProperties();
                UnicastIPAddressInformation ip = props.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                if (ip == null)
                    continue;
                GatewayIPAddressInformation gw = props.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork);
                // A missing mask or a missing IPv4 gateway becomes an empty string rather than
                // null.
                list.Add(new NetWorkAdapterInfo(NormalizeMac(adapter.GetPhysicalAddress().ToString()), ip.Address.ToString(),
                    ip.IPv4Mask == null ? string.Empty : ip.IPv4Mask.ToString(), gw == null ? string.Empty : gw.Address.ToString()));
            }
            return list;
        }

        //统一成 AA:BB:CC:DD:EE:FF 的写法
        private static string NormalizeMac(string mac)
        {
            // Null becomes empty. Colons and dashes are removed and letters uppercased before
            // pairing, e.g. "00-1a-2b-3c-4d-5e" and "001A2B3C4D5E" both give "00:1A:2B:3C:4D:5E".
            // An odd trailing digit is dropped.
            string hex = (mac ?? string.Empty).Replace(":", "").Replace("-", "").ToUpper();
            return string.Join(":", Enumerable.Range(0, hex.Length / 2).Select(i => hex.Substring(i * 2, 2)));
        }
    }
}
