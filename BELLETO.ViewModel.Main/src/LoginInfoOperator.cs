/*
 * Manages the list of saved server logins, loaded from and saved to a file through
 * MLoginDataAssist. Each stored MLoginData is wrapped in a LoginInfo that has this operator as its
 * parent. Choosing or typing an IP address makes a new LoginInfo current over the matching stored
 * data. After a successful login, that entry moves to the front of both lists and the file is
 * saved. Deleting entries also removes each server's folder under ModuleConfigure.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Xceed.Wpf.Toolkit;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using System.IO;

namespace BELLETO.ViewModel.Main
{
    public class LoginInfoOperator : OperatorControl
    {
        private readonly MLoginDataAssist _mServerDataA;
        private LoginInfo _selectedServer;
        private string _loginServerIP;
        private readonly object _objlock = new object();
        public LoginInfoOperator(string filename)
        {
            _mServerDataA = new MLoginDataAssist(filename);
            LoadCollection();
        }

        public LoginInfo SelectedServer
        {
            get { return _selectedServer; }
            set
            {
                _selectedServer = value;
                SelectedServerChanged(value);
            }
        }

        /// <summary>
        /// Works like LoginServerIP, then clears the field so the selection is used once and not
        /// kept.
        /// </summary>
        private void SelectedServerChanged(LoginInfo server)
        {
            ServerIPChanged(server.ServerIP);
            _selectedServer = null;
        }

        public string LoginServerIP
        {
            get { return _loginServerIP; }
            set
            {
                _loginServerIP = value;
                ServerIPChanged(value);
                NotifyChange();
            }
        }

        private void ServerIPChanged(string changedIp)
        {
            foreach (LoginInfo serverInfo in _objectControlS)
            {
                if (serverInfo.ServerIP == changedIp)
                {
                    // The new wrapper shares the stored MLoginData, so edits made through it reach
                    // the saved entry.
                    LoginInfo newInfo = new LoginInfo(serverInfo.ServerDataItem) { ParentObject = this };
                    CurrentObject = newInfo;
                    _loginServerIP = ((LoginInfo)_currentObject).ServerIP;
                    return;
                }
            }
            // An unknown IP gets a blank entry that holds only that address and the default port.
            LoginInfo newServerInfo = new LoginInfo { ServerIP = _loginServerIP };
            CurrentObject = newServerInfo;
        }

        public bool TestLoginInfo(bool isZJM)
        {
            if (!isZJM)
                return ((LoginInfo)_currentObject).TestInfo();
            else
                return ((LoginInfo)_currentObject).TestInfoByZJM();
        }

        public bool LoginServer()
        {
            LoginInfo serverInfo = _currentObject as LoginInfo;
            if (serverInfo != null && serverInfo.LoginServer())
            {
                // Publishes the logged-in entry globally before access objects are initialized and
                // before it is saved.
                GlobalBinding.Instance.LoginInfo = serverInfo;
                GlobalBinding.Instance.AccessOper.InitAccessObj();
                
                SaveInfo();
                return true;
            }
            return false;
        }

        public void CancleLoginServer()
        {
            LoginInfo serverInfo = _currentObject as LoginInfo;
            if (serverInfo != null) serverInfo.CancleLoginServer();
        }

        public void SaveCollection()
        {
            bool lockTaken = false;
            try
            {
                // The lockTaken pattern releases the lock only if it was actually acquired, so
                // saves never run at the same time.
                Monitor.Enter(_objlock, ref lockTaken);
                _mServerDataA.SaveData();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_objlock);
            }
           

        }

        public void ClearServersInfo()
        {
            if (_mServerDataA.LoginDataList.Count > 0)
            {
                MessageBoxResult rst = Xceed.Wpf.Toolkit.MessageBox.Show("将要清空所有登录信息，是否继续？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (rst == MessageBoxResult.Yes)
                {
                    foreach (var item in _mServerDataA.LoginDataList)
                    {
                        DelServerConfig(item.ServerIP + "_" + item.ServerPort);
                    }
                    _mServerDataA.LoginDataList.Clear();
                    _currentObject = new LoginInfo();
                    _loginServerIP = null;
                    ObjectControlS.Clear();
                    SaveCollection();
                    NotifyChange();

                }
            }
        }

        public void DeleteSelectItem(LoginInfo serverinfo)
        {
            _objectControlS.Remove(serverinfo);
            _mServerDataA.LoginDataList.Remove(serverinfo.ServerDataItem);
            SaveCollection();
            DelServerConfig(serverinfo.ServerIP + "_" + serverinfo.ServerPort);
            if (serverinfo.ServerIP == CurrentObject.ToString())
            {
                _loginServerIP = null;
                CurrentObject = new LoginInfo();
            }
        }

        private void DelServerConfig(string serverPath)
        {
            // The path is the application base directory plus ModuleConfigure\ plus the given
            // name. A missing folder is skipped, and a failed delete goes to
            // GlobalManager.ThrowException.
            string currentDir = AppDomain.CurrentDomain.BaseDirectory + @"ModuleConfigure\" + serverPath;
            try
            {
                if (Directory.Exists(currentDir))
                    Directory.Delete(currentDir, true);
            }
            catch (Exception exp)
            {
                GlobalManager.ThrowException(exp);
            }

        }

        private void LoadCollection()
        {
            _currentObject = new LoginInfo();
            _objectControlS = new ControlDataCollection();
            foreach (LoginInfo loginInfo in _mServerDataA.LoginDataList.Select(mData => new LoginInfo(mData) { ParentObject = this }))
            {
                _objectControlS.Add(loginInfo);
            }
            if (_objectControlS.Count > 0)
            {
                CurrentObject = _objectControlS[0];
                _loginServerIP = ((LoginInfo)_currentObject).ServerIP;
            }
            NotifyChange();
        }

        private void SaveInfo()
        {
            // Runs AddServer on the UI dispatcher because it changes the displayed collection.
            Application.Current.Dispatcher.Invoke(new Action<object>(AddServer), _currentObject);
        }

        /// <summary>
        /// If an entry with the same IP exists at index i, both lists move it to the front and the
        /// stored entry is replaced by this login's data. For example, logging in to the third
        /// entry makes it first. An IP that is not listed is inserted at index 0 in both lists.
        /// Either way the file is saved.
        /// </summary>
        private void AddServer(object obj)
        {
            LoginInfo serverInfo = obj as LoginInfo;
            if (serverInfo == null) return;
            for (int i = 0; i < _mServerDataA.LoginDataList.Count; i++)
            {
                LoginInfo tempInfo = _objectControlS[i] as LoginInfo;
                if (tempInfo == null || tempInfo.ServerIP != serverInfo.ServerIP) continue;
                _objectControlS.Move(i, 0);
                _mServerDataA.LoginDataList.RemoveAt(i);
                _mServerDataA.LoginDataList.Insert(0, serverInfo.ServerDataItem);
                SaveCollection();
                return;
            }
            _mServerDataA.LoginDataList.Insert(0, serverInfo.ServerDataItem);
            _objectControlS.Insert(0, serverInfo);
            SaveCollection();

           }
    }

}
