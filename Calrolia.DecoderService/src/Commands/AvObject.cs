/*
 * Describes one video channel on a video server for a screen command: the server address and port,
 * login id and password, channel name, chosen stream type, description and vodType.
 * Screen.AvObjectList carries a list of these to the decoder command queue.
 */
using System;
using System.ComponentModel;
using Calrolia.DecoderService.GenericObject;
namespace Calrolia.DecoderService.Commands
{
    [Serializable]
    public class AvObject
    {
        //视频服务器的IP地址
        private string _pvgIpAddress = string.Empty;

        /// <summary>
        /// 视频服务器的IP地址
        /// </summary>
        public string PvgIpAddress
        {
            get { return _pvgIpAddress; }
            set { _pvgIpAddress = value; }
        }

        //视频服务器的端口
        private int _pvgPort = 0;

        /// <summary>
        /// 视频服务器的端口
        /// </summary>
        public int PvgPort
        {
            get { return _pvgPort; }
            set { _pvgPort = value; }
        }

        //视频服务器的UID
        private string _pvgUid = string.Empty;

        /// <summary>
        /// 视频服务器的UID
        /// </summary>
        public string PvgUid
        {
            get { return _pvgUid; }
            set { _pvgUid = value; }
        }

        //视频服务器的密码
        private string _pvgPassWord = string.Empty;

        /// <summary>
        /// 视频服务器的密码
        /// </summary>
        public string PvgPassWord
        {
            get { return _pvgPassWord; }
            set { _pvgPassWord = value; }
        }

        //视频通道名称
        private string _avName = string.Empty;

        /// <summary>
        /// 视频通道名称
        /// </summary>
        public string AvName
        {
            get { return _avName; }
            set { _avName = value; }
        }

        //选择的视频码流
        private int _streamType = 0;

        /// <summary>
        /// 选择的视频码流
        /// </summary>
        public int StreamType
        {
            get { return _streamType; }
            set { _streamType = value; }
        }


        //视频通道的描述
        private string _description = string.Empty;

        /// <summary>
        /// 视频通道的描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }


        /// <summary>
        /// Neither constructor assigns this, so it stays 0 from its initializer until the setter is
        /// called.
        /// </summary>
        private int _vodType = 0;

        public int vodType
        {
            get { return _vodType; }
            set { _vodType = value; }
        }


        public AvObject()
        {
            // Resets the values the field initializers already hold: stream type 0 and every
            // string empty rather than null.
            _pvgIpAddress = string.Empty;
            _pvgPort = 0;
            _pvgUid = string.Empty;
            _pvgPassWord = string.Empty;
            _avName = string.Empty;
            _streamType = 0;
            _description = string.Empty;
        }

        public AvObject(string pvgIpAddress, int pvgPort, string pvgUid, string pvgPassWord, string avName, int streamType, string description)
        {
            // Copies each argument as given, so null strings from the caller are kept as null;
            // vodType keeps its initializer value of 0.
            _pvgIpAddress = pvgIpAddress;
            _pvgPort = pvgPort;
            //给UID赋值
            _pvgUid = pvgUid;
            //给PassWord赋值
            _pvgPassWord = pvgPassWord;
            _avName = avName;
            _streamType = streamType;
            _description = description;
        }

    }
}
