/*
 * Loads joystick switch records from an XML configuration file under the application's base
 * directory. It wraps each record with the shared PTZ control and adds it to the control list,
 * then makes the first entry current.
 */
using System;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 摇杆切换<see cref="Base.ConfigControl"/>操作器。
    /// </summary>
    public class PTZSwitchOperator : ConfigControl
    {
        private readonly MSwitchDataAssist _switchDataA;

        private readonly string _filename = AppDomain.CurrentDomain.BaseDirectory + @"Configure\SwitchDataConfig.xml";

        public PTZSwitchOperator(MIPTZControl control)
        {
            _switchDataA = new MSwitchDataAssist(_filename);

            PTZSwitch pSwitch;
            foreach (MSwitchData mSwitch in _switchDataA.SwitchDataList)
            {
                pSwitch = new PTZSwitch(mSwitch, control);
                ObjectControlS.Add(pSwitch);
            }

            // With an empty configuration list, no current object is assigned.
            if (ObjectControlS.Count > 0) CurrentObject = ObjectControlS[0];
        }
    }
}
