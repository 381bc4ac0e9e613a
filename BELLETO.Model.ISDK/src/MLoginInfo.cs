/*
 * Serializable login data: server address and port, user name, password, level and a fingerprint
 * image, each a property over a private field with no checks. Values are kept as given, so
 * ServerPort 0 or a null UserName is accepted here.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MLoginInfo
    {
        private string _ServerIP;
        /// <summary>
        /// 服务器IP
        /// </summary>
        public string ServerIP
        {
            get { return _ServerIP; }
            set { _ServerIP = value; }
        }

        private int _ServerPort;
        /// <summary>
        /// 服务器端口
        /// </summary>
        public int ServerPort
        {
            get { return _ServerPort; }
            set { _ServerPort = value; }
        }

        private string _userName;
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// The password is kept as a plain string field and is serialized along with the rest of
        /// the object.
        /// </summary>
        private string _userPassword;
        /// <summary>
        /// 密码
        /// </summary>
        public string UserPassword
        {
            get { return _userPassword; }
            set { _userPassword = value; }
        }

        private int _userLevel;
        /// <summary>
        /// 用户级别
        /// </summary>
        public int UserLevel
        {
            get { return _userLevel; }
            set { _userLevel = value; }
        }

        /// <summary>
        /// The getter and setter pass the array reference itself, so a change made to the array
        /// through either reference is seen by the other.
        /// </summary>
        private byte[] _fingerImg;
        /// <summary>
        /// 指纹
        /// </summary>
        public byte[] UserFingerImg
        {
            get { return _fingerImg; }
            set { _fingerImg = value; }
        }
    }
}
