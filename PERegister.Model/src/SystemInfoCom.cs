/*
 * Gathers facts about the local machine (IPv4 address, all addresses, MAC address, CPU id),
 * converts a dotted IPv4 string into a number, and picks free ports. GetFreePort steps the shared
 * static counter freeport upward two at a time and asks TestPortIsFree about each candidate; that
 * check runs "netstat -a" and searches its text. The two WMI readers catch every exception and
 * return "unknow", so callers get a string back even when WMI fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace PERegister.Model
{
    // The licence files' own copy (a failed WMI read gives "unknow"); the client's other parts use BELLETO.Model.Common.SystemInfoCom.
    internal static class SystemInfoCom
    {
        /// <summary>
        /// 返回本机的IP地址 我们用第一个IPV4的IP地址，或返回回环测试地址
        /// </summary>
        /// <returns>返回本机的IP字符串</returns>
        public static string GetLocalHostIPAddress()
        {
            // 获取主机名
            string myHost = Dns.GetHostName();
            var ipAddressList = Dns.GetHostAddresses(myHost);
            // 在所有的IP地址中，查到第一个IPV4的地址
            foreach (IPAddress address in ipAddressList)
            {
                // Takes the first address that is both InterNetwork and four bytes long; without
                // one it falls back to the first address of any family (for example IPv6), and to
                // the loopback string only when the host resolves to nothing.
                if (address.AddressFamily == AddressFamily.InterNetwork && address.GetAddressBytes().Length == 4)
                    return address.ToString();
            }
            if (ipAddressList.Length > 0)
                return ipAddressList[0].ToString();
            return "127.0.0.1";
        }

        /// <summary>
        /// 返回本机的所有ip地址
        /// </summary>
        /// <returns>返回本机的所有IP字符串</returns>
        public static string[] GetAllLocalIPAddress()
        {
            // 获取主机名
            string myHost = Dns.GetHostName();
            // Keeps every address family, in the order the resolver gives them; the array is empty
            // when there are none.
            var ipEntry = Dns.GetHostEntry(myHost);
            var arrayList = new ArrayList();
            foreach (var address in ipEntry.AddressList)
            {
                arrayList.Add(address.ToString());
            }
            var strArray = new string[arrayList.Count];
            arrayList.CopyTo(strArray, 0);
            return strArray;
        }

        /// <summary>
        /// Shared across calls and not locked, so the next GetFreePort call continues from the last
        /// port it returned.
        /// </summary>
        private static int freeport = 4998;           // 起始空闲端口号

        /// <summary>
        /// IP地址转数值
        /// </summary>
        /// <param name="strIPAddress">IP地址字符串</param>
        /// <returns>返回ip地址数值</returns>
        public static uint IPToNumber(string strIPAddress)
        {
            // A null string, or one that doesn't split into exactly four parts, gives 0; a part
            // that isn't an unsigned number makes uint.Parse throw, and no part is checked against
            // 255.
            if (strIPAddress == null) return 0;
            string[] ip = strIPAddress.Split('.');
            if (ip.Length == 4)
            {
                uint a = uint.Parse(ip[0]);
                uint b = uint.Parse(ip[1]);
                uint c = uint.Parse(ip[2]);
                uint d = uint.Parse(ip[3]);

                uint ipuint = a * 256 * 256 * 256 + b * 256 * 256 + c * 256 + d;
                return ipuint;
            }
            return 0;
        }
        /// <summary>
        ///  按顺序查找下一个能用的端口号
        /// </summary>
        /// <returns>返回一个空闲的端口号</returns>
        public static int GetFreePort()
        {
            bool isRight = false;       // 端口是否被占用
            // Past 7000 the counter goes back to 4998, so the next port tested is 5000; only even
            // ports are tried, and the loop has no limit, so it runs until some port tests free.
            if (freeport > 7000) freeport = 4998;
            while (!isRight)
            {
                freeport += 2;
                isRight = TestPortIsFree(freeport);
            }
            return freeport;
        }

        /// <summary>
        /// 利用netstat检测Port是否被占用
        /// </summary>
        /// <param name="port">端口</param>
        /// <returns>true Free | false busy</returns>
        public static bool TestPortIsFree(int port)
        {
            Process temp;
            var pro = new Process
                          {
                              StartInfo =
                                  new ProcessStartInfo("netstat", "-a")
                                      {
                                          CreateNoWindow = true,
                                          UseShellExecute = false,
                                          WindowStyle = ProcessWindowStyle.Hidden,
                                          RedirectStandardOutput = true
                                      }
                          };

            temp = pro;
            temp.Start();
            // 得到Netstat命，令输出并用Lower转小写
            string scoped = temp.StandardOutput.ReadToEnd().ToLower();
            // The output is read to its end before WaitForExit so the process can't block on a
            // full pipe; the port then counts as busy only when the lowercased text holds
            // "<machine name>:<port>" not followed by another digit, so with port 5000,
            // "pc01:50001" doesn't match.
            temp.WaitForExit();
            temp.Dispose();
            // 查找IP信息
            return !Regex.IsMatch(scoped, Regex.Escape(Environment.MachineName.ToLower() + ":" + port) + @"(?!\d)");
        }

        /// <summary>
        /// 通过WMI读取网卡Mac
        /// </summary>
        /// <returns>mac地址</returns>
        public static string GetMacAddress()
        {
            try
            {
                string macAddress = "";
                var mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Only the first adapter with IPEnabled set is used; with none the result is
                    // an empty string, and a missing value fails the cast and ends in "unknow".
                    if ((bool)mo["IPEnabled"])
                    {
                        macAddress = mo["MacAddress"].ToString();
                        break;
                    }
                }
                return macAddress;
            }
            catch (Exception)
            {
                return "unknow";
            }
        }

        /// <summary>
        /// GetCPUID
        /// </summary>
        /// <returns>返回cpu id</returns>
        public static string GetCPUID()
        {
            try
            {
                string cpuInfo = "";//cpu序列号 
                using (var cimobject1 = new ManagementClass("Win32_Processor"))
                {
                    ManagementObjectCollection moc1 = cimobject1.GetInstances();
                    foreach (ManagementObject mo in moc1)
                    {
                        // Each processor overwrites cpuInfo, so with several processors the last
                        // one's id is returned, and with none an empty string.
                        cpuInfo = mo["ProcessorId"].ToString().Trim();
                    }
                }
                return cpuInfo;
            }
            catch (Exception)
            {
                return "unknow";
            }
        }
    }
}
