/*
 * Reply for ListStream: each ListStreamRInfo carries the fields an AddStream request can send,
 * such as address, credentials, channel, time range and title, plus its screen and window.
 * GetChannelStream selects the entries of one screen.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Linq;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    public class ListStreamRInfo : RInfoBase
    {
        public int screen { get; set; }

        public int window { get; set; }

        public string stream { get; set; }

        public string url { get; set; }

        public int timeout { get; set; }

        public string ip { get; set; }

        public int port { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public string channel { get; set; }

        public string substream { get; set; }

        public string title { get; set; }

        public string begintime { get; set; }

        public string endtime { get; set; }

        public string group { get; set; }

        public int interval { get; set; }
    }

    public class ListStreamRelay : RelayBase
    {
        public ListStreamRInfo[] ListStream { get; set; }

        public List<ListStreamRInfo> GetChannelStream(int channelID)
        {
            // ListStream must be non-null here, since ToList throws ArgumentNullException on null;
            // FindAll then returns a new list, empty when nothing matches.
            var tempListStream = ListStream.ToList();
            // channelID is compared with screen, so 2 keeps every entry on screen 2, whatever its
            // window.
            return tempListStream.FindAll(x => x.screen == channelID);
        }
    }
}
