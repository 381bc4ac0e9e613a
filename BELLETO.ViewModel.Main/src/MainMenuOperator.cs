/*
 * Loads the main-menu buttons from Configure\MainMenuConfig.xml and keeps only those whose module
 * is not Empty, has content and is permitted. The kept buttons are indexed by ModuleTypes. The
 * initially selected button comes from the saved CurrenMenuItemContentName, falls back to the
 * first button in the file, and falls back to MonitorManage when the chosen one is not permitted.
 * The class also offers a project-management link when ProjectManageUrl is configured, lookup and
 * selection by module, and fan-out of refresh, resource-notify and exit calls to each button's
 * content. A refresh runs module refresh and then entity refresh on background tasks, in order,
 * with flags rejecting a second request meanwhile.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using System.Windows;
using BELLETO.Model.Data;
using Xceed.Wpf.Toolkit;
using System.Diagnostics;
using System.Windows.Forms;
using BELLETO.Model.ISDK;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 主菜单按钮操作
    /// </summary>
    public class MainMenuOperator : ConfigControl
    {
        static MainMenuOperator _instence;
        /// <summary>
        /// Menu buttons are read from this file on each construction; nothing here writes it back.
        /// </summary>
        static readonly string ConfigPath = AppDomain.CurrentDomain.BaseDirectory + "Configure\\" + "MainMenuConfig.xml";
        /// <summary>
        /// Maps each module type to its permitted button. A later entry with the same module
        /// replaces the earlier one, while both stay in the list.
        /// </summary>
        private readonly Dictionary<ModuleTypes, MainMenuButton> MainMenuBTDic = new Dictionary<ModuleTypes, MainMenuButton>();
        private ButtonControlData _projectManage;

        private MainMenuOperator()
        {
            InitMenuTabs();
        }

        public static MainMenuOperator Instence
        {
            get
            {
                _instence = new MainMenuOperator();
                return _instence;
            }
        }

        private void InitMenuTabs()
        {
            MainMenuBTDic.Clear();

            var typesa = new Type[] { typeof(MainMenuButton) };
            var obj1 = SerializeCom.XmlDeSerialize(ConfigPath, typeof(ControlDataCollection), typesa);
            // A failed read leaves ObjectControlS unchanged, and the branch below checks for a
            // null or empty list.
            if (obj1 != null) ObjectControlS = (ControlDataCollection)obj1;

            if (_objectControlS != null && _objectControlS.Count > 0)
            {
                // The content name saved when a menu was selected decides which button starts
                // selected. When nothing is saved, the first button in the file is used.
                string firstMenuItem = GlobalManager.ParamM["CurrenMenuItemContentName", ""];

                if (string.IsNullOrEmpty(firstMenuItem))
                {
                    firstMenuItem = ((MainMenuButton)_objectControlS[0]).ContentName;
                }

                List<MainMenuButton> remove = new List<MainMenuButton>();
                bool selectMonitor = false;
                foreach (MainMenuButton mb in _objectControlS)
                {
                    // Enum.Parse throws when ContentName is not a ModuleTypes name, so each entry
                    // in the file has to carry one.
                    var mt = (ModuleTypes)Enum.Parse(typeof(ModuleTypes), mb.ContentName);
                    // Empty entries skip both the filter and the initial-selection check, and they
                    // stay in the list.
                    if (mt == ModuleTypes.Empty)
                    {
                        continue;
                    }

                    // Reading Content creates the module's content object here, so each listed
                    // module is instantiated at load time. A missing content class or a refused
                    // permission puts the button on the remove list.
                    if (mb.Content != null && this.IsPermissionAllow(mb.ContentName))
                    {
                        if (MainMenuBTDic.ContainsKey(mt))
                        {
                            MainMenuBTDic.Remove(mt);
                        }
                        MainMenuBTDic.Add(mt, mb);
                    }
                    else
                    {
                        remove.Add(mb);
                    }

                    //设置初始化菜单
                    if (mb.ContentName == firstMenuItem)
                    {
                        if (this.IsPermissionAllow(firstMenuItem))
                        {
                            this.CurrentObject = mb;
                        }
                        else
                        {
                            //当前菜单选中无权限项时，选择设备管理
                            selectMonitor = true;
                        }
                    }
                }

                if (selectMonitor)
                {
                    MainMenuBTDic.TryGetValue(ModuleTypes.MonitorManage, out MainMenuButton monitor);
                    this.CurrentObject = monitor;
                }

                // Removal waits until the loop ends because removing from a collection while
                // enumerating it throws.
                foreach (var r in remove)
                {
                    _objectControlS.Remove(r);
                }
            }

            // 加载项目管理
            string projectManage = GlobalManager.ConfigM["ProjectManageUrl"];
            // With no ProjectManageUrl configured, ProjectManage stays null.
            if (!string.IsNullOrEmpty(projectManage))
            {
                _projectManage = new ButtonControlData
                {
                    ControlCommand = new DelegateCommand(param =>
                    {
                        // The URL is captured when the menu loads, so this command does not see
                        // later config changes.
                        ExProjectManageCmd(projectManage);
                    })
                };
            }
        }

        private void GetEntity()
        {
            var isLocalORG = GlobalBinding.Instance.LoginInfo?.IsLoginORG ?? false;

            GlobalSDKData.EntityA.InitEntitys(isLocalORG ? EntityTreeTypes.ORG : EntityTreeTypes.PVG);

            GlobalVMData.IsInitEntity = true;

            GlobalSDKData.UserDataA.InitUserData();


            if (GlobalVMData.IsGetDeviceStatus)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        GetObjState(GlobalSDKData.EntityA.RootEntity);
                    }
                    catch (Exception e)
                    {
                        System.Windows.Application.Current?.Dispatcher.Invoke(new Action(() =>
                        {
                            throw e;
                        }));
                    }
                });
            }
            
            StatusInfo stainfo = new StatusInfo() { StatusType = StatusTypes.Msg, Description = "设备加载完成！" };
            GlobalMethod.SetCurrentStatusInfo(stainfo);
        }

        private void GetObjState(MIEntity mentity)
        {
            var ctl = mentity.ChildEntitys;
            foreach (var mi in ctl)
            {
                if (mi.ChildEntitys.Count > 0)
                {
                    this.GetObjState(mi);
                }
                else
                {
                    mi.GetSetState();
                }
            }
            mentity.GetSetState();
        }

        /// <summary>
        /// Each of the seven module names maps to its AccessOper flag, and a true flag keeps the
        /// button. Any other name returns false, so such modules never appear in the menu.
        /// </summary>
        private bool IsPermissionAllow(string contentName)
        {
            switch (contentName)
            {
                case "MonitorManage":
                    return GlobalBinding.Instance.AccessOper.IsMonitorProhibit;
                case "TVWallManage":
                    return GlobalBinding.Instance.AccessOper.IsTvWallProhibit;
                case "EventManage":
                    return GlobalBinding.Instance.AccessOper.IsEventMgmProhibit;
                case "ServerLogManage":
                    return GlobalBinding.Instance.AccessOper.IsLogQueryProhibit;
                case "GISMapManage":
                    return GlobalBinding.Instance.AccessOper.IsGisMapProhibit;
                case "PlanarMapManage":
                    return GlobalBinding.Instance.AccessOper.IsPlanarMapProhibit;
                case "GroupPlanManage":
                    return GlobalBinding.Instance.AccessOper.IsGropPlanProhibit;
                default:
                    return false;
            }
        }

        public ButtonControlData ProjectManage
        {
            get { return _projectManage; }
        }

        /// <summary>
        /// 调用项目管理系统
        /// </summary>
        /// <param name="str"></param>
        public void ExProjectManageCmd(object str)
        {
            var url = (string)str;
            if (string.IsNullOrEmpty(url))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("URL信息为空，无法链接至项目管理系统");
                return;
            }

            try
            {
                // Process.Start hands the URL to the shell, which opens it with the registered
                // handler.
                Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception winEx)
            {
                // Only a Win32Exception with this ErrorCode is shown; any other Win32Exception is
                // caught without a message.
                if (winEx.ErrorCode == -2147467259)
                {
                    System.Windows.Forms.MessageBox.Show(winEx.Message);
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }


        /// <summary>
        /// Bindings learn that this became false through the NotifyChange in ExRefreshCommand.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return GlobalVMData.IsInitEntity;
            }
        }

        protected override void ExRefreshCommand()
        {
            // IsInitMEntity is cleared below before the work starts, so a second refresh while one
            // is running is rejected with this message.
            if (!GlobalVMData.IsInitMEntity)
            {
                StatusInfo stainfo = new StatusInfo() { StatusType = StatusTypes.Error, Description = "设备信息还未加载完成，无法执行刷新操作！" };
                GlobalMethod.SetCurrentStatusInfo(stainfo);
                return;
            }

            GlobalVMData.IsInitEntity = false;
            this.NotifyChange("IsLoaded");
            GlobalVMData.IsInitMEntity = false;

            StatusInfo statusInfo = new StatusInfo() { Description = "开始刷新！" };
            GlobalMethod.SetCurrentStatusInfo(statusInfo);

            // Three steps run in order on pool threads: module contents, then entities, then the
            // completion status. ContinueWith with default options runs each step however the
            // previous one ended, and each step catches its own exceptions, so the final status
            // step runs after both refreshes.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this.RefreshModule();
                }
                catch (Exception exp)
                {
                    // The exception is rethrown inside a UI-thread delegate so that it surfaces on
                    // the dispatcher instead of staying inside the task.
                    System.Windows.Application.Current?.Dispatcher.Invoke(new Action(() =>
                    {
                        throw exp;
                    }));
                }
            })
            .ContinueWith(param =>
            {
                try
                {
                    this.RefreshEntitys();
                }
                catch (Exception exp)
                {
                    System.Windows.Application.Current?.Dispatcher.Invoke(new Action(() =>
                    {
                        throw exp;
                    }));
                }
            })
            .ContinueWith(param =>
            {
                StatusInfo statusInfo2 = new StatusInfo() { Description = "刷新完成！" };
                GlobalMethod.SetCurrentStatusInfo(statusInfo2);
                GC.Collect();
                // base.ExRefreshCommand runs on the pool thread, after both refresh steps.
                base.ExRefreshCommand();
            });
        }

        private void RefreshModule()
        {
            foreach (ControlData cd in this._objectControlS)
            {
                MainMenuButton mainMenuButton = cd as MainMenuButton;
                if (mainMenuButton != null && mainMenuButton.Content != null)
                {
                    // Each Refresh is marshalled to the UI thread, and Invoke waits for it, so
                    // contents refresh one after another.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(mainMenuButton.Content.Refresh));
                }
            }
        }

        private void RefreshEntitys()
        {
            GlobalSDKData.EntityA.Refresh();
            // Wait blocks this pool thread until entity initialisation finishes, so the completion
            // message is not shown early.
            GlobalVMData.InitEntitys(new CancellationTokenSource(), false).Wait();
        }

        public void SetCurrentMenu(ModuleTypes type)
        {
            MainMenuBTDic.TryGetValue(type, out MainMenuButton menuBt);
            if (menuBt != null)
            {
                // Selecting the button makes it publish CurrentMenuItemChangedEvent from
                // OnIsSelectedChanged, which the dock operator turns into showing that module's
                // document. An unknown or filtered-out module does nothing.
                menuBt.IsSelected = true;
            }
        }

        /// <summary>
        /// Returns null for a module that is not in the menu after filtering.
        /// </summary>
        public ContentData this[ModuleTypes type]
        {
            get
            {
                MainMenuBTDic.TryGetValue(type, out MainMenuButton menuBt);

                if (menuBt != null)
                    return menuBt.Content;
                else
                    return null;
            }
        }

        public void AppExit()
        {
            foreach (ControlData cd in this._objectControlS)
            {
                MainMenuButton mainMenuButton = cd as MainMenuButton;
                if (mainMenuButton != null && mainMenuButton.Content != null)
                {
                    mainMenuButton.Content.AppExit();
                }
            }
            // Contents get AppExit before the list is cleared, because CleanData drops the buttons
            // that lead to them.
            CleanData();
        }

        public void ResourceNotify()
        {
            foreach (ControlData cd in this._objectControlS)
            {
                this.ResourceNotifyContentData(cd);

                ObjectControl oc = cd as ObjectControl;

                // Only one level of child controls is notified; deeper children are not visited.
                if (oc != null && oc.ObjectControlS != null && oc.ObjectControlS.Count > 0)
                {
                    foreach (ControlData ccd in oc.ObjectControlS)
                    {
                        this.ResourceNotifyContentData(ccd);
                    }
                }
            }
        }

        protected void ResourceNotifyContentData(ControlData data)
        {
            data.NotifyChange();
            var mb = data as MainMenuButton;
            if (mb != null && mb.Content != null)
            {
                mb.Content.ResourceNotify();
            }
        }


        public override void CleanData()
        {
            // Only the button list is cleared; MainMenuBTDic keeps its entries, so the indexer and
            // SetCurrentMenu still reach those buttons.
            _objectControlS.Clear();

        }
    }
}
