/*
 * Static helpers that query the local machine and network: its IP addresses, a dotted IPv4 string
 * as a number, a free even TCP port found by scanning netstat output, ping and HTTP reachability
 * checks, and the MAC address and processor id read through WMI. GetFreePort keeps its position in
 * the shared static freeport field between calls and asks TestPortIsFree about each candidate. The
 * ping, URL and WMI methods pass caught exceptions to GlobalManager.ThrowException, followed by a
 * return of false or "unknow".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Diagnostics;
using System.Net.Sockets;
using System.Management;

namespace BELLETO.Model.Common
{
    public static class SystemInfoCom
    {
        /// <summary>
        /// Starts at 4998 and only ever moves by 2, so every port handed out is even; the first
        /// call returns 5000.
        /// </summary>
        private static int freeport = 4998;//由于是用的两个服务端口，所以都用偶数
        public static string GetLocalHostIPAddress()
        {
            string name = Dns.GetHostName();
            IPAddress[] addresses = Dns.GetHostAddresses(name);
            foreach (IPAddress ip in addresses)
            {
                // Takes the first IPv4 address in DNS order; with none, it falls back to the first
                // address of any family, or to loopback when the host has no addresses.
                if (ip.AddressFamily == AddressFamily.InterNetwork && ip.GetAddressBytes().Length == 4)
                {
                    return ip.ToString();
                }
            }
            if (addresses.Length > 0) return addresses[0].ToString(); else return "127.0.0.1";
        }

        public static string[] GetAllLocalIPAddress()
        {
            string name = Dns.GetHostName();
            IPHostEntry loHostEntry = Dns.GetHostEntry(name);
            System.Collections.ArrayList foundIPs = new System.Collections.ArrayList();

            foreach (IPAddress loIPAddress in loHostEntry.AddressList)
            {
                foundIPs.Add(loIPAddress.ToString());
            }

            string[] iplist = new string[foundIPs.Count];
            foundIPs.CopyTo(iplist, 0);
            return iplist;
        }

        /// <summary>
        /// Null input or a string without exactly four dot-separated parts gives 0, while a
        /// non-numeric part makes uint.Parse throw.
        /// </summary>
        public static uint IPToNumber(string strIPAddress)//IP地址级联成数字
        {
            if (strIPAddress == null)
                return 0;
            var values = strIPAddress.Split('.');
            if (values.Length == 4)
            {
                uint a = uint.Parse(values[0]);
                uint b = uint.Parse(values[1]);
                uint c = uint.Parse(values[2]);
                uint d = uint.Parse(values[3]);
                return a * 256 * 256 * 256 + b * 256 * 256 + c * 256 + d;
            }
            else
            {
                return 0;
            }
        }
        public static int GetFreePort()
        {
            bool istest = false;
            // Past 7000 the counter resets to 4998, so the next candidate checked is 5000 again.
            if (freeport > 7000) freeport = 4998;
            // Starts one netstat process per candidate and stops only when a port tests free, so
            // this loop has no other exit.
            while (!istest)
            {
                freeport += 2;
                istest = TestPortIsFree(freeport);
            }
            return freeport;
        }
        public static bool TestPortIsFree(int port)
        {//注意即将侦听的端口不能有任何有关的socket正在LISTEN
            //netstat命令用于显示与IP、TCP、UDP和ICMP协议相关的统计数据，一般用于检验本机各端口的网络连接情况
            var process = new Process
            {
                StartInfo = new ProcessStartInfo("netstat", "-a")
                {
                    CreateNoWindow = true, //不创建窗口
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden, //隐藏窗口
                    RedirectStandardOutput = true //获取读取标准输出流
                }
            };
            using (process)
            {
                process.Start();
                // The output is read to the end before WaitForExit, so the child cannot block on a
                // full output pipe while this thread waits.
                string netstat = process.StandardOutput.ReadToEnd().ToLower();
                process.WaitForExit();
                // Looks for "machinename:port" in the lowercased output; the (?!\d) lookahead
                // keeps port 5000 from matching an entry for 50001. Only entries written with the
                // machine name are detected.
                return !System.Text.RegularExpressions.Regex.IsMatch(netstat, System.Text.RegularExpressions.Regex.Escape(string.Concat(Environment.MachineName.ToLower(), ":", port)) + @"(?!\d)");
            }
        }
        /// <summary>
        /// 判断ip地址是否可用
        /// </summary>
        public static bool PingIpOrDomainName(string strIpOrDName)
        {
            try
            {
                PingOptions options = new PingOptions();
                options.DontFragment = true;
                string data = "";
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                // Timeout is in milliseconds, so a host that takes longer than 120 ms to answer
                // counts as unreachable.
                int timeout = 120;
                PingReply reply;
                using (Ping pingSender = new Ping())
                    reply = pingSender.Send(strIpOrDName, timeout, buffer, options);

                if (reply != null)
                {
                    string status = reply.Status.ToString();
                    // Only the Success status counts; any other status, such as a timeout, returns
                    // false.
                    if (status == "Success")
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                GlobalManager.ThrowException(ex);
                return false;
            }
        }

        public static bool IsUrlAccess(string url)
        {

            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                // Any response that arrives without an exception counts as reachable; GetResponse
                // throws WebException for error status codes, which lands in the catch below.
                using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                    return true;
            }
            catch (WebException ex)
            {
                GlobalManager.ThrowException(ex);
                return false;
            }
            catch (Exception ex)
            {
                GlobalManager.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取机器的MAC网卡地址
        /// </summary>
        public static string GetMacAddress()
        {
            try
            {
                string mac = "";
                using (ManagementClass manager = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                using (ManagementObjectCollection moc2 = manager.GetInstances())
                {
                    foreach (var managementObject in moc2)
                    {
                        // Takes the first adapter with IP enabled; with none, the empty string is
                        // returned.
                        if ((bool)managementObject["IPEnabled"])
                        {
                            mac = managementObject["MacAddress"].ToString();
                            break;
                        }
                    }
                    return mac;
                }
            }
            catch (Exception ex)
            {
                GlobalManager.ThrowException(ex);
                return "unknow";
            }
        }
        /// <summary>
        /// 获取机器的处理器Id
        /// </summary>
        public static string GetCPUID()
        {
            try
            {
                using (ManagementClass mc = new ManagementClass("Win32_Processor"))
                {
                    ManagementObjectCollection moc = mc.GetInstances();
                    string cpuId = "";
                    foreach (var mo in moc)
                    {
                        // Each processor overwrites the value, so on a machine with several
                        // processors the last one's id is returned, and the empty string when
                        // there are none.
                        cpuId = mo["ProcessorId"].ToString().Trim();
                    }
                    return cpuId;
                }
            }
            catch (Exception ex)
            {
                GlobalManager.ThrowException(ex);
                return "unknow";
            }
        }
    }
}
