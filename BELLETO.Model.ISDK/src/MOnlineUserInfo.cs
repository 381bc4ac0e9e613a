/*
 * Serializable description of one online user: name, domain, authentication server, rank, role,
 * location and level. Every property writes straight to its private field, so strings may stay
 * null and Level stays 0 until set. Nothing here checks the values or links them to each other.
 */
using System;

namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 在线用户信息
    /// </summary>
    [Serializable]
    public class MOnlineUserInfo
    {
        /// <summary>
        /// All seven private fields are serialized with the object, so renaming one of them changes
        /// the serialized form.
        /// </summary>
        private string _userName;
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName
        {
            set { _userName = value; }
            get { return _userName; }
        }

        private string _userDomain;
        /// <summary>
        /// 用户域
        /// </summary>
        public string UserDomain
        {
            set { _userDomain = value; }
            get { return _userDomain; }
        }

        private string _authServe;
        /// <summary>
        /// 认证服务器
        /// </summary>
        public string AuthServe
        {
            set { _authServe = value; }
            get { return _authServe; }
        }

        private string _rank;
        /// <summary>
        /// 职务
        /// </summary>
        public string Rank
        {
            set { _rank = value; }
            get { return _rank; }
        }

        private string _role;
        /// <summary>
        /// 角色
        /// </summary>
        public string Role
        {
            set { _role = value; }
            get { return _role; }
        }

        /// <summary>
        /// UserLocal holds the user's address as free text, and no format is enforced.
        /// </summary>
        private string _userLocal;
        /// <summary>
        /// 用户地址
        /// </summary>
        public string UserLocal
        {
            set { _userLocal = value; }
            get { return _userLocal; }
        }

        /// <summary>
        /// Level is the only numeric field and reads 0 on a fresh instance.
        /// </summary>
        private int _level;
        /// <summary>
        /// 用户级别
        /// </summary>
        public int Level
        {
            set { _level = value; }
            get { return _level; }
        }
    }
}
