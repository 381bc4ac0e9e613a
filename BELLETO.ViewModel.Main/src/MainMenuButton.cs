/*
 * Describes one main-menu entry, deserialized from XML with a ContentName that names its module.
 * The module's ContentData is created lazily by reflection from that name. When the button becomes
 * selected, it publishes CurrentMenuItemChangedEvent; the dock operator answers with
 * CurrentContentChangedEvent carrying the document title, and the button whose ControlName matches
 * marks itself selected. The button also builds one ScreenData per monitor, whose command sets
 * ScreenKey and publishes the extend-to-screen event.
 */
using System;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Input;
using System.Windows.Forms;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 主菜单按钮数据
    /// </summary>
    public class MainMenuButton : ControlData
    {
        private string _contentName;
        [NonSerialized]
        private ContentData _content;
        [NonSerialized]
        private ICommand _extendWinCommand;
        [NonSerialized]
        private List<ScreenData> _menuScreenDatas = new List<ScreenData>();

        public MainMenuButton()
        {

            InitScreenDatas();

            ExtendWinCommand = new DelegateCommand((param) => { ExExtendWinCommand(); });

            // 订阅当前内容改变事件
            GlobalManager.EventAggreator.GetEvent<CurrentContentChangedEvent>().Subscribe(OnCurrentContentChangedEvent);
        }

        private void OnCurrentContentChangedEvent(string title)
        {
            // Writes _isSelected directly and raises the notification itself, so
            // OnIsSelectedChanged is not run from here and the menu event is not published again.
            // The content name is still saved as CurrenMenuItemContentName.
            if (title == this.ControlName)
            {
                _isSelected = true;
                GlobalManager.ParamM["CurrenMenuItemContentName"] = ContentName;
                this.NotifyChange("IsSelected");
            }
        }

        /// <summary>
        /// Only a change to selected publishes; a deselection just passes through to the base.
        /// </summary>
        protected override void OnIsSelectedChanged()
        {
            if (this.IsSelected)
            {
                GlobalManager.EventAggreator.GetEvent<CurrentMenuItemChangedEvent>().Publish(this);
                GlobalManager.ParamM["CurrenMenuItemContentName"] = ContentName;
            }
            base.OnIsSelectedChanged();
        }

        /// <summary>
        /// 目标菜单按钮类名
        /// </summary>
        public string ContentName
        {
            get { return _contentName; }
            set { _contentName = value; }
        }



        /// <summary>
        /// 目标菜单UserControl实例
        /// </summary>
        [XmlIgnore]
        public ContentData Content
        {
            get 
            {
                // A null result is not remembered: with an empty ContentName, every read calls
                // InitContent again and returns null.
                if (_content == null)
                {
                    InitContent();
                }
                return _content; 
            }
            set
            {
                _content = value;
                this.NotifyChange();
            }
        }

        private void InitContent()
        {
            if (!string.IsNullOrEmpty(this.ContentName))
            {
                // For ContentName "MonitorManage", this creates type MonitorManageContent from
                // BELLETO.ViewModel.Main and sets the image and title keys to
                // MenuMonitorManageSource and MenuMonitorManageTitle. The cast gives null if the
                // created object is not a ContentData.
                this._content = CreatorCom.CreateObject("BELLETO.ViewModel.Main", this.ContentName + "Content") as ContentData;
                this._controlImageKey = "Menu" + this._contentName + "Source";
                this._controlNameKey = "Menu" + this._contentName + "Title";
            }
        }

        [XmlIgnore]
        public List<ScreenData> MenuScreenDatas
        {
            get { return _menuScreenDatas; }
            set { _menuScreenDatas = value; }
        }

        [XmlIgnore]
        public string ScreenKey { get; set; }


        /// <summary>
        /// 初始化扩展屏幕数据
        /// </summary>
        private void InitScreenDatas()
        {
            foreach (Screen screen in ScreenHepler.AllScreens)
            {
                string key = screen.DeviceName;
                // DeviceName may carry a NUL followed by more characters. For "DISPLAY2\0x", the
                // shown name is "DISPLAY2", while ScreenKey keeps the whole string, which is what
                // ShowScreen later receives.
                int length = screen.DeviceName.IndexOf('\0');
                string name = length == -1 ? screen.DeviceName : key.Substring(0, length);
                ScreenData data = new ScreenData()
                {
                    ControlName = name,
                    ScreenKey = key,
                    ControlCommand = new DelegateCommand((param) =>
                    {
                        // key is declared inside the loop, so each command captures its own
                        // screen's key.
                        ExExtendScreenCommand(key);
                    })
                };
                this._menuScreenDatas.Add(data);
            }
        }

        private void ExExtendScreenCommand(object key)
        {
            // ScreenKey is set before publishing because the dock operator reads it from the
            // published button.
            this.ScreenKey = key as string;
            GlobalManager.EventAggreator.GetEvent<CurrentMenuItemExtendScreenEvent>().Publish(this);
        }

        /// <summary>
        /// 弹出新窗口命令
        /// </summary>
        [XmlIgnore]
        public ICommand ExtendWinCommand
        {
            get { return _extendWinCommand; }
            set
            {
                _extendWinCommand = value;
                this.NotifyChange();
            }
        }

        private void ExExtendWinCommand()
        {
            GlobalManager.EventAggreator.GetEvent<CurrentMenuItemExtendWinEvent>().Publish(this);
        }

    }

    /// <summary>
    /// 扩展到屏幕的数据
    /// </summary>
    public class ScreenData : ControlData
    {
        public string ScreenKey;
    }
}
