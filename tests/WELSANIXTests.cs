/*
 * Checks the decoder command classes by the HTTP request they send and the relay they parse from
 * the answer. Exchange binds an HttpListener to a free local port and serves exactly one request
 * on a background task. It records that request's method, raw URL, body and Cookie header, then
 * replies with the given answer. The command runs synchronously against an MDHttpResponse aimed at
 * that port. Json reuses Exchange to capture only the body of an AddStreamCommand.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.WELSANIX;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BELLETO.Tests
{
    // 008: the commands' JSON as the decoder's HTTP API takes it, and the relays parsed from its answers.
    // A one-request HTTP listener on 127.0.0.1 stands where the decoder is and keeps what it was sent.
    public class WELSANIXTests
    {
        /// <summary>
        /// Returns method, URL, body and cookie in that order. GetContext is called once, so each
        /// command under test must send exactly one request.
        /// </summary>
        private static string[] Exchange(string answer, Action<MDHttpResponse> send, string cookies = "")
        {
            int port = Hosts.FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                string[] seen = null;
                var serve = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var request = context.Request;
                    seen = new[] { request.HttpMethod, request.RawUrl, new StreamReader(request.InputStream).ReadToEnd(), request.Headers["Cookie"] };
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                send(new MDHttpResponse("127.0.0.1", port, cookies));
                // If no request comes within 10 seconds the test fails. Waiting on the task also
                // ensures seen is written before it is returned.
                Assert.True(serve.Wait(10000));
                return seen;
            }
        }

        [Fact]
        public void AStreamIsAddedByPostWithTheDecodersTypeNumberAndTheReplyIsParsed()
        {
            AddStreamRelay relay = null;
            // The cookie string given to MDHttpResponse should reach the request's Cookie header.
            var seen = Exchange("{\"code\":\"0\",\"AddStream\":{\"code\":\"0\",\"msg\":\"ok\"}}", http =>
                relay = new AddStreamCommand(StreamType.ONVIF, 1, 3, "127.0.0.1", 80, "admin", "pw", "gate", "5", "2", "0", "25").ExCommand(http),
                "SESSION=abc");

            Assert.Equal("POST", seen[0]);
            Assert.Equal("/api/", seen[1]);
            Assert.Contains("SESSION=abc", seen[3]);
            var stream = JObject.Parse(seen[2])["AddStream"];
            // ONVIF is sent as type 11. Screen 1 and window 3 come from the second and third
            // constructor arguments.
            Assert.Equal(11, (int)stream["type"]);
            Assert.Equal(1, (int)stream["screen"]);
            Assert.Equal(3, (int)stream["window"]);
            Assert.Equal("gate", (string)stream["title"]);
            Assert.Equal("2", (string)stream["channel"]);
            // "5" and "2" come from the positional strings after the title, as timeout and
            // channel.
            Assert.Equal("5", (string)stream["timeout"]);
            Assert.Equal("0", relay.code);
            Assert.Equal("ok", relay.AddStream.msg);
        }

        [Fact]
        public void EachStreamKindPutsItsParametersUnderTheNamesTheDecoderReads()
        {
            // Each kind takes its own argument list: RTMP ends with the URL, and DECORD takes only
            // the URL after screen and window.
            var rtmp = JObject.Parse(Json(StreamType.RTMP, 0, 1, "127.0.0.1", 1935, "u", "p", "cam", "3", "rtmp://127.0.0.1/live"))["AddStream"];
            Assert.Equal(3, (int)rtmp["type"]);
            Assert.Equal("rtmp://127.0.0.1/live", (string)rtmp["url"]);
            var decord = JObject.Parse(Json(StreamType.DECORD, 0, 1, "udp://127.0.0.1:5000"))["AddStream"];
            Assert.Equal(1, (int)decord["type"]);
            Assert.Equal("udp://127.0.0.1:5000", (string)decord["url"]);
            // The QT kind also carries begin and end times, sent unchanged.
            var record = JObject.Parse(Json(StreamType.QT, 0, 2, "127.0.0.1", 80, "u", "p", "cam", "3", "4", "2020-01-01 08:00:00", "2020-01-01 09:00:00", "1"))["AddStream"];
            Assert.Equal(9, (int)record["type"]);
            Assert.Equal("2020-01-01 08:00:00", (string)record["begintime"]);
            Assert.Equal("2020-01-01 09:00:00", (string)record["endtime"]);
        }

        private static string Json(StreamType type, params object[] infos)
        {
            // The answer is an empty object; only the request body (index 2) is kept.
            return Exchange("{}", http => new AddStreamCommand(type, infos).ExCommand(http))[2];
        }

        [Fact]
        public void ALayoutIsSetByGetWithItsParametersEscapedAndAnUnreadableAnswerGivesNoRelay()
        {
            SetLayoutRelay relay = null;
            var seen = Exchange("{\"code\":\"0\",\"SetLayout\":{\"screen\":1,\"layout\":\"2x2\"}}", http =>
                relay = new SetLayoutCommand("1", "2x2").ExCommand(http));
            Assert.Equal("GET", seen[0]);
            // Unlike AddStream's POST, a layout is sent by GET, with its parameters in the query
            // string.
            Assert.Equal("/api/SetLayout?screen=1&layout=2x2", seen[1]);
            Assert.Equal(1, relay.SetLayout.screen);
            Assert.Equal("2x2", relay.SetLayout.layout);

            seen = Exchange("decoder busy", http => relay = new SetLayoutCommand("a b", "3x3").ExCommand(http));
            // A space in a parameter is escaped as %20, and the non-JSON answer leaves relay null.
            Assert.Equal("/api/SetLayout?screen=a%20b&layout=3x3", seen[1]);
            Assert.Null(relay);
        }

        [Fact]
        public void TheLayoutReplyGivesTheWindowCountOfAChannel()
        {
            GetLayoutRelay relay = null;
            Exchange("{\"code\":\"0\",\"GetLayout\":{\"0\":\"3x3\",\"1\":\"4x4\",\"2\":\"5x5\"}}", http =>
                relay = new GetLayoutCommand().ExCommand(http));
            // A layout "NxM" gives N times M windows: 3x3 is 9 and 4x4 is 16. The 5x5 of channel 2
            // gives -1.
            Assert.Equal(9, relay.GetMaxWindowCountWithChannel(0));
            Assert.Equal(16, relay.GetMaxWindowCountWithChannel(1));
            Assert.Equal(-1, relay.GetMaxWindowCountWithChannel(2));
        }

        [Fact]
        public void ANegativeResultCodeFailsAndLeavesItsMessageForTheScreen()
        {
            // A negative code returns false and stores a message, read back through ErrorMsgCom,
            // that ends with the code in parentheses.
            Assert.False(WELSANIXErrorHelper.TestErrorNum(-208, "开流"));
            Assert.Equal("开流目标流不存在(-208)", ErrorMsgCom.GetErrorResourceStr());
            Assert.False(WELSANIXErrorHelper.TestErrorNum(-1003));
            Assert.Equal("未知错误:(-1003)", ErrorMsgCom.GetErrorResourceStr());
            // A positive code returns true and leaves the message from the previous failure in
            // place.
            Assert.True(WELSANIXErrorHelper.TestErrorNum(3, "开流"));
            Assert.Equal("未知错误:(-1003)", ErrorMsgCom.GetErrorResourceStr());
        }
    }
}
