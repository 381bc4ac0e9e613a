/*
 * Keeps a set of video-window operators (ExVideoWinOperator tabs), tracks which video window is
 * selected across them and sends sound and volume to that window. New operators come from
 * GetVideoWinOper or from the name entered in ExOKCommand, which goes through the docking
 * operator. Each operator reports its selection to OperCurrentObjectChanged and leaves
 * ObjectControlS when its tab closes. Playback asks the current operator for a free or empty
 * window. GroupVideoWinOperator narrows this to one fixed operator per group, whose window count
 * follows the group's stored layout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
using LayoutTypes = WPFCtl.Simple.LayoutTypes;

namespace BELLETO.ViewModel.Main
{
    public class VideoViewOperator : ConfigControl
    {
        public VideoViewOperator()
        {
            // VideoDockOperator gets this instance, and ExOKCommand uses it to show new layouts.
            _dockingOper = new VideoDockOperator(this);
        }

        private VideoDockOperator _dockingOper;
        public VideoDockOperator DockingOper
        {
            get { return _dockingOper; }
            set { _dockingOper = value; }
        }

        private string _videoWinName;
        public string VideoWinName
        {
            get
            {
                return _videoWinName;
            }
            set
            {
                _videoWinName = value;
                NotifyChange();
            }
        }

        private VideoWin _selectedVideoWin;
        public VideoWin SelectedVideoWin
        {
            get
            {
                return _selectedVideoWin;
            }
            set
            {
                _selectedVideoWin = value;
                NotifyChange();
            }
        }

        

        #region 视频音频相关

        /// <summary>
        /// Sound starts enabled. The setter applies the new state to the selected window at once
        /// through IsSoundOpenChanged.
        /// </summary>
        private bool _isSoundOpen = true;
        public bool IsSoundOpen
        {
            get
            {
                return _isSoundOpen;
            }
            set
            {
                _isSoundOpen = value;
                IsSoundOpenChanged();
                NotifyChange();
            }
        }

        public string IsSoundOpenTip
        {
            get { return _isSoundOpen ? "设置静音" : "取消静音"; }
        }

        /// <summary>
        /// Reads and writes the volume of the selected window's player. With no selection or no
        /// player, the getter gives 0 and the setter does nothing and raises no change.
        /// </summary>
        public int Volume
        {
            get
            {
                if (_selectedVideoWin == null)
                {
                    return 0;
                }
                if (_selectedVideoWin.VideoPlayCtrl == null)
                {
                    return 0;
                }
                return _selectedVideoWin.VideoPlayCtrl.VideoVolumeCtrl.Volume;
            }
            set
            {
                if (_selectedVideoWin == null)
                {
                    return;
                }
                if(_selectedVideoWin.VideoPlayCtrl == null)
                {
                    return;
                }
                _selectedVideoWin.VideoPlayCtrl.VideoVolumeCtrl.Volume = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Returns 0 in the same cases as Volume.
        /// </summary>
        public int MaxVolume
        {
            get
            {
                if (_selectedVideoWin == null)
                {
                    return 0;
                }
                if(_selectedVideoWin.VideoPlayCtrl == null)
                {
                    return 0;
                }
                return _selectedVideoWin.VideoPlayCtrl.VideoVolumeCtrl.MaxVolume;
            }
        }

        /// <summary>
        /// Creates a new operator, makes it current and wires its tab-close and selection events.
        /// The returned operator is already in ObjectControlS.
        /// </summary>
        public VideoWinOperator GetVideoWinOper(string name, bool iskey)
        {
            var newViewWin = new ExVideoWinOperator
            {
                ParentObject = this
            };
            newViewWin.TabClosedEvent += OperRemoveFromCollectionEvent;
            if(iskey)newViewWin.ControlNameKey = name;
            else newViewWin.ControlName = name;
            newViewWin.ControlName = name;
            newViewWin.CurrentObjectChanged += OperCurrentObjectChanged;
            ObjectControlS.Add(newViewWin);
            _currentObject = newViewWin;
            NotifyChange();
            return newViewWin;
        }

        public void IsSoundOpenChanged()
        {
            if (_selectedVideoWin == null) return;
            if (_isSoundOpen)
                _selectedVideoWin.OpenAudio();
            else
                _selectedVideoWin.CloseAudio();
        }

        /// <summary>
        /// When another window is selected, the previous one loses audio and its selected state
        /// before the new one is handled.
        /// </summary>
        private void OperCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            var currWin = e.NewValue as VideoWin;
            if (_selectedVideoWin != null && _selectedVideoWin != currWin)
            {
                _selectedVideoWin.CloseAudio();
                _selectedVideoWin.IsSelected = false;
            }
            if (_selectedVideoWin != currWin)
            {
                if (currWin != null )
                {
                    // Audio opens only when sound is enabled, the window has an unchecked sound
                    // tag button and its use type is one of the five listed. Every other case
                    // closes it.
                    if (_isSoundOpen && currWin.SoundTagButton != null && !currWin.SoundTagButton.IsChecked)
                    {
                        if (currWin.VideoWinUseType == VideoWinUseTypes.RealTime
                            || currWin.VideoWinUseType == VideoWinUseTypes.ServerRecord
                            || currWin.VideoWinUseType == VideoWinUseTypes.LocalRecord
                            || currWin.VideoWinUseType == VideoWinUseTypes.RealTimeF
                            || currWin.VideoWinUseType == VideoWinUseTypes.ServerRecordF)
                            currWin.OpenAudio();
                        else
                            currWin.CloseAudio();
                    }
                    else
                        currWin.CloseAudio();
                }
                // A null window clears the selection.
                SelectedVideoWin = currWin;
                if (_selectedVideoWin != null) _selectedVideoWin.SetRelationSelected();
            }
        }

        private void OperRemoveFromCollectionEvent(object sender, EventArgs e)
        {
            var newViewWin = sender as VideoWinOperator;
            if (newViewWin != null)
                _objectControlS.Remove(newViewWin);
        }

        public AVideoWin GetPlayVideoWin()
        {
            try
            {
                // The parameter defaults to "True". A value bool.Parse rejects shows a message,
                // and a free window is still looked up afterwards.
                var bl = bool.Parse(GlobalManager.ParamM["AutoExpandWinShow", "True"]);
                if(bl)AutoSetWinCount();
            }
            catch (Exception)
            {
                MessageBox.Show("自动扩展失败");
            }
            // Returns null when the current operator is not a VideoWinOperator or the free window
            // is not a VideoWin.
            var vw = GetFreeVideoWin() as VideoWin;
            return vw;
        }

        private AVideoWin GetFreeVideoWin()
        {
            var currObj = _currentObject as VideoWinOperator;
            return currObj != null ? currObj.GetFreeWin() : null;
        }

        private void AutoSetWinCount()
        {
            var currObj = _currentObject as ExVideoWinOperator;
            if (currObj != null)
                currObj.AutoSetWinCount();
        }



        public AVideoWin GetEmptyVideoWin()
        {
            var voperator = _currentObject as VideoWinOperator;
            return voperator != null ? voperator.GetEmptyWin() : null;
        }

        /// <summary>
        /// CloseByObject and CleanData share this lock, so those two never walk ObjectControlS at
        /// the same time.
        /// </summary>
        private readonly object _lockObj = new object();
        public void CloseByObject(object obj)
        {
            lock (_lockObj)
            {
                // Every item in ObjectControlS is cast to VideoWinOperator.
                foreach (VideoWinOperator v in ObjectControlS)
                {
                    v.CloseByObject(obj);
                }
            }
        }

        public void SetVideoWinSelect(object relationObj)
        {
            var currObj = _currentObject as ExVideoWinOperator;
            if (currObj != null)
                currObj.SetVideoWinSelect(relationObj);
        }

        /// <summary>
        /// Rejects empty names, names with special characters and names already used by an
        /// operator, each with a message, before asking the docking operator to show the new
        /// layout. The config view closes only when that call succeeds.
        /// </summary>
        protected override void ExOKCommand()
        {
            if (string.IsNullOrEmpty(_videoWinName))
            {
                MessageBox.Show("名称不能为空");
                return;
            }
            if (!InputRegex.RegexInputData(RegexType.Exp_SpecialChar1, _videoWinName))
            {
                MessageBox.Show("名称不能包含特殊字符");
                return;
            }
            if (_objectControlS.Cast<VideoWinOperator>().Any(controldate => _videoWinName == controldate.ControlName))
            {
                MessageBox.Show("已存在相同名称的视频预览布局");
                return;
            }
            try
            {
                if (_dockingOper.ShowVideoWinControl(_videoWinName)) OnConfigClose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                // The entered name is cleared whether showing succeeded, failed or threw.
                _videoWinName = "";
                NotifyChange(@"VideoWinName");
            }
        }

        public override void CleanData()
        {
            lock (_lockObj)
            {
                foreach (VideoWinOperator ex in ObjectControlS)
                {
                    ex.CloseAllPlayWin();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Gives one group a single ExVideoWinOperator. Its windows are tagged with the group's name as
    /// HandleString, and its visible window count follows the layout stored in the group's
    /// RealTimeParam.
    /// </summary>
    public class GroupVideoWinOperator : VideoViewOperator
    {
        private readonly MGroup _mGroupItem;
        private readonly EntityOperator _encoderOper;
        private ExVideoWinOperator _videoWinOper;

        public ExVideoWinOperator VideoWinOper
        {
            get
            {
                return _videoWinOper;
            }
            set
            {
                _videoWinOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Starts at -1 so the first layout change always takes the growing branch of
        /// LayoutChanged.
        /// </summary>
        private int _videoWinCount = -1;

        /// <summary>
        /// HandleString must be set before InitData, which copies it to the operator's name and to
        /// its windows.
        /// </summary>
        public GroupVideoWinOperator(MGroup mGroup)
        {
            _mGroupItem = mGroup;
            HandleString = mGroup.Name;
            InitData();
        }

        protected sealed override void InitData()
        {
            // The enum's numeric value serves as the window count.
            _videoWinOper = new ExVideoWinOperator
            {
                LayoutType = LayoutType,
                LayoutCount = (int) LayoutType,
                ParentObject = this,
                ControlName = HandleString
            };

            _videoWinOper.CurrentObjectChanged += GroupVideoWinOperatorCurrentObjectChanged;
            foreach (VideoWin vw in _videoWinOper.ObjectControlS)
            {
                // Windows are tagged with the group name, the value the group loop test matches
                // windows by.
                vw.HandleString = HandleString;
            }
            ObjectControlS.Add(_videoWinOper);
            CurrentObject = _videoWinOper;
        }

        private void GroupVideoWinOperatorCurrentObjectChanged(object sender, DataChangedArgs args)
        {
            // Unlike the base handler, a null selection is ignored and audio does not depend on
            // the window's use type.
            var currWin = args.NewValue as VideoWin;
            if (currWin == null) return;
            if (SelectedVideoWin != null && SelectedVideoWin != currWin)
            {
                SelectedVideoWin.CloseAudio();
                SelectedVideoWin.IsSelected = false;
            }
            if (SelectedVideoWin != currWin)
            {
                if (IsSoundOpen && currWin.SoundTagButton != null && !currWin.SoundTagButton.IsChecked)
                {
                    currWin.OpenAudio();
                }
                else
                {
                    currWin.CloseAudio();
                }
                SelectedVideoWin = currWin;
                if (SelectedVideoWin != null) SelectedVideoWin.SetRelationSelected();
            }
        }

        #region 布局
        public LayoutTypes LayoutType
        {
            get
            {
                // An empty setting defaults to L_2X2 and is written back into the group.
                // Enum.Parse throws on a name the enum lacks.
                if (string.IsNullOrEmpty(_mGroupItem.RealTimeParam)) _mGroupItem.RealTimeParam = LayoutTypes.L_2X2.ToString();
                return (LayoutTypes)Enum.Parse(typeof(LayoutTypes), _mGroupItem.RealTimeParam);
            }
            set
            {
                // Applies the layout to the window operator before storing its name in the group.
                _videoWinOper.SetLayoutCmd.Execute(value);
                _mGroupItem.RealTimeParam = value.ToString();
                NotifyChange();
            }
        }

        public System.Windows.Media.ImageSource LayoutImage
        {
            // The image resource key is built from the layout's numeric value.
            get { return ResourceCom.GetImageSource("BTViewLayout_" + (int)LayoutType + "Source"); }
        }

        private ICommand _setLayoutCommand;
        public ICommand SetLayoutCmd
        {
            get
            {
                return _setLayoutCommand ?? (_setLayoutCommand = new DelegateCommand(param => ExSetLayoutCommand(param)));
            }
        }

        private void ExSetLayoutCommand(object obj)
        {
            // A null parameter is ignored; a failed cast or layout change is reported in a
            // message.
            if (obj == null)
            {
                return;
            }
            try
            {
                LayoutType = (LayoutTypes)obj;
                SetLayoutTemplate();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void SetLayoutTemplate()
        {
            // Reads LayoutType back from the group setting the setter has just written.
            LayoutChanged((int)LayoutType);
            _videoWinCount = (int)LayoutType;
            NotifyChange();
        }

        private void LayoutChanged(int layoutCount)
        {
            // Going from a count of 9 to 4 shows windows 0–3 and collapses 4–8. Going back to 9
            // shows 0–8 and, with 9 windows already present, adds none.
            var winList = _videoWinOper.ObjectControlS;
            var iCount = winList.Count;
            if (layoutCount >= _videoWinCount)
            {
                for (var i = 0; i < layoutCount; i++)
                {
                    if (i < iCount)
                        ((VideoWin)winList[i]).HostVis = Visibility.Visible;
                    else
                    {
                        // New windows are appended only when the layout needs more windows than
                        // exist.
                        var vw = new VideoWin();
                        winList.Add(vw);
                    }
                }
            }
            else if (layoutCount < _videoWinCount)
            {
                for (var i = 0; i < layoutCount; i++)
                    ((VideoWin)winList[i]).HostVis = Visibility.Visible;
                for (var i = layoutCount; i < _videoWinCount; i++)
                    ((VideoWin)winList[i]).HostVis = Visibility.Collapsed;
            }
            NotifyChange();
        } 
        #endregion
    }
}
