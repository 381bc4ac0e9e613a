/*
 * Returns lists of found devices: one search filters by DeviceTypes and one takes no filter.
 */
using System.Collections.Generic;

namespace BELLETO.Model.ISDK
{
    public interface MIDeviceAssist
    {
        List<MDevice> SearchDevice(DeviceTypes type);
        List<MDevice> SearchDeviceMDN();
    }
}
