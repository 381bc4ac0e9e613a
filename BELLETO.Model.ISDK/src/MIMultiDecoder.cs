/*
 * Multi-decoder settings: address, port, credentials, channel count, a read-only type and a
 * channel list. CreateMDChannel makes a channel by id, and ConnectMultiDecoder reports whether the
 * connection succeeded.
 */
using System.Collections.Generic;

namespace BELLETO.Model.ISDK
{
    public interface MIMultiDecoder
    {
        string IPAddress { get; set; }
        int Port { get; set; }
        string UserName{get;set;}
        string Password { get; set; }
        int ChannelCount { get; set; }
        string MultiDecoderType { get; }
        List<MIMDChannel> MDChannels { get; }

        MIMDChannel CreateMDChannel(int channelID);

        bool ConnectMultiDecoder();
    }
}
