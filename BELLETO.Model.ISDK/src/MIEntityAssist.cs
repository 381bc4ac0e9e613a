/*
 * Holds the entity tree of one host server, with its root, encoder list and device list. It looks
 * up entities by object name, address, device id or handle string. InitEntitys takes a tree type,
 * and Refresh, UpdateState and ClearData act on the held data.
 */
using System.Collections.Generic;

namespace BELLETO.Model.ISDK
{
    public interface MIEntityAssist
    {
        MIServer HostServer { get; set; }
        MIEntity RootEntity { get; set; }
        ORGNodeMountModels MountModel { get; set; }
        List<MIEntity> EncoderList { get; set; }
        List<MIEntity> DeviceList { get; set; }
        bool InitEntitys(EntityTreeTypes treeType);
        void Refresh();
        /// <summary>
        /// serverIP defaults to null, so callers can leave it out.
        /// </summary>
        string GetHandleString(string objName, string serverIP = null);
        MIEntity GetEntityByObj(string objName);
        MIEntity GetEntityByAddr(string addr);
        MIEntity GetEntityBydeviceid(string devideid);
        void UpdateState(bool isOpen);
        void ClearData();
        MIEntity GetEntityByHandle(string handleString);
        EntityTreeTypes TreeType { get; }
        Dictionary<string, string> orgPVGInfoDic { get; }
        List<string> PVGOccupyedChannel { get; }
    }
}
