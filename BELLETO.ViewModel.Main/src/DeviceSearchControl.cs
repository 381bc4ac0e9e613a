/*
 * Searches for devices through an SDK assist object and shows each result as a Device item under
 * this search control. The constructor creates the assist from the PVG SDK assembly and runs the
 * first search, and refresh repeats it. Confirming a Device item runs the parent's OK command,
 * which proceeds only once an item is selected.
 */
using System.Collections.Generic;
using System.Linq;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;


namespace BELLETO.ViewModel.Main
{
    public class DeviceSearchControl : ConfigControl
    {
        private readonly DeviceTypes _searchType;
        private readonly MIDeviceAssist _deviceA;

        public DeviceSearchControl(DeviceTypes searchType)
        {
            _searchType = searchType;
            _deviceA = (MIDeviceAssist)CreatorCom.CreateObject(GlobalVMData.PVGSDKAssemblyName, "MDeviceAssist");
            InitData();
        }


        /// <summary>
        /// Sealed, so the call from the constructor always runs this version.
        /// </summary>
        protected sealed override void InitData()
        {
            List<MDevice> mDevices;
            // When the MD SDK assembly name equals that fixed assembly name, the MDN search is
            // used and the search type is ignored.
            if (GlobalVMData.MDSDKAssemblyName == "BELLETO.Model.WELSANIX")
            {
                mDevices = _deviceA.SearchDeviceMDN();
            }else
            {
                mDevices = _deviceA.SearchDevice(_searchType);
            }

            // A null or empty result leaves the earlier items in place and skips base.InitData.
            if (mDevices != null && mDevices.Count > 0)
            {
                ObjectControlS.Clear();
                foreach (var device in mDevices.Select(minfo => new Device(minfo)))
                {
                    device.ParentObject = this;
                    ObjectControlS.Add(device);
                }
                base.InitData();
            }
        }

        protected override void ExRefreshCommand()
        {
            InitData();
        }

        protected override void ExOKCommand()
        {
            if (CurrentObject != null)
                base.ExOKCommand();
        }
    }

    public class Device : ConfigControl
    {
        private readonly MDevice _deviceItem;


        public Device(MDevice mDevice)
        {
            _deviceItem = mDevice;
        }

        public string DeviceIP
        {
            get { return _deviceItem.DeviceIP; }
            set { _deviceItem.DeviceIP = value; }
        }

        public int DevicePort
        {
            get { return _deviceItem.DevicePort; }
            set { _deviceItem.DevicePort = value; }
        }

        /// <summary>
        /// Lets confirming a single device act as confirming the whole search.
        /// </summary>
        protected override void ExOKCommand()
        {
            ((ConfigControl)ParentObject).OKCommand.Execute(null);
        }
    }
}
