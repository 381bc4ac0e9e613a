/*
 * Implements ITvWallControlEx. The query methods read the DecoderInfo singleton, and its first use
 * loads DecoderInfo.xml. The Execute methods only place their command object in TvManager's queue
 * and return at once, so the command is carried out wherever that queue is drained. The network
 * methods delegate to Calrolia.Common.ComHelper.NetWorkAdapter, and the reboot request goes
 * through RemoteEvent instead of the queue.
 */
using System;
using System.Collections.Generic;
using Calrolia.DecoderService.GenericObject;

namespace Calrolia.DecoderService
{
    public class TvWallControlEx : ITvWallControlEx
    {
        #region ITvWallControl 成员

        public int GetScreenCells(int screenIndex)
        {
            // Returns 0 for a screen index that is not configured.
            return DecoderInfo.Instance.GetCellCountByScreenIndex(screenIndex);
        }

        /// <summary>
        /// 获取屏幕支持的最大窗格数
        /// </summary>
        /// <param name="screenIndex"></param>
        /// <returns></returns>
        public int GetScreenMaxCells(int screenIndex)
        {
            // Returns 16 for every screen index, which matches the 0~15 cell range documented on
            // CellInfo.
            return 16;
        }

        public string GetVersion()
        {
            return DecoderInfo.Instance.GetVersion();
        }

        public string GetSDKVersion()
        {
            return DecoderInfo.Instance.GetSDKVersion();
        }

        public void ExecuteVideoCellCmd(Calrolia.DecoderService.Commands.VideoCell video)
        {
            // The caller gets no result or error back, because the command is only queued.
            TvManager.EnQueueCmd(video);
        }

        public void ExecuteRmpGateCellCmd(Calrolia.DecoderService.Commands.RmpGateCell rmpGate)
        {
            TvManager.EnQueueCmd(rmpGate);
        }

        public void ExecuteScreenCmd(Calrolia.DecoderService.Commands.Screen screen)
        {
            TvManager.EnQueueCmd(screen);
        }

        public void ExecuteCmd_test(object obj)
        {
            // Accepts any object. A null is dropped by EnQueueCmd.
            TvManager.EnQueueCmd(obj);
        }

        public void ExecuteVideoOsdCmd(Calrolia.DecoderService.Commands.SetVideoOSD setVideoOsd)
        {
            TvManager.EnQueueCmd(setVideoOsd);
        }

        /// <summary>
        /// 获取本机解码屏幕个数
        /// </summary>
        /// <returns></returns>
        public int GetDecoderScreenCount()
        {
            // Returns the stored ScreenCount, not the number of screens in ScreenList.
            return DecoderInfo.Instance.ScreenCount;
        }

        public void ExecuteRebootCmd()
        {
            RemoteEvent.TriggerExecuteRebootCmd();
        }

        #endregion ITvWallControl 成员

        #region ITvWallServiceEx 成员

        public void ModifyNetWork(string macAddress, string ipAddress, string subNetMask, string gateWay)
        {
            Calrolia.Common.ComHelper.NetWorkAdapter.SetNetWorkAdapter(macAddress, ipAddress, subNetMask, gateWay);
        }

        public System.Collections.Generic.List<NetWorkAdapterInfo> GetNetWorkAdapter()
        {
            // Each adapter is copied into a new NetWorkAdapterInfo, so the returned list shares no
            // objects with the helper's list.
            List<NetWorkAdapterInfo> list = Calrolia.Common.ComHelper.NetWorkAdapter.GetNetWorkAdapter();
            List<NetWorkAdapterInfo> outlist = new List<NetWorkAdapterInfo>();
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    NetWorkAdapterInfo network = new NetWorkAdapterInfo(list[i].MacAddress, list[i].IpAddress, list[i].SubNetMask, list[i].GateWay);
                    outlist.Add(network);
                }
            }
            return outlist;
        }

        #endregion ITvWallServiceEx 成员

        #region ITvWallServiceExEx 成员

        public List<ScreenInfo> GetScreenInfoList(List<int> screenIndexList)
        {
            // A null or empty index list returns null, not an empty list.
            if (screenIndexList == null || screenIndexList.Count <= 0) return null;
            List<ScreenInfo> tempScreenList = new List<ScreenInfo>();
            for (int k = 0; k < screenIndexList.Count; k++)
            {
                ScreenObjectData screen = DecoderInfo.Instance.GetScreenInfoByScreenIndex(screenIndexList[k]);
                ScreenInfo tempScreen =new ScreenInfo();
                // The screen-level fields are copied for each requested index, in request order.
                tempScreen.CellCount =screen.CellCount;
                tempScreen.IsSingleCell =screen.IsSingleCell;
                tempScreen.ScreenIndex =screen.ScreenIndex;
                tempScreen.SingleCellIndex =screen.SingleCellIndex;

                if (screen.CellObjectDataList != null && screen.CellObjectDataList.Count > 0)
                {
                    CellObjectData celldata = null;
                    for (int i = 0; i < screen.CellObjectDataList.Count; i++)
                    {
                        celldata = screen.CellObjectDataList[i];
                        // Cells whose source is an RMP server are skipped, so the resulting
                        // ScreenInfo lists only cells with other source types.
                        if (celldata.ServerType == CellObjectData.SourceServerType.RmpServer)
                        {
                            continue;
                        }
                        else
                        {
                            // For each kept cell, its play data and its loop flag are copied
                            // separately under the same cell index.
                            tempScreen.SetCellPlayVideo(celldata.CellIndex, celldata.ServerAddress, celldata.ServerPort, celldata.ChannelName, celldata.Description);
                            tempScreen.SetCellLoopPlayVideo(celldata.CellIndex, celldata.IsLoopPlay);
                        }
                    }
                }
                tempScreenList.Add(tempScreen);
            }
            return tempScreenList;
        }

        public System.Collections.Generic.List<ScreenObjectData> GetScreenObjectDataList(System.Collections.Generic.List<int> screenIndexList)
        {
            if (screenIndexList == null || screenIndexList.Count <= 0) return null;
            
            List<ScreenObjectData> tempScreenList = new List<ScreenObjectData>();

            for (int k = 0; k < screenIndexList.Count; k++)
            {
                // Adds the singleton's own ScreenObjectData objects rather than copies, and adds
                // null for any index that is not configured.
                tempScreenList.Add(DecoderInfo.Instance.GetScreenInfoByScreenIndex(screenIndexList[k]));
            }

            return tempScreenList;
        }

        #endregion ITvWallServiceExEx 成员

        #region ICalroliaService-自维护组织结构 成员

        public bool TestConnection()
        {
            // Always returns true, so a successful call only shows that the service could be
            // reached.
            return true;
        }

        /// <summary>
        /// 通过对象类型和连接参数检索特定通道是否已经存在于指定的解码器上
        /// </summary>
        /// <param name="serverType">SourceServerType</param>
        public bool IsExistsByObjectChannel(CellObjectData.SourceServerType serverType, int screenIdex, string serverIp, int serverPort, string channelName)
        {
            // The Unknown source type is reported as existing without any search.
            if (serverType == CellObjectData.SourceServerType.Unknown) return true;
            return DecoderInfo.Instance.IsExistsByObjectChannel(serverType, screenIdex, serverIp, serverPort, channelName);
        }

        public bool IsExistsByObjectChannelEx(CellObjectData.SourceServerType serverType, string serverIp, int serverPort, string channelName)
        {
            if (serverType == CellObjectData.SourceServerType.Unknown) return true;
            // Unlike the method above, this one searches the cells of every screen.
            return DecoderInfo.Instance.IsExistsByObjectChannel(serverType, serverIp, serverPort, channelName);
        }

        #endregion ICalroliaService-自维护组织结构 成员
    }
}
