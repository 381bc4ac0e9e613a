/*
 * Static network helpers that list and pick local IP addresses, convert dotted IPv4 text to a
 * number, probe URLs and hosts, and find a free even-numbered port. GetFreePort keeps its position
 * in a static field between calls and relies on TestPortIsFree, which scans netstat output.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Windows;

namespace ExtendCtl.ArcGIS
{
  /// <summary>
  /// 网络访问相关类
  /// </summary>
  public static  class SystemInfoCom
  {
    /// <summary>
    ///   获取本机所有的IP
    /// </summary>
    /// <returns></returns>
    public static string[] GetAllLocalIPAddress()
    {
      var hostName = Dns.GetHostName();
      // Every address resolved for the local host name is returned, IPv4 and IPv6 alike.
      var ipEntry = Dns.GetHostEntry(hostName);
      var result = new ArrayList();
      foreach (var ipAddress in ipEntry.AddressList)
      {
        result.Add(ipAddress.ToString());
      }
      var stringResult = new string[result.Count];
      result.CopyTo(stringResult, 0);
      return stringResult;
    }

    /// <summary>
    /// Last port handed out, shared by all callers and not locked.
    /// </summary>
    private static int freeport = 4998;

    /// <summary>
    ///   获取网络中未被占用的端口号
    /// </summary>
    /// <returns></returns>
    public static int GetFreePort()
    {
      var isFree = false;
      // Each call adds 2 before testing, so ports are even and start at 5000. Once the counter
      // passes 7000 it restarts from 4998, and the loop itself has no upper bound.
      if (freeport > 7000)
        freeport = 4998;
      while (!isFree)
      {
        freeport += 2;
        isFree = TestPortIsFree(freeport);
      }

      return freeport;
    }

    /// <summary>
    ///   获取本机IP
    /// </summary>
    /// <returns></returns>
    public static string GetLocalHostIPAddress()
    {
      var hostName = Dns.GetHostName();
      IPAddress[] addresses = Dns.GetHostAddresses(hostName);

      foreach (IPAddress address in addresses)
      {
        if (address.AddressFamily == AddressFamily.InterNetwork && address.GetAddressBytes().Length == 4)
        {
          return address.ToString();
        }
      }
      // With no IPv4 address, it falls back to the first address of any family, or to loopback
      // text when none resolve.
      return addresses.Length > 0 ? addresses[0].ToString() : "127.0.0.1";
    }

    /// <summary>
    ///   转换IP到整数
    /// </summary>
    /// <returns></returns>
    public static uint IPToNumber(string strIPAddress)
    {
      if (strIPAddress == null)
        return 0;
      var ips = strIPAddress.Split('.');
      if (ips.Length == 4)
      {
        uint ip1 = uint.Parse(ips[0]);
        uint ip2 = uint.Parse(ips[1]);
        uint ip3 = uint.Parse(ips[2]);
        uint ip4 = uint.Parse(ips[3]);
        return ip1*0x100*0x100*0x100 + ip2*0x100*0x100 + ip3*0x100 + ip4;
      }
      return 0;
    }

    /// <summary>
    ///   检查是否可访问网页
    /// </summary>
    /// <returns></returns>
    public static bool IsUrlAccess(string url)
    {
      try
      {
        // HttpWebRequest throws WebException for error status codes, so true means a successful
        // response was received.
        var request = (HttpWebRequest)WebRequest.Create(url);
        using (var response = (HttpWebResponse)request.GetResponse())
        {
          return true;
        }
      }
      catch (WebException)
      {
        return false;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    ///   判断Ip是否可达
    /// </summary>
    /// <returns></returns>
    public static bool PingIpOrDomainName(string strIpOrDName)
    {
      try
      {
        using (var objPingSender = new System.Net.NetworkInformation.Ping())
        {

        var objPinOptions = new System.Net.NetworkInformation.PingOptions {DontFragment = true};

        var data = string.Empty;
        var buffer = System.Text.Encoding.UTF8.GetBytes(data);

        var timeout = 120; // Timeout 时间，单位：毫秒

        // Sends an empty payload with a 120 ms timeout and no fragmentation. Only an IPStatus of
        // Success counts as reachable, and any exception reads as unreachable.
        var reply = objPingSender.Send(strIpOrDName, timeout, buffer, objPinOptions);

        if (reply != null)
        {
          var strInfo = reply.Status.ToString();
          if (strInfo == "Success")
          {
            return true;
          }
        }
        return false;
        }
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    ///   检测端口是否被占用
    /// </summary>
    /// <returns></returns>
    public static bool TestPortIsFree(int port)
    {
      using (var p = new Process
      {
        StartInfo =
        {
          FileName = "netstat",
          Arguments = "-a",
          CreateNoWindow = true,
          UseShellExecute = false,
          WindowStyle = ProcessWindowStyle.Hidden,
          RedirectStandardOutput = true
        }
      })
      {
      p.Start();
      var s = p.StandardOutput.ReadToEnd().ToLower();
      p.WaitForExit();

      // Matches "machinename:port" in lowercased netstat -a output. The lookahead keeps port 5000
      // from matching 50001, and any match means the port is taken.
      return !System.Text.RegularExpressions.Regex.IsMatch(s, System.Text.RegularExpressions.Regex.Escape(Environment.MachineName.ToLower() + ":" + port) + @"(?!\d)");
      }
    }
  }
}
