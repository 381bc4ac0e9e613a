/*
 * Builds video-share request messages and sends them over UDP to checked superior nodes, and runs
 * a background listener that passes incoming messages to checked lower nodes whose time window
 * matches now. SendMessage serializes a Message to the signaling XML file, reloads and tidies it,
 * then adds a 16-byte header built by assemblyHead before sending each datagram. StartReceive runs
 * Receive on its own thread, which owns _udpClient until Dispose closes it. The header sequence
 * counter is shared by every send from one instance.
 */
namespace BELLETO.Model.VideoShare
{
    using BELLETO.Model.Common;
    using BELLETO.Model.Data;
    using BELLETO.Model.ISDK;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Xml;

    public class MSignalingControl : IDisposable
    {
        /// <summary>
        /// Path of the XML file that SendMessage serializes into and reads back before sending.
        /// </summary>
        private readonly string _senderSignFile;
        /// <summary>
        /// Incremented before each header is built, so the first header sent carries 1.
        /// </summary>
        private int SequenceNum = 0;

        public MSignalingControl()
        {
            this._senderSignFile = AppDomain.CurrentDomain.BaseDirectory + @"ConfigSave\Signaling.xml";
        }

        /// <summary>
        /// Writes a VIDEOSHARE_REQ template with empty Params children, using the same element
        /// layout that SendMessage serializes.
        /// </summary>
        private void CreateSignalingXML()
        {
            XmlTextWriter writer = new XmlTextWriter(this._senderSignFile, Encoding.UTF8)
            {
                Formatting = Formatting.Indented
            };
            writer.WriteStartDocument();
            writer.WriteStartElement("Message");
            writer.WriteElementString("Command", "VIDEOSHARE_REQ");
            writer.WriteStartElement("Params");
            writer.WriteElementString("DeviceID", "");
            writer.WriteElementString("Name", "");
            writer.WriteElementString("ParentID", "");
            writer.WriteElementString("ParentName", "");
            writer.WriteElementString("ShareTime", "");
            writer.WriteElementString("LocalIPAddress", "");
            writer.WriteElementString("LocalUserName", "");
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
        }

        private Thread thread = null;
        /// <summary>
        /// Any earlier listener thread is aborted first, so each instance runs at most one Receive
        /// loop. The node list is filtered once when the thread starts, so call this again to pick
        /// up a changed list.
        /// </summary>
        public void StartReceive(List<MNodeInfo> needSender)
        {
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
            thread = new Thread(new ParameterizedThreadStart(Receive))
            {
                IsBackground = true
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Priority = ThreadPriority.Highest;
            thread.Start(needSender);
        }

        /// <summary>
        /// Does nothing unless obj is an MIEntity whose device code is exactly 20 characters long.
        /// </summary>
        public void SendMessage(object obj, List<MNodeInfo> needSender)
        {
            if (obj is MIEntity)
            {
                MIEntity entity = obj as MIEntity;
                Message message = new Message
                {
                    Command = "VIDEOSHARE_REQ"
                };

                // The device code is the last '/'-separated segment of ObjName; for example
                // "a/b/12345678901234567890" gives "12345678901234567890", whose first four
                // characters, "1234", become ParentID.
                string[] nameArrary = entity.ObjName.Split('/');
                string deviceCode = nameArrary[nameArrary.Length - 1];
                message.Params.DeviceID = deviceCode;

                if (deviceCode.Length != 20) return;

                message.Params.Name = entity.Name;
                message.Params.ParentID = deviceCode.Substring(0, 4);
                // ParentName is a fixed literal and is not derived from the entity.
                message.Params.ParentName = "石家庄市";
                message.Params.ShareTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                message.Params.LocalIPAddress = SystemInfoCom.GetLocalHostIPAddress();
                message.Params.LocalUserName = GlobalSDKData.EntityA.HostServer.LoginInfo.UserName;


                // The message goes through the file on disk, so _senderSignFile must be writable.
                // It is then reloaded to rewrite the XML declaration and remove the root
                // attributes that the serializer adds.
                SerializeCom.XmlSerialize(_senderSignFile, message);
                XmlDocument xmlDoc = XmlHelper.xmlDoc(_senderSignFile);
                xmlDoc.FirstChild.Value = "version=\"1.0\" encoding=\"UTF-8\"";
                xmlDoc["Message"].Attributes.RemoveAll();
                // Also saves a copy of the tidied XML to a path relative to the current directory.
                xmlDoc.Save("./aaa.xml");
                var xml = xmlDoc.InnerXml;
                // Only nodes that are both Superior and checked receive the message.
                List<MNodeInfo> sender = needSender.FindAll(x => x.Type == NodeType.Superior && x.IsCheck);
                // Port 0 lets the system pick a local port; this one socket sends to every target
                // and is closed in the finally block even if parsing or sending throws.
                UdpClient udpc = new UdpClient(0);
                try
                {
                    foreach (MNodeInfo item in sender)
                    {
                        string ip = item.Ip.Substring(0, item.Ip.IndexOf(":"));
                        var port = int.Parse(item.Ip.Substring(item.Ip.IndexOf(":") + 1, item.Ip.Length - item.Ip.IndexOf(":") - 1));
                        var dgram = Encoding.UTF8.GetBytes(xml);  //消息被转换成Byte类型的数组
                        var ipAddress = IPAddress.Parse(ip);
                        IPEndPoint endPoint = new IPEndPoint(ipAddress, port);   //初始化一个远程地址：使用一个IP地址和端口号

                        // This one-byte placeholder is replaced through ref by the finished
                        // 16-byte header.
                        byte[] byts = new byte[1];
                        headConstruct headC = assemblyHead(dgram.Length,ref byts);

                        var _send = MergerArray(byts, dgram);

                        var bts = udpc.Send(_send, _send.Length, endPoint);   //把定义好的数据，发送
                        Trace.WriteLine(bts);
                    }
                }
                finally
                {
                    udpc.Close();
                }
            }
        }

        /// <summary>
        /// Builds the header by appending each field to byts and then dropping the leading
        /// placeholder byte. The layout is 4 flag bytes, a 4-byte total length, a 4-byte sequence,
        /// a version byte of 1, an encryption byte of 0 and 2 reserved zero bytes, which makes 16
        /// bytes.
        /// </summary>
        private headConstruct assemblyHead(int xmlLength,ref byte[] byts)
        {
            headConstruct headConstruct = default(headConstruct);
            char[] headFlagChars = new char[] { 'H', 'B', 'S', '$' };
            int length = xmlLength + 16;
            // These bytes are the ASCII codes of the characters in headFlagChars.
            headConstruct.HeardFlag = new byte[] { 72, 66, 83, 36 };
            byts = MergerArray(byts, headConstruct.HeardFlag);

            // The length counts the header as well as the body, in network byte order; a 200-byte
            // XML body gives 216, sent as 00 00 00 D8.
            headConstruct.Length = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(length));
            byts = MergerArray(byts, headConstruct.Length);
            headConstruct.Sequence = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(++SequenceNum));
            byts = MergerArray(byts, headConstruct.Sequence);
            byte[] bts = new byte[1];
            bts[0] = 1;
            headConstruct.var = bts;
            byts = MergerArray(byts, headConstruct.var);

            bts = new byte[1];
            headConstruct.Enc = bts;
            byts = MergerArray(byts, headConstruct.Enc);

            bts = new byte[2];
            headConstruct.Rec = bts;
            byts = MergerArray(byts, headConstruct.Rec);

            // Skip(1) removes the zero placeholder the caller passed in, so only the 16 header
            // bytes remain.
            byts = byts.Skip(1).Take(16).ToArray();
            return headConstruct;
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="needReceive"></param>
        private void Receive(Object needReceive)
        {
            // The listening port comes from the LocalPort parameter, with 11119 as the default.
            int receivePort = int.Parse(GlobalManager.ParamM["LocalPort", "11119"]);

            try
            {
                if (_udpClient != null)
                {
                    _udpClient.Client.Close(0);
                    _udpClient.Close();
                    _udpClient = null;
                }
                _udpClient = new UdpClient(receivePort);
            }
            catch
            {
                // If binding fails, it waits 100 ms and tries once more; if the second attempt
                // also fails, the thread ends without listening.
                Thread.Sleep(100);
                try
                {
                    if (_udpClient != null)
                    {
                        _udpClient.Close();
                        _udpClient = null;
                    }
                    _udpClient = new UdpClient(receivePort);
                }
                catch
                {
                    return;
                }

            }

            var nodeList = needReceive as List<MNodeInfo>;
            // Only Lower nodes that are checked are notified.
            List<MNodeInfo> receiver = nodeList.FindAll(x => x.Type == NodeType.Lower && x.IsCheck);
            IPEndPoint remoteEP = null;
            UdpClient client = _udpClient;
            if (client == null)
            {
                return;
            }
            while (true)
            {
                try
                {
                    var receivedata = client.Receive(ref remoteEP);  //关键，在udp网络通信
                    // Datagrams too short to hold the 16-byte header are dropped.
                    if (receivedata == null || receivedata.Length < 16)
                    {
                        continue;
                    }
                    byte[] heardData = receivedata.Skip(0).Take(16).ToArray();

                    NetToHostOrder(heardData);

                    // The payload is everything after the header, decoded as UTF-8 XML text.
                    var retMsg = Encoding.UTF8.GetString(receivedata, 16, (receivedata.Length - 16));

                    foreach (MNodeInfo item in receiver)
                    {
                        try
                        {
                            if (ValidateTimeCondition(item.DateTimeA))
                            {
                                // Each node is handled on its own, so an exception from one
                                // handler is traced and does not stop the other nodes or the loop.
                                ReceiveAction?.Invoke(retMsg, item);
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex);
                        }
                    }
                }
                catch (SocketException)
                {
                    // A socket error or a closed client, for example after Dispose, ends the loop
                    // and the thread.
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                finally
                {
                    // Cleared so that each Receive call fills in a new sender endpoint.
                    remoteEP = null;
                }
            }
        }

        /// <summary>
        /// Returns true at once for ByEveryTime. Otherwise it compares times of day as seconds
        /// since midnight, then applies any day rule.
        /// </summary>
        private bool ValidateTimeCondition(MDateTimeAssist dateTimeA)
        {
            if (dateTimeA.DateUnitType != DateUnitTypes.ByEveryTime)
            {
                DateTime beginTime = DateTime.Parse(DateTime.Parse(dateTimeA.BeginTime).ToLongTimeString());
                DateTime endTime = DateTime.Parse(DateTime.Parse(dateTimeA.EndTime).ToLongTimeString());

                // For example, a window from 08:00:00 to 18:00:00 gives begin 28800 and end 64800,
                // so a current time of 12:00:00 (43200) passes and 07:59:59 (28799) fails.
                int begin = beginTime.Hour * 3600 + beginTime.Minute * 60 + beginTime.Second;
                int cur = (DateTime.Now.Hour) * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
                int end = endTime.Hour * 3600 + endTime.Minute * 60 + endTime.Second;

                if (begin - cur > 0 || end - cur < 0) return false;

                // ByOneDay also requires today's date, and ByWeekDay requires today to be one of
                // the chosen weekdays.
                if (dateTimeA.DateUnitType == DateUnitTypes.ByOneDay)
                {
                    if (dateTimeA.OneDayA.OneDay.ToShortDateString() != DateTime.Now.ToShortDateString()) return false;
                }
                else if (dateTimeA.DateUnitType == DateUnitTypes.ByWeekDay)
                {
                    if (!dateTimeA.WeekDayA.CheckHitDay(DateTime.Now)) return false;
                }

            }
            return true;
        }

        public event Action<string, MNodeInfo> ReceiveAction;
        private UdpClient _udpClient = null;

        /// <summary>
        /// The socket is closed first so that a Receive blocked in client.Receive throws and leaves
        /// its loop. The thread is then aborted and all subscribers are removed.
        /// </summary>
        public void Dispose()
        {
            if (_udpClient != null)
            {
                _udpClient.Close();
                _udpClient = null;
            }
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
            if (ReceiveAction != null)
            {
                ReceiveAction = null;
            }
        }

        /// <summary>
        /// Returns a new array holding First followed by Second; neither input is changed.
        /// </summary>
        public byte[] MergerArray(byte[] First, byte[] Second)
        {
            byte[] merge = new byte[First.Length + Second.Length];
            First.CopyTo(merge, 0);
            Second.CopyTo(merge, First.Length);
            return merge;
        }

        /// <summary>
        /// Returns at once unless given exactly 16 bytes; otherwise it leaves the array unchanged.
        /// </summary>
        private void NetToHostOrder(byte[] senders)
        {
            if (senders.Length != 16)
            {
                return;
            }
        }
    }//class



    /// <summary>
    /// Holds the six fields of the header in their wire order, 4+4+4+1+1+2 = 16 bytes. assemblyHead
    /// fills each field as a separate array and returns this struct alongside the header bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 16)]   //结构的字段按照它们定义时的顺序在内存中按顺序排列
    struct headConstruct
    {
        public byte[] HeardFlag;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Sequence;
        public byte[] var;
        public byte[] Enc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Rec;
    }//structure


    /// <summary>
    /// The parameters of a message, serialized as child elements of Params in the order of their
    /// properties.
    /// </summary>
    [Serializable]
    public class Params
    {
        private string _DeviceID;
        private string _Name;
        private string _ParentID;
        private string _ParentName;
        private string _ShareTime;
        private string _LocalIPAddress;
        private string _LocalUserName;

        public string DeviceID
        {
            get => _DeviceID;
            set => _DeviceID = value;
        }

        public string Name
        {
            get => _Name;
            set => _Name = value;
        }

        public string ParentID
        {
            get => _ParentID;
            set => _ParentID = value;
        }

        public string ParentName
        {
            get => _ParentName;
            set => _ParentName = value;
        }

        public string ShareTime
        {
            get => _ShareTime;
            set => _ShareTime = value;
        }

        public string LocalIPAddress
        {
            get => _LocalIPAddress;
            set => _LocalIPAddress = value;
        }

        public string LocalUserName
        {
            get => _LocalUserName;
            set => _LocalUserName = value;
        }
    }
}
