/*
 * Builds the JSON body of an AddStream request that puts a video source into one screen window,
 * picking the field set and numeric type code from the StreamType given at construction. The
 * constructor stores that type first, then serializes the arguments once into _cmdString.
 * ExCommand later sends that string by POST through the base class and deserializes the reply into
 * AddStreamRelay. Every variant reads screen from param[0] and window from param[1]; what the
 * later positions mean depends on the type.
 */
using BELLETO.Model.ISDK;
using System.Runtime.Serialization.Json;
using BELLETO.Model.Common;
using System.Windows;

namespace BELLETO.Model.WELSANIX
{
    public class AddStreamCommand : CommandBase<AddStreamRelay>
    {
        /// <summary>
        /// Set once in the constructor; chooses which payload shape GenerationJsonString emits.
        /// </summary>
        private readonly StreamType _sType;

        public AddStreamCommand(StreamType sType, params object[] infos)
            : base(true)
        {
            // Must come before the next line, because GenerationJsonString switches on _sType.
            _sType = sType;
            _cmdString = GenerationJsonString(infos);
        }

        public override AddStreamRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }

        protected override string GenerationJsonString(params object[] param)
        {
            string info = string.Empty;
            // A type with no case falls to default and leaves info empty, so _cmdString becomes an
            // empty string.
            switch (_sType)
            {
                case StreamType.DECORD:
                    // Layout: param[2] is the url, and the type code is fixed at 1.
                    var cmdNormal = new { AddStream = new { screen = param[0], window = param[1], type = 1, url = param[2] } };
                    info = GenerationJsonString(cmdNormal);
                    break;

                case StreamType.RTSP:
                case StreamType.RTMP:
                case StreamType.DECORD_PLUS:
                case StreamType.RTSPTRANS:
                    // Code 2 is the plain RTSP value; RTMP, DECORD_PLUS and RTSPTRANS override it
                    // below to 3, 8 and 10.
                    int rtspType = 2;
                    if (_sType == StreamType.RTMP)
                    {
                        rtspType = 3;
                    }
                    if (_sType == StreamType.DECORD_PLUS)
                    {
                        rtspType = 8;
                    }
                    if (_sType == StreamType.RTSPTRANS)
                    {
                        rtspType = 10;
                    }

                    // Positions: 2 ip, 3 port, 4 username, 5 password, 6 title, 7 timeout, 8 url,
                    // so at least nine arguments are needed or indexing throws
                    // IndexOutOfRangeException.
                    var cmdRtsp = new { AddStream = new { ip = param[2], port = param[3], username = param[4], password = param[5], url = param[8], timeout = param[7], title = param[6], type = rtspType, screen = param[0], window = param[1] } };
                    info = GenerationJsonString(cmdRtsp);
                    break;

                case StreamType.DAHUA:
                case StreamType.HANWHA:
                case StreamType.ONVIF:
                    // DAHUA keeps 4, HANWHA becomes 5 and ONVIF 11.
                    int hikType = 4;
                    if (_sType == StreamType.HANWHA)
                    {
                        hikType = 5;
                    }
                    if (_sType == StreamType.ONVIF)
                    {
                        hikType = 11;
                    }

                    // Same positions 2 to 7 as the RTSP case, but 8 is channel, 9 substream and 10
                    // interval, so eleven arguments are required.
                    var cmdHik = new { AddStream = new { ip = param[2], port = param[3], username = param[4], password = param[5], channel = param[8], substream = param[9], interval = param[10], timeout = param[7], title = param[6], type = hikType, screen = param[0], window = param[1] } };
                    info = GenerationJsonString(cmdHik);

                    break;

                case StreamType.AJA:
                    // Short layout: param[2] is device, param[3] is title, and the type code is 6.
                    var cmdAJA = new { AddStream = new { type = 6, screen = param[0], window = param[1], device = param[2], title = param[3] } };
                    info = GenerationJsonString(cmdAJA);
                    break;

                case StreamType.BMD:
                    // Same shape as AJA, except param[2] goes out as channel and the code is 7.
                    var cmdBMD = new { AddStream = new { type = 7, screen = param[0], window = param[1], channel = param[2], title = param[3] } };
                    info = GenerationJsonString(cmdBMD);
                    break;

                case StreamType.QT:
                    // Like the DAHUA layout but with a time range: 8 channel, 9 begintime, 10
                    // endtime, 11 interval, so twelve arguments are needed.
                    var cmdQT = new { AddStream = new { ip = param[2], port = param[3], username = param[4], password = param[5], channel = param[8], begintime = param[9], endtime = param[10], interval = param[11], timeout = param[7], title = param[6], type = 9, screen = param[0], window = param[1] } };
                    info = GenerationJsonString(cmdQT);
                    break;

                // 平台的实时流与录像流(MVideoScreen.OpenEncoder / OpenServerRecord)：type取StreamType的值，解码器以此列出，MMDChannel据此解析
                case StreamType.PVG6_7:
                    // substream is sent as text, so param[7] must be non-null or ToString throws
                    // NullReferenceException.
                    var cmdPVG = new { AddStream = new { ip = param[2], port = param[3], username = param[4], password = param[5], channel = param[6], substream = param[7].ToString(), title = param[8], type = (int)_sType, screen = param[0], window = param[1] } };
                    info = GenerationJsonString(cmdPVG);
                    break;

                case StreamType.PVG6_7_RECORD:
                    // Matches the live case up to 7; from 8 on come begintime, endtime, title at
                    // 10 and vodtype at 11, so twelve arguments are needed.
                    var cmdPVGRecord = new { AddStream = new { ip = param[2], port = param[3], username = param[4], password = param[5], channel = param[6], substream = param[7].ToString(), begintime = param[8], endtime = param[9], title = param[10], vodtype = param[11], type = (int)_sType, screen = param[0], window = param[1] } };
                    info = GenerationJsonString(cmdPVGRecord);
                    break;

                default:
                    break;
            }



            return info;
        }


    }
}
