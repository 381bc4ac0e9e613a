/*
 * Reply for ListStreamStatus: one entry per window with integer status, speed and scan, attime as
 * text and postime as a 64-bit number. GetChannelStreamStatus filters the entries by screen.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Linq;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    public class ListStreamStatusRInfo : RInfoBase
    {
        public int screen { get; set; }

        public int window { get; set; }

        public int status { get; set; }

        public int speed { get; set; }

        public string attime { get; set; }

        public long postime { get; set; }

        public int scan { get; set; }

    }

    public class ListStreamStatusRelay : RelayBase
    {
        public ListStreamStatusRInfo[] ListStreamStatus { get; set; }

        public List<ListStreamStatusRInfo> GetChannelStreamStatus(int channelID)
        {
            // Same contract as GetChannelStream: a null array throws, and no match yields an empty
            // list.
            var tempListStreamStatus = ListStreamStatus.ToList();
            return tempListStreamStatus.FindAll(x => x.screen == channelID);
        }
    }
}
