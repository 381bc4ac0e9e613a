/*
 * Gathers LAN-discovered devices into one list that both searches share. SearchDevice clears it,
 * initialises the device finder once per process via the static IsInitDevFinder flag and searches
 * for the given type, while SearchDeviceMDN clears it and runs the MD finder. Each native callback
 * appends one MDevice with the reported address and port, the MD one always typed MD. The
 * delegates live in fields so they are not collected while native code may call them, and every
 * call returns the same list instance that the next search clears.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MDeviceAssist : MIDeviceAssist
    {
        public static bool IsInitDevFinder = false;
        private readonly DevFinder.CallBack_OnSearch _callbackOnSearch;
        private readonly MDFinder.FCBDiscoverDeviceMgr _callbackOnSearchMD;
        private readonly List<MDevice> _deviceList;

        public MDeviceAssist()
        {
            _callbackOnSearch = OnCallBack_OnSearch;
            _callbackOnSearchMD = OnCallBack_OnSearchMD;
            _deviceList = new List<MDevice>();
        }

        public List<MDevice> SearchDevice(DeviceTypes type)
        {
            _deviceList.Clear();
            if (!IsInitDevFinder)
            {
                DevFinder.JALNONOR_DF_Init(null, 0, 0);
                IsInitDevFinder = true;
            }
            DevFinder.JALNONOR_DF_SearchNetServer((int) type, _callbackOnSearch, 0);
            return _deviceList;
        }

        public List<MDevice> SearchDeviceMDN()
        {
            _deviceList.Clear();
            var ret = 0;
            ret = MDFinder.MD_DiscoverDevice(_callbackOnSearchMD, 0);
            return _deviceList;
        }

        private void OnCallBack_OnSearch(string ip, int port, int devType, int context)
        {
            var d = new MDevice {DeviceIP = ip, DevicePort = port, DeviceType = (DeviceTypes) devType};
            _deviceList.Add(d);
        }

        private int OnCallBack_OnSearchMD(int param, string type, string ip, int port, string version)
        {
            var d = new MDevice {DeviceIP = ip, DevicePort = port, DeviceType = DeviceTypes.MD};
            _deviceList.Add(d);
            return 0;
        }
    }
}
