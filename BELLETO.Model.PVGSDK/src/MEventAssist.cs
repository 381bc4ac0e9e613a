/*
 * Lists the event types the SDK can report, subscribes to and cancels SDK event delivery for a
 * user ID, and turns each raw SDK event into an EventSubArgs raised through EventCallBackEvent.
 * GetEventFilterConditionXML fills EventFilterDic from an XML file, and OnEvent reads that
 * dictionary. While the dictionary is empty, every event that passes the other checks is
 * forwarded. The callback delegate is created on the first SubscribeControl call and reused after
 * that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MEventAssist : MIEventAssist
    {
        /// <summary>
        /// Holding the delegate in a field keeps it referenced for as long as this instance lives,
        /// so native code can keep calling it after SubscribeControl returns.
        /// </summary>
        private NP_NetSDK.CallBack_OnEvent _subEventCallBack;
        /// <summary>
        /// Keys are event type numbers read from the filter file, and each value is true, so only
        /// whether a key is present matters. Nothing in this class removes entries, so loading
        /// several filter files merges their types.
        /// </summary>
        private Dictionary<int, bool> EventFilterDic = new Dictionary<int, bool>();


        public List<MEvent> GetEventList()
        {
            // Builds one MEvent for each name in EventTypes. The name is parsed back to its value
            // to get the description and TypeValue, and the group and entity types come from
            // substrings of the name.
            return Enum.GetNames(typeof (EventTypes))
                .Select(eventName => new MEvent
                {
                    EventName =
                        DescriptionCom.GetDescription((EventTypes) Enum.Parse(typeof (EventTypes), eventName)),
                    TypeValue = (int) Enum.Parse(typeof (EventTypes), eventName),
                    EventGroupType = GetGroupType(eventName),
                    ParamEntityType = GetEntityModleTypeStr(eventName)
                }).ToList();
        }

        public bool SubscribeControl(int userId, bool isOpen)
        {
            if (_subEventCallBack == null) _subEventCallBack = OnEvent;
            // When isOpen is true, the event callback is registered with user parameter 0; when
            // false, the subscription for userId is cancelled. Either way the SDK return code
            // decides the result.
            var ret = isOpen ? NP_NetSDK.NP_NET_SubscribeEvent(userId, _subEventCallBack, 0) : NP_NetSDK.NP_NET_CancelEventSubscription(userId);
            return ErrorHelper.TestErrorNum(ret, "");
        }

        public void GetEventFilterConditionXML(string filename)
        {
            var xmlDoc = new XmlDocument();
            // With no resolver, external resources that the file refers to, such as DTDs, are not
            // fetched while it loads.
            xmlDoc.XmlResolver = null;
            // If the file is missing, the method returns without changing the filter dictionary.
            if (!File.Exists(filename)) return;
            xmlDoc.Load(filename);
            // The root element must be ArrayOfMEventFilter. If it is absent, SelectSingleNode
            // returns null and reading ChildNodes throws.
            var xnl = xmlDoc.SelectSingleNode("ArrayOfMEventFilter").ChildNodes;
            var dt = new DataTable();
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Type", typeof(string));
            dt.Columns.Add("GroupType", typeof(string));
            dt.Columns.Add("IsSub", typeof(string));
             
            foreach (XmlNode xn in xnl)
            {
                var dr = dt.NewRow();
                var i = 0;
                // Child elements are copied by position into Name, Type, GroupType and IsSub, so
                // their order in the XML matters. A fifth child overflows the columns, and a
                // non-element child fails the cast.
                foreach (XmlNode childNode in xn)
                {
                    var childElement = (XmlElement) childNode;
                    dr[i] = childElement.InnerText;
                    i++;
                }
                dt.Rows.Add(dr);
            }
            var eventType = string.Empty;
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // Only rows whose trimmed IsSub text is exactly "true" are kept; the comparison is
                // case sensitive, so "True" is skipped.
                if (
                    !dt.Rows[i]["IsSub"].ToString().Trim().Equals("true")) continue;
                eventType = string.Empty;
                //获取NPNetEventType的type的数字
                eventType = dt.Rows[i]["Type"].ToString().Trim();
                // These two steps drop the first two characters and then the last one. For
                // example, "XY105Z" becomes "105Z" and then "105". Text shorter than three
                // characters throws.
                eventType = eventType.Substring(2, eventType.Length - 2);
                eventType = eventType.Substring(0, eventType.Length - 1);
                // The text is parsed as a short and widened to the int key, so text that is not a
                // number throws FormatException. Duplicate types are skipped rather than added
                // twice.
                if (EventFilterDic.ContainsKey(short.Parse(eventType)))
                {
                    continue;
                }
                EventFilterDic.Add(short.Parse(eventType), true);
            }
        }

        /// <summary>
        /// When the filter is non-empty, unlisted events are dropped. Events with no server value
        /// in objInfo are also dropped. The remaining events are mapped to an EventTypes member and
        /// passed on with a normalized object name and time.
        /// </summary>
        private void OnEvent(int userParam, int userHD, string happenTime, string objName, string objInfo, NPNetEventType eventType, int status)
        {
            //如果订阅的事件过滤条件字典有数据，那么只需要反馈字典中的事件
            if (EventFilterDic.Count != 0)
            {
                if (!EventFilterDic.ContainsKey((int)eventType))
                    return;
            }

            var deviceIP = PVGSDKHelper.GetSDKValueByKey(objInfo, "server");
            if (string.IsNullOrEmpty(deviceIP)) return;
            // The lookup value joins "10", the event number and the status as text. For example,
            // event 3 with status 1 gives "1031".
            var typeValue = string.Format("{0}{1}{2}", 10, (int) eventType, status);

            EventTypes type;
            // Enum.TryParse accepts any numeric text, and an undefined value's ToString returns
            // the same digits. Comparing the two therefore keeps only defined EventTypes members.
            if (!Enum.TryParse(typeValue, out type) || type.ToString() == typeValue) return;
            if (Enum.GetName(typeof (NPNetEventType), eventType) == NPNetEventType.NPNET_EVENT_DEVICE_BROKEN.ToString())
                return;
            // For events from a device other than the logged-in host server, "@" and the device IP
            // are appended to the object name, unless the name already contains '@'.
            if (GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP != deviceIP)
            {
                objName = objName.Contains('@') ? objName : string.Format("{0}@{1}", objName, deviceIP);
            }

            // Removes everything from the last '.', so "10:20:30.456" becomes "10:20:30".
            var dotIndex = happenTime.LastIndexOf(".");
            if (dotIndex >= 0) happenTime = happenTime.Remove(dotIndex);

            var args = new EventSubArgs
            {
                UserParam = userParam,
                UserHD = userHD,
                HappenTime = happenTime,
                ObjName = objName,
                ObjInfo = objInfo,
                EventType = (int) eventType,
                Status = status
            };
            if (Enum.GetName(typeof (NPNetEventType), eventType) == NPNetEventType.NPNET_EVENT_VIDEO_BROKEN.ToString())
                args.IsDefaultEvent = true;
            args.TypeValue = (int) type;
            // The description comes from the same composed value that was checked above, so this
            // parse cannot fail.
            args.EventName =
                DescriptionCom.GetDescription((EventTypes) Enum.Parse(typeof (EventTypes), typeValue));
            OnEventCallBackEvent(args);
        }

        private EventGroupTypes GetGroupType(string type)
        {
            // The checks run in order and the first match wins, so a name containing both
            // "System_" and "Alarm_" is grouped as System. A name matching none of them stays
            // Other.
            var groupType = EventGroupTypes.Other;
            if (type.Contains("System_"))
                groupType = EventGroupTypes.System;
            else if (type.Contains("Encoder_"))
                groupType = EventGroupTypes.Encoder;
            else if (type.Contains("Alarm_"))
                groupType = EventGroupTypes.Alarm;
            return groupType;
        }

        /// <summary>
        ///     事件参数实体类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private EntityTypes GetEntityModleTypeStr(string type)
        {
            // Encoder is checked before Alarm, and Alarm before Decoder. A name matching none of
            // them gives Empty.
            var eventParamTypeStr = EntityTypes.Empty;
            if (type.Contains("Encoder_"))
                eventParamTypeStr = EntityTypes.Encoder;
            else if (type.Contains("Alarm_"))
                eventParamTypeStr = EntityTypes.AlarmOut;
            else if (type.Contains("Decoder_"))
                eventParamTypeStr = EntityTypes.Decoder;
            return eventParamTypeStr;
        }

        /// <summary>
        ///     事件上传
        /// </summary>
        public event EventSubHandler EventCallBackEvent;

        protected void OnEventCallBackEvent(EventSubArgs args)
        {
            if (EventCallBackEvent != null) EventCallBackEvent(args);
        }
    }
}
