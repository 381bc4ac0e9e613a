/*
 * Names one channel on a gate server together with the login id and password used to reach it,
 * plus a description; RmpGateCell and Screen each hold lists of these.
 */
using System;

namespace Calrolia.DecoderService.Commands
{
    [Serializable]
    public class RmpGateObject
    {
        private string _rmpServerIp;

        public string RmpServerIp
        {
            get { return _rmpServerIp; }
            set { _rmpServerIp = value; }
        }
        private int _rmpServerPort;

        public int RmpServerPort
        {
            get { return _rmpServerPort; }
            set { _rmpServerPort = value; }
        }
        private string _rmpServerUid;

        public string RmpServerUid
        {
            get { return _rmpServerUid; }
            set { _rmpServerUid = value; }
        }
        private string _rmpServerPwd;

        public string RmpServerPwd
        {
            get { return _rmpServerPwd; }
            set { _rmpServerPwd = value; }
        }
        private int _rmpGateChannel;

        public int RmpGateChannel
        {
            get { return _rmpGateChannel; }
            set { _rmpGateChannel = value; }
        }
        private string _description;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public RmpGateObject()
        {
            _rmpServerIp = string.Empty;
            _rmpServerPort = 0;
            _rmpServerUid = string.Empty;
            _rmpServerPwd = string.Empty;
            // The channel starts at -1 rather than the 0 an int would default to, while every
            // string starts empty and the port at 0.
            _rmpGateChannel = -1;
            _description = string.Empty;
        }

    }
}
