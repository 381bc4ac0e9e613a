/*
 * Holds saved login settings (auto-login, remember-password and ORG login flags, server IP and
 * port, and a list of user name and password pairs) and persists a list of them through
 * MAConfigAssist. MLoginDataAssist sets SourceType, calls Load, and exposes the result as
 * LoginDataList. Callers edit that list, then call SaveData to hand it to Save.
 */
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    public class MLoginData
    {
        public MLoginData()
        {
            // Starts with an empty account list, so callers can add to AccountList without a null
            // check.
            AccountList = new List<MAccount>();
        }
        /// <summary>
        /// 是否自动登录
        /// </summary>
        public bool IsAutoLogin { get; set; }
        /// <summary>
        /// 是否记住密码
        /// </summary>
        public bool IsSavePassword { get; set; }
        /// <summary>
        /// 是否登录ORG认证服务器
        /// </summary>
        public bool IsLoginORG { get; set; }
        /// <summary>
        /// 服务器IP
        /// </summary>
        public string ServerIP { get; set; }
        /// <summary>
        /// 服务器端口
        /// </summary>
        public int ServerPort { get; set; }
        /// <summary>
        /// 账号名和密码
        /// </summary>
        public List<MAccount> AccountList { get; set; }
    }

    public class MAccount
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 用户密码
        /// </summary>
        public string UserPassword { get; set; }
    }

    public class MLoginDataAssist : MAConfigAssist
    {
        public MLoginDataAssist(string filename)
            : base(filename)
        {
            SourceType = typeof(List<MLoginData>);
            Load();
            // If Source is null or not a List<MLoginData>, an empty list is used, so LoginDataList
            // is never null right after construction.
            LoginDataList = Source as List<MLoginData> == null ? new List<MLoginData>() : Source as List<MLoginData>;
        }
        public List<MLoginData> LoginDataList { get; set; }
        public override bool SaveData()
        {
            // Source receives the same list reference, so every addition or removal made on
            // LoginDataList is what Save is given.
            Source = LoginDataList;
            return Save();
        }
    }
}
