/*
 * Keeps the PTZ cruise entries for one encoder and can run a background loop that moves the camera
 * through the presets of the selected entry. The entries come from a CruiseData.xml path built
 * from the encoder's handle string. Editing happens on a second operator that is built for the
 * same encoder and shown in its own window. While that window is open, add and edit put a
 * CruiseData in Add or Edit state into EditObject and set IsEnabled to false. When the window
 * closes, WinClosing raises ObjectNotified, and the first operator's EditObjectNotified takes the
 * window's data and rebuilds its list if it was refreshed. Setting IsStartCruise to true starts a
 * thread that reads _isStartCruise and CurrentObject; setting it to false aborts that thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using System.Windows;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// PTZ巡航控制器
    /// </summary>
    public class CruiseDataOperator : ConfigControl
    {

        /// <summary>
        /// PTZ巡航数据
        /// </summary>
        private MCruiseDataAssist _cruiseDataA;

        /// <summary>
        /// PTZ 窗口操作接口
        /// </summary>
        private readonly MIPTZControl _ptzCtrl;
        /// <summary>
        /// 编码器实体
        /// </summary>
        private readonly Entity _relationEncoder;

        /// <summary>
        /// 配置调试窗口编辑对象
        /// </summary>
        private ConfigControl _editObject;

        /// <summary>
        /// 是否开始巡航
        /// </summary>
        private bool _isStartCruise;

        //巡线处理线程
        private Thread _cruisThread;

        /// <summary>
        /// PTZ巡航控制器
        /// </summary>
        /// <param name="encoder">编码器实体</param>
        public CruiseDataOperator(Entity encoder)
        {
            _relationEncoder = encoder;
            _ptzCtrl = _relationEncoder.EntityItem.EncoderCtrl.PTZCtrl;
		    // The '/' to '_' swap keeps the handle as one folder name; a handle "a/b" gives
		    // "MonitorManage\PTZPresentInfo\a_b\CruiseData.xml" before GetConfigFilename resolves
		    // it.
		    var filePath = "MonitorManage\\PTZPresentInfo\\" + _relationEncoder.HandleString.Replace('/', '_') + "\\CruiseData.xml";
            filePath = GlobalMethod.GetConfigFilename(filePath);
            _cruiseDataA = new MCruiseDataAssist(filePath);
            // The handler is hooked up before InitData, so EditObject follows the selection from
            // the start.
            CurrentObjectChanged += CruiseDataOperatorCurrentObjectChanged;
            InitData();
        }

        /// <summary>
        /// 当前对象发生变化处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CruiseDataOperatorCurrentObjectChanged(object sender, EventArgs e)
        {
            // An edit object that is still in Add or Edit state is kept when the selection moves,
            // so an unsaved edit is not replaced.
            if (_editObject == _currentObject) return;
            if (_editObject != null && _editObject.ConfigType != ConfigStatusTypes.Normal) return;
            _editObject = _currentObject as ConfigControl;
            NotifyChange();
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            // Items and selection are reset first, so nothing from before a refresh stays in the
            // list or stays selected.
            base.ObjectControlS.Clear();
            _currentObject = null;
            //将PTZ巡航数据转化成可视对象
            var items = _cruiseDataA.CruiseDataList.Select((mcruiseData) =>
                new CruiseData(mcruiseData, _cruiseDataA, _relationEncoder) { ParentObject = this });
            foreach (var ptz in items)
            {
                base.ObjectControlS.Add(ptz);
            }
            base.InitData();
        }


        /// <summary>
        /// 配置窗口打开时，用于更改编辑对象的临时变量
        /// </summary>
        public ConfigControl EditObject
        {
            get { return _editObject; }
            set 
            { 
                _editObject = value;
                NotifyChange("EditObject");
            }
        }
        /// <summary>
        /// 设置项是否可编辑
        /// </summary>
        public bool IsEditEnable
        {
            // This is the inverse of IsEnabled. While an add or edit is pending, IsEnabled is
            // false, so the editing fields are enabled.
            get { return !_isEnabled; }
        }

        #region 播放巡航
        /// <summary>
        /// 是否开始巡航
        /// </summary>
        public bool IsStartCruise
        {
            get { return _isStartCruise; }
            set
            {
                // The field is written before IsStartCruiseChanged because that method reads it,
                // and may reset it to false when nothing is selected. NotifyChange runs afterwards
                // so the view shows the corrected value.
                _isStartCruise = value;
                IsStartCruiseChanged();
                NotifyChange();
            }
        }
        /// <summary>
        /// 打开配置窗体命令
        /// </summary>
        private ICommand _openConfigWinCmd;
        /// <summary>
        /// 打开配置窗体命令
        /// </summary>
        public ICommand OpenConfigWinCmd
        {
            get
            {
                // The command is created on first access and the same instance is returned after
                // that.
                return _openConfigWinCmd ?? (_openConfigWinCmd =
                           new DelegateCommand(p => ExOpenConfigWinCmd()));
            }
        }
        /// <summary>
        /// 执行打开配置窗体命令
        /// </summary>
        private void ExOpenConfigWinCmd()
        {
            // The window works on a separate operator for the same encoder and path, so this list
            // only changes when that operator notifies back.
            CruiseDataOperator cruiseData = new CruiseDataOperator(_relationEncoder);
            // WinClosing on the window's operator raises ObjectNotified, which calls this
            // instance's EditObjectNotified.
            cruiseData.ObjectNotified += EditObjectNotified;
            WindowData windowData = new WindowData
            {
                WinName = "巡航配置",
                RefStr = "CuriseDataConfigCtl",
                DataContext = cruiseData
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
        }
        /// <summary>
        /// 执行新增一个PTZ巡航配置
        /// </summary>
        protected override void ExAddCommand()
        {
            var cruiseData = new MCruiseData();
            cruiseData.Name = ConfigHepler.GetFreeName(_cruiseDataA.CruiseDataList, "巡航");
            // The new item is not added to ObjectControlS here; it only shows in the list after it
            // is saved and the list is reloaded through EditObjectNotified.
            CruiseData _cruiseData = new CruiseData(cruiseData, _cruiseDataA, _relationEncoder)
                                         {
                                             ParentObject = this,
                                             ConfigType = ConfigStatusTypes.Add
                                         };
            EditObject = _cruiseData; 

            // IsEnabled false marks edit mode. WinClosing checks it to detect a pending edit, and
            // ExEditCommand does the same.
            IsEnabled = false;
            NotifyChange("IsEditEnable");
        }
        /// <summary>
        /// 执行编辑选择的PTZ巡航
        /// </summary>
        protected override void ExEditCommand()
        {
            var curruiseData = _currentObject as CruiseData;
            if (curruiseData != null)
            {
                // The form edits a deep copy, so the listed item stays unchanged until the edit is
                // confirmed.
                var cruiseData = CloneCom.DeepCopy(curruiseData.CruiseDataItem);
                CruiseData _cruiseData=new CruiseData(cruiseData, _cruiseDataA, _relationEncoder)
                                           {
                                               ParentObject = this,
                                               ConfigType = ConfigStatusTypes.Edit
                                           };
                // A notification from the copy reaches the original list item's own
                // EditObjectNotified.
                _cruiseData.ObjectNotified += curruiseData.EditObjectNotified; 
                EditObject = _cruiseData; 

                IsEnabled = false;
                NotifyChange("IsEditEnable");
            }
        }
        /// <summary>
        /// 执行删除选择的PTZ巡航
        /// </summary>
        protected override void ExDelCommand()
        {
            var curruiseData = _currentObject as CruiseData;
            // The item is captured first, because the selection is cleared through
            // SetCurrentSimpleDel before the item runs its own delete.
            SetCurrentSimpleDel(null);
            if (curruiseData != null) curruiseData.OnDelCommand();
        }
        /// <summary>
        /// 窗体编辑对象消息推送函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void EditObjectNotified(object sender, System.EventArgs e)
        {
            //将编辑窗体中的数据加载到列表集合中
            var cruiseDataOpe = (CruiseDataOperator)sender;
            //cruiseA数据已更新
            if (cruiseDataOpe._cruiseDataA.IsRefresh)
            {
                // This instance takes over the window's data assist and rebuilds the list from it.
                // InitData also clears the selection.
                _cruiseDataA = cruiseDataOpe._cruiseDataA;
                InitData();
                // A running cruise is stopped because the list and selection were just rebuilt.
                // The cruise thread stops the current cycle once CurrentObject is no longer its
                // entry.
                if (IsStartCruise) IsStartCruise = false;
                base.EditObjectNotified(sender, e);
                // SetRefreshed is called only after the list and the base handler have used the
                // refreshed data.
                _cruiseDataA.SetRefreshed();
            }
        }

        /// <summary>
        /// 开始或停止PTZ巡航
        /// </summary>
        private void IsStartCruiseChanged()
        {
            if (CurrentObject == null)
            {
                // With nothing selected, the field is reset to false. The IsStartCruise setter
                // still raises NotifyChange afterwards, so a bound toggle goes back to off.
                Xceed.Wpf.Toolkit.MessageBox.Show("请先设置巡航项！");
                _isStartCruise = false;
            }
            else if (_isStartCruise)
            {
                // Each start creates a new thread that runs TimersTimerElapsed for as long as
                // _isStartCruise stays true.
                _cruisThread = new Thread(TimersTimerElapsed);
                _cruisThread.Name = "CruiseThread";
                _cruisThread.Start();
                
            }
            else
            {
                if (_cruisThread != null && _cruisThread.IsAlive)
                {
                    _cruisThread.Abort();
                    // The reference is cleared so the next start always creates a new thread.
                    _cruisThread = null;
                }
            }
        }

        /// <summary>
        /// 延时计时执行命令事件处理
        /// </summary>
        public void TimersTimerElapsed()
        {
            // The outer loop repeats the whole cycle, and the inner loop checks before each step.
            // If the cruise is stopped, or a different entry is selected, the inner loop breaks
            // and the outer loop reads CurrentObject again.
            while (_isStartCruise)
            {
                var cruise = CurrentObject as CruiseData;
                if (cruise == null) break;
                // The entry count is read once per cycle.
                int LoucCount = cruise.LoucsCollection.Count;
                for (int i = 0; i < LoucCount; i++)
                {
                    if (!_isStartCruise || cruise != CurrentObject)
                    {
                        break;
                    }
                    // Example: two entries with PreIndex 3 and 7 and TimeSpan 5 and 10. The camera
                    // goes to preset 3, waits 5000 ms, goes to preset 7, waits 10000 ms, and then
                    // the cycle repeats.
                    _ptzCtrl.PTZPresetSet(PTZPresetTypes.GOTO_PRESET,
                                          cruise.LoucsCollection[i].PreIndex);
                    // TimeSpan is in seconds; the factor of 1000 converts it to the milliseconds
                    // Thread.Sleep takes.
                    Thread.Sleep(cruise.LoucsCollection[i].TimeSpan * 1000);
                }
            }
        }
        #endregion
        /// <summary>
        /// 窗口关闭前，退出处理函数
        /// </summary>
        /// <returns>当返回为true时不关闭，false关闭</returns>
        public override bool WinClosing()
        {
            // IsEnabled false means an add or edit is still open. A Yes that saves successfully
            // leaves edit mode; a failed save returns true so the window stays open. Answering No
            // falls through, so the pending edit is not saved.
            if (!IsEnabled)
            {
                var result = Xceed.Wpf.Toolkit.MessageBox.Show("巡航设置处于编辑状态，是否保存数据", "提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // _editObject is assumed to be a CruiseData here, which ExAddCommand and
                    // ExEditCommand both set.
                    if (((CruiseData) _editObject).OnOKCommand())
                    {
                        IsEnabled = true;
                        NotifyChange("IsEditEnable");
                    }
                    else return true;
                }
            }
            // Notifies the operator that opened this window, so it can take over the data.
            OnObjectNotified();
            return false;
        }
    }
}
