/*
 * Holds the view-model state for logging in to one server, with its address, port and the accounts
 * remembered for it. The typed login values live in an MLoginInfo object. The IP address and port
 * are copied into the stored MLoginData only after a successful LoginServer, while the auto-login,
 * save-password and ORG flags write straight into it. The SDK server object is created only in
 * LoginServer, so LogoutServer and ClearUpAll depend on a successful or attempted login first.
 * Account selection works through UserNameChanged, which replaces CurrentObject with a fresh
 * Account.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xceed.Wpf.Toolkit;
using BELLETO.Model.ISDK;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel;
using BELLETO.ViewModel.Base;
using System.Windows.Controls;


namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class LoginInfo : ConfigControl
    {
        /// <summary>
        /// The stored server entry that this object edits; the operator keeps the same instance in
        /// its saved list.
        /// </summary>
        private readonly MLoginData _serverDataItem;

        /// <summary>
        /// Values sent to ServerLogin. It is null until InitData runs.
        /// </summary>
        private MLoginInfo _loginInfoItem;
        /// <summary>
        /// Assigned on each LoginServer call; null before the first one.
        /// </summary>
        private MIServer _serverItem;
        private Account _selectedAccount;
        private string _serverPort;
        /// <summary>
        /// Set by CancleLoginServer and checked after ServerLogin returns, so a cancel that arrives
        /// during the login makes it log out again.
        /// </summary>
        private bool isCancleLogin;

        #region 内部属性或函数

        public MLoginData ServerDataItem
        {
            get { return _serverDataItem; }
        }

        /// <summary>
        /// The SDK handle copied from the server object after a successful login; 0 until then.
        /// </summary>
        public int LoginHandle { get; private set; }

        public MIServer ServerItem
        {
            get { return _serverItem; }
        }

        #endregion

        #region 构造函数

        public LoginInfo()
        {
            _serverDataItem = new MLoginData();
            CurrentObject=new Account();
            InitData();
            // The default port for a new entry; it is kept as text and validated by TestInfo.
            ServerPort = "2100";
        }

        public LoginInfo(MLoginData mServerData)
        {
            _serverDataItem = mServerData;
            // InitData must come first because it creates _loginInfoItem, which the ServerIP
            // setter below writes into.
            InitData();
            ServerIP = mServerData.ServerIP;
            ServerPort = mServerData.ServerPort.ToString();
        }

        #endregion

        protected sealed override void InitData()
        {
            ObjectControlS.Clear();
            foreach (MAccount accountItem in _serverDataItem.AccountList)
            {
                ObjectControlS.Add(new Account(accountItem) { ParentObject = this });
            }
            // The first stored account becomes current, or a blank Account if none exist, and its
            // credentials seed _loginInfoItem.
            CurrentObject = ObjectControlS.Count > 0 ? ObjectControlS[0] : new Account();
            // Loads the assembly by the same name LoginServer later passes to
            // CreatorCom.CreateObject.
            System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(GlobalVMData.PVGSDKAssemblyName));
            _loginInfoItem = new MLoginInfo()
            {
                UserName = ((Account)_currentObject).UserName,
                UserPassword = ((Account)_currentObject).UserPassword,
            };
        }

        /// <summary>
        /// Looks for a stored account whose name equals the typed one. On a match it makes a copy
        /// current and fills in its saved password; otherwise it makes a blank account current and
        /// clears the password.
        /// </summary>
        private void UserNameChanged(string changedName)
        {
            foreach (Account account in ObjectControlS)
            {
                if (account.UserName == changedName)
                {
                    Account newInfo = new Account(account.AccountItem);
                    CurrentObject = newInfo;
                    // Sets the field directly rather than the UserName property, which would call
                    // this method again.
                    _loginInfoItem.UserName = ((Account)_currentObject).UserName;
                    UserPassword = ((Account)_currentObject).UserPassword;
                    return;
                }
            }
            Account newccountInfo = new Account { ParentObject = this };
            CurrentObject = newccountInfo;
            UserPassword = null;
        }

        public string ServerIP
        {
            get
            {
                return _loginInfoItem.ServerIP;
            }
            set
            {
                _loginInfoItem.ServerIP = value;
                NotifyChange();
            }
        }

        public string ServerPort
        {
            get
            {
                return _serverPort;
            }
            set
            {
                _serverPort = value;
                NotifyChange();
            }
        }

        public Account SelectedAccount
        {
            get { return _selectedAccount; }
            set
            {
                // SelectedAccountChanged resets _selectedAccount to null, so a pick only loads
                // that account's credentials and the field does not keep the selection.
                _selectedAccount = value;
                SelectedAccountChanged(value);
                NotifyChange();
            }
        }
        public string UserName
        {
            get
            {
                return _loginInfoItem.UserName;
            }
            set
            {
                _loginInfoItem.UserName = value;
                UserNameChanged(value);
                NotifyChange();
            }

        }

        public string UserPassword
        {
            get
            {
                return _loginInfoItem.UserPassword;
            }
            set
            {
                _loginInfoItem.UserPassword = value;
                NotifyChange();
            }
        }


        public bool IsAutoLogin
        {
            get
            {
                return _serverDataItem.IsAutoLogin;
            }
            set
            {
                _serverDataItem.IsAutoLogin = value;
                NotifyChange();
            }
        }

        public bool IsSavePassword
        {
            get
            {
                return _serverDataItem.IsSavePassword;
            }
            set
            {
                _serverDataItem.IsSavePassword = value;
                NotifyChange();
            }
        }

        public bool IsLoginORG
        {
            get
            {
                return _serverDataItem.IsLoginORG;
            }
            set
            {
                _serverDataItem.IsLoginORG = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// info must not be null, because its UserName is read.
        /// </summary>
        private void SelectedAccountChanged(Account info)
        {
            _selectedAccount = null;
            UserNameChanged(info.UserName);
        }

        public bool LoginServer()
        {
            isCancleLogin = false;
            // Creates a fresh SDK server object on every attempt, replacing any earlier one.
            _serverItem = (MIServer)CreatorCom.CreateObject(GlobalVMData.PVGSDKAssemblyName, "MServer");
            _loginInfoItem.UserFingerImg = GlobalVMData.CurrentUserFingerImgData;
            // Uses int.Parse, so the port text should have passed TestInfo first; text such as
            // "abc" throws here.
            _loginInfoItem.ServerPort = int.Parse(ServerPort);
            if (_serverItem != null && _serverItem.ServerLogin(_loginInfoItem))
            {
                if (isCancleLogin)
                {
                    _serverItem.ServerLogout();
                    return false;
                }
                // Removes the stored entry for this user so the re-insert below puts it at the
                // front, most recent first.
                foreach (MAccount account in _serverDataItem.AccountList)
                {
                    if (account.UserName == ((Account)CurrentObject).UserName)
                    {
                        _serverDataItem.AccountList.Remove(account);
                        break;
                    }
                }
                LoginHandle = _serverItem.Handle;

                MAccount accountInfo = new MAccount() { UserName = this.UserName };
                // The password is stored only when IsSavePassword is set; otherwise the saved
                // account holds just the name.
                if (IsSavePassword) accountInfo.UserPassword = this.UserPassword;

                _serverDataItem.AccountList.Insert(0, accountInfo);
                _serverDataItem.ServerIP = ServerIP;
                _serverDataItem.ServerPort = _loginInfoItem.ServerPort;

                GlobalSDKData.InitSDKObject(GlobalVMData.PVGSDKAssemblyName, _serverItem);
                
                return true;
            }
            // Reached both when the object could not be created and when ServerLogin returned
            // false.
            ErrorMsgCom.SetErrorStr(ErrorMsgCom.GetErrorResourceStr());
            return false;
        }

        public void CancleLoginServer()
        {
            isCancleLogin = true;
        }

        /// <summary>
        /// Checks run in this order and stop at the first failure, setting the matching error
        /// message. A valid port is also written into _loginInfoItem.
        /// </summary>
        public bool TestInfo()
        {
            if (string.IsNullOrEmpty(ServerIP))
            {
                ErrorMsgCom.SetErrorStr("服务器地址为空");
                return false;
            }
            if (!IsIpAddress(ServerIP))
            {
                ErrorMsgCom.SetErrorStr("服务器地址填写错误");
                return false;
            }
            if (string.IsNullOrEmpty(_serverPort))
            {
                ErrorMsgCom.SetErrorStr("服务器端口为空");
                return false;
            }
            int port;
            if (!int.TryParse(_serverPort, out port))
            {
                ErrorMsgCom.SetErrorStr("服务器端口填写错误");
                return false;
            }
            _loginInfoItem.ServerPort = port;
            if (string.IsNullOrEmpty(UserName))
            {
                ErrorMsgCom.SetErrorStr("用户名为空");
                return false;
            }
            if (string.IsNullOrEmpty(UserPassword))
            {
                ErrorMsgCom.SetErrorStr("密码为空");
                return false;
            }
            return true;
        }

        public bool TestInfoByZJM()
        {

            // Blanks any typed user name and password before checking only the address and port;
            // the port text is not parsed here.
            if (!string.IsNullOrEmpty(UserName) || !string.IsNullOrEmpty(UserPassword))
            {
                UserName = string.Empty;
                UserPassword = string.Empty;
            }

            if (string.IsNullOrEmpty(ServerIP))
            {
                ErrorMsgCom.SetErrorStr("服务器地址为空");
                return false;
            }
            if (!IsIpAddress(ServerIP))
            {
                ErrorMsgCom.SetErrorStr("服务器地址填写错误");
                return false;
            }
            if (string.IsNullOrEmpty(_serverPort))
            {
                ErrorMsgCom.SetErrorStr("服务器端口为空");
                return false;
            }
            return true;
        }

        public bool IsIpAddress(string str)
        {
            Regex re = new Regex(@"^(?:(?:25[0-5]|2[0-4]\d|[01]\d\d|\d?\d)(?(\.?\d)\.)){4}$");
            return re.IsMatch(str);
        }

        public bool LogoutServer()
        {
            return _serverItem.ServerLogout();
        }

        public bool ClearUpAll()
        {
            return _serverItem.ServerCleanUp();
        }

        /// <summary>
        /// Removes the account from the stored data and the displayed list, then saves through the
        /// parent, which must be a LoginInfoOperator. If it was current, a blank account replaces
        /// it. The method returns true in every case.
        /// </summary>
        public bool DeleteAccount(Account accountInfo)
        {
            _serverDataItem.AccountList.Remove(accountInfo.AccountItem);
            ObjectControlS.Remove(accountInfo);
            ((LoginInfoOperator)ParentObject).SaveCollection();

            if (CurrentObject.ToString() == accountInfo.UserName)
            {
                CurrentObject = new Account();
                _loginInfoItem.UserName = null;
                UserPassword = null;
            }

            return true;
        }
        /// <summary>
        /// Returns the address, which LoginInfoOperator.DeleteSelectItem compares against.
        /// </summary>
        public override string ToString()
        {
            return ServerIP;
        }
        protected override void ExDelCommand()
        {
            ((LoginInfoOperator)ParentObject).DeleteSelectItem(this);
            NotifyChange();
        }
    }
}
