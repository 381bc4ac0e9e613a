/*
 * Serves the remoting clients of the decoder: ServiceController publishes one shared instance, and
 * each call either queues a command or reads decoder state. The Execute methods hand their
 * argument to TvManager.EnQueueCmd and return without a result, so the client gets no status for
 * the command. Query methods read DecoderInfo.Instance. GetScreenInfoList reduces each screen's
 * data to a ScreenInfo of video cells, while GetScreenObjectDataList returns the data as it is.
 * Reboot requests go through RemoteEvent, and network settings go through the common network
 * adapter helper.
 */
using System;
using Calrolia.Common;
using Calrolia.DecoderService.Commands;
using Calrolia.DecoderService.Manager;
using Calrolia.DecoderService.GenericObject;
using System.Collections.Generic;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// 电视墙控制服务端类，通过Remoting通信
    /// </summary>
    public class TvWallControl: MarshalByRefObject
    {

        /// <summary>
        /// 获取当前解码器通道屏的数量
        /// </summary>
        /// <param name="screenIndex"></param>
        /// <returns></returns>
        public int GetScreenCells(int screenIndex)
        {
            return DecoderInfo.Instance.GetCellCountByScreenIndex(screenIndex);
        }

        /// <summary>
        /// 获取当前解码器最多支持几个显示单元
        /// </summary>
        /// <param name="screenIndex"></param>
        /// <returns></returns>
        public int GetScreenMaxCells(int screenIndex)
        {
            // Returns a fixed 16 whatever screen index is passed.
            return 16;
        }

        /// <summary>
        /// 获取当前解码器处理器程序的版本
        /// </summary>
        /// <returns></returns>
        public string GetVersion()
        {
            return DecoderInfo.Instance.GetVersion();
        }

        /// <summary>
        /// 获取解码器的SDK版本号
        /// </summary>
        /// <returns></returns>
        public string GetSDKVersion()
        {
            return DecoderInfo.Instance.GetSDKVersion();
        }

        /// <summary>
        /// 执行视频显示命令
        /// </summary>
        /// <param name="video"></param>
        public void ExecuteVideoCellCmd(VideoCell video)
        {
            TvManager.EnQueueCmd(video);
        }

        /// <summary>
        /// 执行视频字符叠加命令
        /// </summary>
        /// <param name="setVideoOsd"></param>
        public void ExecuteVideoOsdCmd(SetVideoOSD setVideoOsd)
        {
            TvManager.EnQueueCmd(setVideoOsd);
        }

        /// <summary>
        /// 执行任意命令
        /// </summary>
        /// <param name="obj"></param>
        public void ExecuteCmd_test(object obj)
        {
            // Queues any object with no type check, unlike the typed Execute methods.
            TvManager.EnQueueCmd(obj);
        }

        public void ExecuteRmpGateCellCmd(RmpGateCell rmpGate)
        {
            TvManager.EnQueueCmd(rmpGate);
        }

        /// <summary>
        /// 执行屏幕的显示命令
        /// </summary>
        /// <param name="screen"></param>
        public void ExecuteScreenCmd(Screen screen)
        {
            TvManager.EnQueueCmd(screen);
        }


        /// <summary>
        /// 获取解码器通道屏的数量
        /// </summary>
        /// <returns></returns>
        public int GetDecoderScreenCount()
        {
            return DecoderInfo.Instance.ScreenCount;
        }


        /// <summary>
        /// 远程控制解码器重启
        /// </summary>
        public void ExecuteRebootCmd()
        {
            // Returns once the reboot handlers have been started asynchronously, so the remote
            // caller does not wait for them.
            RemoteEvent.TriggerExecuteRebootCmd();
        }

        /// <summary>
        /// 更改网卡参数
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="ipAddress"></param>
        /// <param name="subNetMask"></param>
        /// <param name="gateWay"></param>
        public void ModifyNetWork(string macAddress,string ipAddress,string subNetMask,string gateWay)
        { 
          Calrolia.Common.ComHelper.NetWorkAdapter.SetNetWorkAdapter(macAddress,ipAddress,subNetMask,gateWay);
        }

        /// <summary>
        /// 获取解码器网卡配置
        /// </summary>
        /// <returns></returns>
        public NetWorkAdapterInfo[] GetNetWorkAdapter()
        { 
            // Copies each entry into a new NetWorkAdapterInfo with the same four values; an empty
            // list gives null, not an empty array.
            List<NetWorkAdapterInfo> infoList = Calrolia.Common.ComHelper.NetWorkAdapter.GetNetWorkAdapter();
            NetWorkAdapterInfo[] infoArray = null;
            if (infoList.Count > 0)
            {
                infoArray = new NetWorkAdapterInfo[infoList.Count];
                for (int i = 0; i < infoList.Count; i++)
                {
                    NetWorkAdapterInfo info = new NetWorkAdapterInfo(infoList[i].MacAddress, infoList[i].IpAddress, infoList[i].SubNetMask, infoList[i].GateWay);
                    infoArray[i] = info;
                }
            }

            return infoArray;
        }


        /// <summary>
        /// 获取显示屏的基本信息
        /// </summary>
        /// <param name="screenIndexList"></param>
        /// <returns></returns>
        public ScreenInfo[] GetScreenInfoList(int[] screenIndexList)
        {
            // A null or empty index list gives null; otherwise the result has one entry per
            // requested index, in the same order.
            if (screenIndexList == null || screenIndexList.Length == 0)
                return null;
            ScreenInfo[] array = new ScreenInfo[screenIndexList.Length];
            for (int i = 0; i < screenIndexList.Length; i++)
            {
                CellObjectData cellObjct = null;
                ScreenObjectData data = DecoderInfo.Instance.GetScreenInfoByScreenIndex(screenIndexList[i]);
                ScreenInfo info = new ScreenInfo();
                info.CellCount = data.CellCount;
                info.IsSingleCell = data.IsSingleCell;
                info.ScreenIndex = data.ScreenIndex;
                info.SingleCellIndex = data.SingleCellIndex;
                if (data.CellObjectDataList != null && data.CellObjectDataList.Count > 0)
                {
                    for (int index = 0; index < data.CellObjectDataList.Count; index++)
                    {
                        cellObjct = data.CellObjectDataList[index];
                        // Cells fed by a gate server are skipped, so only video-source cells
                        // appear in CellInfoList.
                        if (cellObjct.ServerType == CellObjectData.SourceServerType.RmpServer)
                        {
                            continue;
                        }
                        // Called before SetCellLoopPlayVideo so the entry for this cell already
                        // exists when the loop flag is set; a cell index that repeats in the data
                        // updates that same entry.
                        info.SetCellPlayVideo(cellObjct.CellIndex, cellObjct.ServerAddress, cellObjct.ServerPort, cellObjct.ChannelName, cellObjct.Description);
                        info.SetCellLoopPlayVideo(cellObjct.CellIndex, cellObjct.IsLoopPlay);
                    }
                }
                array[i] = info;
            }

            return array;
        }


        /// <summary>
        /// 获取电视墙的显示设备状态
        /// </summary>
        /// <param name="screenIndexList"></param>
        /// <returns></returns>
        public ScreenObjectData[] GetScreenObjectDataList(int[] screenIndexList)
        {
            if (screenIndexList == null || screenIndexList.Length == 0)
                return null;
            ScreenObjectData[] array = new ScreenObjectData[screenIndexList.Length];
            for (int i = 0; i < screenIndexList.Length; i++)
            {
                // Returns the decoder's own ScreenObjectData objects without conversion, one per
                // requested index, in order.
                array[i] = DecoderInfo.Instance.GetScreenInfoByScreenIndex(screenIndexList[i]);
            }
            return array;
        }

        /// <summary>
        /// 测试远程连接
        /// </summary>
        /// <returns></returns>
        public bool TestConnection()
        {
            // Always true; reaching this method at all shows the remoting link works.
            return true;
        }

        /// <summary>
        /// 判断相同通道解码器中是否包含了当前配置的视频源
        /// </summary>
        /// <param name="serverType"></param>
        /// <param name="screenIdex"></param>
        /// <param name="serverIp"></param>
        /// <param name="serverPort"></param>
        /// <param name="channelName"></param>
        /// <returns></returns>
        public bool IsExistsByObjectChannel(CellObjectData.SourceServerType serverType, int screenIdex, string serverIp, int serverPort, string channelName)
        {
            // Unknown is answered true without asking DecoderInfo, so a source of unknown type
            // counts as already present.
            if (serverType == CellObjectData.SourceServerType.Unknown)
                return true;
            return DecoderInfo.Instance.IsExistsByObjectChannel(serverType, screenIdex, serverIp, serverPort, channelName);
        }

        /// <summary>
        /// 判断相同通道解码器中是否包含了当前配置的视频源
        /// </summary>
        /// <param name="serverType"></param>
        /// <param name="serverIp"></param>
        /// <param name="serverPort"></param>
        /// <param name="channelName"></param>
        /// <returns></returns>
        public bool IsExistsByObjectChannel(CellObjectData.SourceServerType serverType, string serverIp, int serverPort, string channelName)
        {
            // Same as the overload above except that no screen index is passed to the DecoderInfo
            // lookup.
            if (serverType == CellObjectData.SourceServerType.Unknown)
                return true;
            return DecoderInfo.Instance.IsExistsByObjectChannel(serverType, serverIp, serverPort, channelName);
        }
    }
}
