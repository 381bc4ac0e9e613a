/*
 * Declares the WCF service contract for controlling a TV-wall decoder through a JSON REST
 * endpoint. It lets callers read screen cell counts, versions, network adapters and screen data,
 * and send video, gate, screen, OSD, reboot and network commands. Each operation's UriTemplate and
 * OperationContract name equal its method name. Every operation uses WebInvoke, so calls are HTTP
 * POST unless a Method is set. Request bodies are wrapped: clients send one JSON object whose
 * member names must match the C# parameter names, and results come back bare.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using Calrolia.DecoderService.Commands;
using Calrolia.DecoderService.GenericObject;
using Calrolia.Common;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// wcf client for rest service user
    /// </summary>
    [ServiceContract(Name = "ITvWallControlEx")]
    public interface ITvWallControlEx
    {
        /// <summary>
        /// Because the request is wrapped, a call sends a body such as {"screenIndex": 0}. Renaming
        /// the parameter changes the key that clients must send. The int result is written as a
        /// bare JSON number.
        /// </summary>
        [WebInvoke(UriTemplate = "GetScreenCells", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "GetScreenCells")]
        int GetScreenCells(int screenIndex);

        /// <summary>
        /// Uses the same request shape as GetScreenCells, so the same body can be sent to both
        /// operations.
        /// </summary>
        [WebInvoke(UriTemplate = "GetScreenMaxCells", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "GetScreenMaxCells")]
        int GetScreenMaxCells(int screenIndex);

        /// <summary>
        /// Has no parameters. The string result is returned as a bare JSON string.
        /// </summary>
        [WebInvoke(UriTemplate = "GetVersion", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "GetVersion")]
        String GetVersion();

        [WebInvoke(UriTemplate = "GetSDKVersion", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "GetSDKVersion")]
        String GetSDKVersion();

        
        /// <summary>
        /// A void operation that is not marked one-way. The client still waits for the HTTP reply
        /// and sees any fault the implementation raises. The body key is "video".
        /// </summary>
        [WebInvoke(UriTemplate = "ExecuteVideoCellCmd", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "ExecuteVideoCellCmd")]
        void ExecuteVideoCellCmd(VideoCell video);

        /// <summary>
        /// The command object travels under the key "rmpGate".
        /// </summary>
        [WebInvoke(UriTemplate = "ExecuteRmpGateCellCmd", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "ExecuteRmpGateCellCmd")]
        void ExecuteRmpGateCellCmd(RmpGateCell rmpGate);

        [WebInvoke(UriTemplate = "ExecuteScreenCmd", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "ExecuteScreenCmd")]
        void ExecuteScreenCmd(Screen screen);

        /// <summary>
        /// Sets POST explicitly, which is what the other operations already get by default.
        /// </summary>
        [WebInvoke(Method = "POST",UriTemplate = "GetDecoderScreenCount", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "GetDecoderScreenCount")]
        int GetDecoderScreenCount();

        /// <summary>
        /// Takes no parameters, so the request carries nothing that identifies a screen or cell.
        /// </summary>
        [WebInvoke(UriTemplate = "ExecuteRebootCmd", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "ExecuteRebootCmd")]
        void ExecuteRebootCmd();

        /// <summary>
        /// All four values travel as strings under the keys macAddress, ipAddress, subNetMask and
        /// gateWay. The contract itself does no format checks on them.
        /// </summary>
        [WebInvoke(UriTemplate = "ModifyNetWork", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "ModifyNetWork")]
        void ModifyNetWork(string macAddress, string ipAddress, string subNetMask, string gateWay);

        [WebInvoke(UriTemplate = "GetNetWorkAdapter", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "GetNetWorkAdapter")]
        List<NetWorkAdapterInfo> GetNetWorkAdapter();

        /// <summary>
        /// The indexes are sent as a JSON array under the key "screenIndexList", for example
        /// {"screenIndexList": [0, 2]}.
        /// </summary>
        [WebInvoke(UriTemplate = "GetScreenInfoList", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "GetScreenInfoList")]
        List<ScreenInfo> GetScreenInfoList(List<Int32> screenIndexList);

        /// <summary>
        /// Takes the same screenIndexList body as GetScreenInfoList but returns ScreenObjectData
        /// items instead.
        /// </summary>
        [WebInvoke(UriTemplate = "GetScreenObjectDataList", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "GetScreenObjectDataList")]
        List<ScreenObjectData> GetScreenObjectDataList(List<Int32> screenIndexList);

        [WebInvoke(UriTemplate = "TestConnection", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "TestConnection")]
        bool TestConnection();

        /// <summary>
        /// The wrapped keys follow the parameter names as spelled, including "screenIdex". With the
        /// default WCF JSON serializer, serverType is sent as the enum's underlying number.
        /// </summary>
        [WebInvoke(UriTemplate = "IsExistsByObjectChannel", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "IsExistsByObjectChannel")]
        bool IsExistsByObjectChannel(CellObjectData.SourceServerType serverType, int screenIdex, String serverIp, int serverPort, String channelName);

        /// <summary>
        /// Same check as IsExistsByObjectChannel, but with no screen index in the request.
        /// </summary>
        [WebInvoke(UriTemplate = "IsExistsByObjectChannelEx", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "IsExistsByObjectChannelEx")]
        bool IsExistsByObjectChannelEx(CellObjectData.SourceServerType serverType, String serverIp, int serverPort, String channelName);

        /// <summary>
        /// The OSD settings object travels under the key "setVideoOsd".
        /// </summary>
        [WebInvoke(UriTemplate = "ExecuteVideoOsdCmd", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "ExecuteVideoOsdCmd")]
        void ExecuteVideoOsdCmd(SetVideoOSD setVideoOsd);

        /// <summary>
        /// Takes its single argument under the key "obj", typed only as object.
        /// </summary>
        [WebInvoke(UriTemplate = "ExecuteCmd_test", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract(Name = "ExecuteCmd_test")]
        void ExecuteCmd_test(object obj);
    }

}
