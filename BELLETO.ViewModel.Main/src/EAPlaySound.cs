/*
 * Edits a play-sound alarm action. It is a view model over an MEAPlaySound that chooses between
 * the default sound and a client .wav file. It offers two menu items: a checkbox that turns alarm
 * audio playback on or off, and a command that opens a settings window. Values live both in the
 * action object and in the global GlobalManager.ParamM store; InitData reads the store at
 * construction and after a successful edit, while ConfigTestAdd and the checkbox handler write it
 * back. Editing works on a deep copy shown in its own window, so the current action changes only
 * when that copy reports success.
 */
using System;
using Microsoft.Win32;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using System.IO;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 声音动作
    /// </summary>
    [Serializable]
    public class EAPlaySound : AAction
    {
        /// <summary>
        ///开始播放声音
        /// </summary>
        private IsCheckedMenuItemControlData _openPlaySound;

        /// <summary>
        /// 声音文件设置
        /// </summary>
        public NormalMenuItemControlData _soundFileSet;

        #region ----构造函数----

        /// <summary>
        /// 构造
        /// </summary>
        public EAPlaySound(MAAction action)
            : base(null, action)
        {
            // InitData writes through the IsDefaultSound and ClientFilePath properties, which cast
            // _actionItem to MEAPlaySound, so the action passed in must be of that type or
            // construction throws InvalidCastException.
            InitData();
            _soundFileSet = new NormalMenuItemControlData
            {
                ControlName = "报警音频设置",
                ControlCommand = new DelegateCommand(ExSoundFileSet)
            };
            var openSoundS = GlobalManager.ParamM["IsOpenPlaySound", bool.FalseString];
            bool openSound;
            // The flag is stored as text; a value that does not parse as a boolean counts as true,
            // so playback is on when the saved setting is unreadable.
            if (!bool.TryParse(openSoundS, out openSound))
                openSound = true;
            _openPlaySound = new IsCheckedMenuItemControlData { ControlName = "播放报警音频", IsChecked = openSound };
            // The handler is attached only after IsChecked is set, so the initial value is not
            // written back; each later toggle is persisted.
            _openPlaySound.IsCheckedChanged += OpenPlaySoundIsCheckedChanged;
        }

        #endregion

        #region ---方法----

        private MEAPlaySound ActionObject
        {
            get { return (MEAPlaySound)_actionItem; }
        }

        public IsCheckedMenuItemControlData OpenPlaySound
        {
            get { return _openPlaySound; }
            set { _openPlaySound = value; }
        }


        public NormalMenuItemControlData SoundFileSet
        {
            get { return _soundFileSet; }
        }
        /// <summary>
        /// Reloads the sound choice and client path from ParamM into the current action object; an
        /// IsDefaultSound value that does not parse falls back to the default sound.
        /// </summary>
        protected sealed override void InitData()
        {
            var isDefaultSound = GlobalManager.ParamM["IsDefaultSound", bool.TrueString];
            bool iv;
            if (!bool.TryParse(isDefaultSound, out iv))
                iv = true;
            IsDefaultSound = iv;
            ClientFilePath = GlobalManager.ParamM["ClientFilePath"];
        }

        /// <summary>
        /// 播放报警音频复选框事件
        /// </summary>        
        private void OpenPlaySoundIsCheckedChanged(object sender, EventArgs e)
        {
            // Saved as "True" or "False", the same text form the constructor parses back.
            GlobalManager.ParamM["IsOpenPlaySound"] = _openPlaySound.IsChecked.ToString();
        }

        #region ----属性----

        /// <summary>
        /// 默认声音
        /// </summary>
        public bool IsDefaultSound
        {
            get { return ActionObject.IsDefaultSound; }
            set
            {
                ActionObject.IsDefaultSound = value;
                NotifyChange("IsDefaultSound");
            }
        }

        /// <summary>
        /// 客户端声音
        /// </summary>
        public bool IsClientSound
        {
            // IsClientSound and IsDefaultSound read and write the same flag, inverted, so setting
            // one to true sets the other to false.
            get { return !ActionObject.IsDefaultSound; }
            set
            {
                ActionObject.IsDefaultSound = !value;
                NotifyChange("IsClientSound");
            }
        }

        /// <summary>
        /// 音频文件路径
        /// </summary>
        public string ClientFilePath
        {
            get { return ActionObject.ClientFilePath; }
            set
            {
                ActionObject.ClientFilePath = value;
                NotifyChange("ClientFilePath");
            }
        }

        /// <summary>
        /// 编辑命令
        /// </summary>        
        protected override void ExEditCommand()
        {
            var openFileDia = new OpenFileDialog { Filter = "声音文件(.wav)|*.wav" };
            var result = openFileDia.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true changes the path, while
            // cancelling or closing the dialog leaves it as it was.
            if (result.GetValueOrDefault() && result.HasValue)
            {
                ClientFilePath = openFileDia.FileName;
            }
        }

        /// <summary>
        /// 配置检测与添加
        /// </summary>
        /// <param name="isPre"></param>
        /// <returns></returns>
        public override bool ConfigTestAdd(bool isPre = false)
        {
            // The path checks only apply to a client sound; with the default sound the method just
            // saves the flag and returns true.
            if (!IsDefaultSound)
            {
                if (string.IsNullOrEmpty(ClientFilePath))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("请选择音频文件！");
                    return false;
                }
                if (!File.Exists(ClientFilePath))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("文件路径不存在！");
                    return false;
                }
                //保存客户端声音路径
                GlobalManager.ParamM["ClientFilePath"] = ClientFilePath;
                //将客户端的声音保存给预览使用
                var desPath = AppDomain.CurrentDomain.BaseDirectory + @"SysData\PlaySound\ClientFile.wav";
                // File.Copy without the overwrite flag throws if the target exists, so any earlier
                // copy is deleted first and the preview file always holds the last accepted client
                // file.
                if (File.Exists(desPath))
                    File.Delete(desPath);
                File.Copy(ClientFilePath, desPath);
            }
            //保存默认声音还是客户端声音
            GlobalManager.ParamM["IsDefaultSound"] = IsDefaultSound.ToString();
            return true;
        }

        /// <summary>
        /// 声音文件设置
        /// </summary>        
        private void ExSoundFileSet(object sender)
        {
            // The settings window edits a deep copy, so closing it without success leaves
            // _actionItem untouched.
            var tempAction = CloneCom.DeepCopy(_actionItem);
            var eaPlaySound = new EAPlaySound(tempAction);
            var windowData = new WindowData
            {
                WinName = "设置声音动作参数",
                RefStr = "EAPlaySoundCtl",
                DataContext = eaPlaySound
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
            // The result is read once Publish returns; only a copy that reports IsConfigSucceed
            // replaces _actionItem, and InitData then re-reads the values saved in ParamM.
            if (eaPlaySound.IsConfigSucceed)
            {
                _actionItem = eaPlaySound.ActionItem;
                InitData();
            }
        }

        #endregion

        #endregion
    }
}
