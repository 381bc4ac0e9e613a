/*
 * One status-bar entry with a type, a description and an identifier generated per instance; its
 * image key follows the status type.
 */
using System;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class StatusInfo : ControlData
    {
        public String GUIDNum;
        public StatusInfo()
        {
            // At construction _statusType still holds the enum's default value, so the key is
            // built from that; setting StatusType rebuilds it.
            _controlImageKey = "Status" + _statusType.ToString() + "IcoSource";
            GUIDNum = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 状态类别
        /// </summary>
        private StatusTypes _statusType;
        public StatusTypes StatusType
        {
            get { return _statusType; }
            set
            {
                _statusType = value;
                // The key puts the type name between "Status" and "IcoSource": a value named Alarm
                // gives StatusAlarmIcoSource.
                _controlImageKey = "Status" + _statusType.ToString() + "IcoSource";
                NotifyChange();
            }
        }

        /// <summary>
        /// 状态描述
        /// </summary>
        private String _description;
        public String Description
        {
            get { return _description; }
            set
            {
                _description = value;
                NotifyChange();
            }
        }
    }
}
