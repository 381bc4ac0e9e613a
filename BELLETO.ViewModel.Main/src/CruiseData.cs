/*
 * Edits one cruise plan: a named, ordered list of preset stops, each with a preset index, title
 * and dwell time. The constructor copies the plan's stop list into LoucsCollection, and the Add,
 * Up, Down and Del commands change only that copy. OnOKCommand validates the input, writes the
 * copy back to the plan, and then either adds the plan to the shared list in the assist object and
 * saves it, or raises the edit notification. New stops are taken from the preset operator's
 * current preset, and the selection then steps to the next configured preset so several stops can
 * be added in a row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using Toolkit = Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class CruiseData:ConfigControl
    {
        private readonly MCruiseDataAssist _cruiseDataA;
        /// <summary>
        /// Not readonly because EditObjectNotified replaces it with the edited copy's item.
        /// </summary>
        private MCruiseData _cruiseDataItem;
        public MCruiseData CruiseDataItem
        {
            get { return _cruiseDataItem; }
        }

        #region 构造函数
        public CruiseData( MCruiseData cruiseData, MCruiseDataAssist cruiseDataA, Entity encoder)
        {
            _cruiseDataItem = cruiseData;
            _cruiseDataA = cruiseDataA;
            _presetInfoOper = new PTZPresetOperator(encoder);
            // The collection is a separate copy of the list, so adding, removing or reordering
            // stops leaves the plan's list untouched until OnOKCommand copies it back; the stop
            // objects themselves are shared.
            _loucsCollection = new ObservableCollection<MLoucsData>(cruiseData.LoucsDataList);
        }
        #endregion

        public string Name
        {
            get
            {
                return _cruiseDataItem.Name;
            }
            set
            {
                _cruiseDataItem.Name = value;
            }
        }

        /// <summary>
        /// Dwell time given to each stop that ExAddCmd creates; the setter raises no change
        /// notification.
        /// </summary>
        private int _timeSpan = 10;
        public int TimeSpan
        {
            get { return _timeSpan; }
            set { _timeSpan = value; }
        }

        private MLoucsData _currentLoucsData;
        public MLoucsData CurrentLoucsData
        {
            get { return _currentLoucsData; }
            set
            {
                _currentLoucsData = value; this.NotifyChange();
            }
        }
        /// <summary>
        /// -1 means nothing is selected; ExUpCmd, ExDownCmd and ExDelCmd use this index as the
        /// position of the selected stop.
        /// </summary>
        private int _currentItemIndex=-1;
        public int CurrentItemIndex
        {
            get { return _currentItemIndex; }
            set
            {
                _currentItemIndex = value; this.NotifyChange();
            }
        }

        private ObservableCollection<MLoucsData> _loucsCollection;
        public ObservableCollection<MLoucsData> LoucsCollection
        {
            get { return _loucsCollection; }
            set {  _loucsCollection = value; this.NotifyChange(); }
        }

        private readonly PTZPresetOperator _presetInfoOper;
        public PTZPresetOperator PresetInfoOper
        {
            get { return _presetInfoOper; }
        }


        #region "操作"

        protected override void ExOKCommand()
        {
            OnOKCommand();
        }

        /// <summary>
        /// Returns false and changes nothing when TestOKData rejects the input. Add mode appends
        /// the plan to the assist list, saves it and registers this object with the parent as its
        /// current object; Edit mode raises the object notification instead. In both modes the
        /// parent is re-enabled and told that IsEditEnable changed before the base OK step runs.
        /// </summary>
        public bool OnOKCommand()
        {
            // 检查数据正确性
            if (!TestOKData())
                return false;
            // The stop list is written back only after validation has passed, so a rejected OK
            // leaves the plan's own list as it was.
            _cruiseDataItem.LoucsDataList = LoucsCollection.ToList();
            // 更新数据
            if (ConfigType == ConfigStatusTypes.Edit)
            {
                this.OnObjectNotified();
            }
            else if (ConfigType ==  ConfigStatusTypes.Add)
            {
                _cruiseDataA.CruiseDataList.Add(_cruiseDataItem);
                _cruiseDataA.SaveData();

                InitData();
                ParentObject.ObjectControlS.Add(this);
                ParentObject.CurrentObject = this;
            }
            ParentObject.IsEnabled = true;
            ParentObject.NotifyChange("IsEditEnable");

            base.ExOKCommand();
            return true;
        }
        protected override void ExDelCommand()
        {
            // A disabled object is ignored. The plan is taken out of both the stored list and the
            // parent's controls before the save, so the saved data no longer holds it.
            if (!IsEnabled) return;
            _cruiseDataA.CruiseDataList.Remove(_cruiseDataItem);
            ParentObject.ObjectControlS.Remove(this);
            _cruiseDataA.SaveData();
            base.ExDelCommand();
        }
        public void OnDelCommand()
        {
            this.ExDelCommand();
        }

        protected override void ExCancleCommand()
        {
            // Only a CruiseDataOperator parent is restored: it is re-enabled and its EditObject
            // points back at its current object.
            var pptzDetail = ParentObject as CruiseDataOperator;
            if (pptzDetail != null)
            {
                pptzDetail.IsEnabled = true;
                pptzDetail.EditObject = (ConfigControl)pptzDetail.CurrentObject;
                pptzDetail.NotifyChange("IsEditEnable");
            }
            ConfigType = ConfigStatusTypes.Show;
            base.ExCancleCommand();
        }
        /// <summary>
        /// For a CruiseData sender, this object takes over the sender's plan item. The old item is
        /// replaced at the same position in the stored list, which keeps plan order, the list is
        /// saved, and the stop copy is rebuilt from the new item. Any other sender only reaches the
        /// base handler.
        /// </summary>
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            var tmpCruiseData = sender as CruiseData;
            if (tmpCruiseData != null)
            {
                int index = _cruiseDataA.CruiseDataList.IndexOf(_cruiseDataItem);
                _cruiseDataA.CruiseDataList.Remove(_cruiseDataItem);
                _cruiseDataA.CruiseDataList.Insert(index, tmpCruiseData._cruiseDataItem);
                _cruiseDataA.SaveData();
                _cruiseDataItem = tmpCruiseData._cruiseDataItem;
                IsEnabled = true;
                LoucsCollection = new ObservableCollection<MLoucsData>(_cruiseDataItem.LoucsDataList);
            }
            base.EditObjectNotified(sender, e);
        }
        #endregion

        private ICommand _addCmd;
        public ICommand AddCmd
        {
            get
            {
                return _addCmd ?? (_addCmd = new DelegateCommand(p => ExAddCmd()));
            }
        }

        /// <summary>
        /// Does nothing when no preset is selected. Example: with presets 0 to 4, preset 1
        /// selected, preset 2 without an image and preset 3 with one, a stop for preset 1 is added
        /// and the selection moves to 3. If the selection is the last preset, or no later preset is
        /// configured, the selection stays where it is.
        /// </summary>
        private void ExAddCmd()
        {
            if (_presetInfoOper.CurrentObject == null)
                return;
            MLoucsData data = new MLoucsData
            {
                TimeSpan = _timeSpan,
                PreTitle = ((PTZPreset)_presetInfoOper.CurrentObject).Name,
                PreIndex = ((PTZPreset)_presetInfoOper.CurrentObject).PreIndex
            };
            _loucsCollection.Add(data);

            int index = _presetInfoOper.ObjectControlS.IndexOf(_presetInfoOper.CurrentObject);
            if (index < _presetInfoOper.ObjectControlS.Count - 1)
            {
                int nextindex = -1;
                for (int i = index + 1; i < _presetInfoOper.ObjectControlS.Count; i++)
                {
                    PTZPreset preInfo = (PTZPreset)_presetInfoOper.ObjectControlS[i];
                    // Visible ConfigedVis means the preset has a stored snapshot path, which marks
                    // it as set.
                    if (preInfo.ConfigedVis == Visibility.Visible)
                    {
                        nextindex = i;
                        break;
                    }
                }
                if ( nextindex!=-1)
                    _presetInfoOper.CurrentObject = _presetInfoOper.ObjectControlS[nextindex];
            }
        }

        private ICommand _upCmd;
        public ICommand UpCmd
        {
            get
            {
                return _upCmd ?? (_upCmd = new DelegateCommand(p => ExUpCmd()));
            }
        }

        private void ExUpCmd()
        {
            int itemcnt = _loucsCollection.Count;
            // Needs at least two stops and a selected stop; the move itself uses
            // _currentItemIndex. Example: index 2 moves to 1, while index 0 stays.
            if (itemcnt <= 1 ||_currentLoucsData==null)    
                return;
            if ( _currentItemIndex > 0)
            {
                _loucsCollection.Move(_currentItemIndex,_currentItemIndex-1);
            }
        }

        private ICommand _downCmd;
        public ICommand DownCmd
        {
            get
            {
                return _downCmd ?? (_downCmd = new DelegateCommand(p => ExDownCmd()));
            }
        }
        private void ExDownCmd()
        {
            int itemcnt = _loucsCollection.Count;
            if (itemcnt <= 1 || _currentLoucsData == null)
                return;
            // Example: with 3 stops, index 1 moves to 2, while index 2 is already last and stays.
            if (_currentItemIndex +1< itemcnt)
            {
                _loucsCollection.Move(_currentItemIndex, _currentItemIndex + 1);
            }
        }

        private ICommand _delCmd;

        public ICommand DelCmd
        {
            get
            {
                return _delCmd ?? (_delCmd = new DelegateCommand(p => ExDelCmd()));
            }
        }

        /// <summary>
        /// Removes the selected stop and then selects the stop now at the same position, or else
        /// the one before it. Example: with 3 stops and index 2 removed, 2 stops remain, so index 1
        /// is selected. Removing the only stop leaves CurrentLoucsData as it was.
        /// </summary>
        private void ExDelCmd()
        {
            if (_currentItemIndex < 0)
                return;
            int index = _currentItemIndex;
            _loucsCollection.Remove(_currentLoucsData);
            if (index < _loucsCollection.Count)
            {
                CurrentLoucsData = _loucsCollection[index];
            }
            else if (index >= _loucsCollection.Count && index >= 1)
            {
                CurrentLoucsData = _loucsCollection[index - 1];
            }           
        }

        /// <summary>
        /// Shows a message and returns false at the first failed rule: the name must not be empty,
        /// must not be used by another plan, and there must be at least one stop. In Add mode the
        /// name is checked against the whole stored list; in Edit mode the check also receives the
        /// item of the parent's current CruiseData.
        /// </summary>
        private bool TestOKData()
        {
            if (string.IsNullOrEmpty(_cruiseDataItem.Name))
            {
                Toolkit.MessageBox.Show("方案名称不能为空");
                return  false ;
            }
            if (ConfigType == ConfigStatusTypes.Add && ConfigHepler.NameContains(_cruiseDataA.CruiseDataList, _cruiseDataItem.Name))
            {
                Toolkit.MessageBox.Show("方案名称已存在");
                return false;
            }

            if (ConfigType == ConfigStatusTypes.Edit && ConfigHepler.NameContains(_cruiseDataA.CruiseDataList, ((CruiseData)ParentObject.CurrentObject).CruiseDataItem, _cruiseDataItem.Name))
            {
                Toolkit.MessageBox.Show("方案名称已存在！");
                return false;
            }

            if (LoucsCollection.Count == 0)
            {
                Toolkit.MessageBox.Show("预置位信息不能为空！");
                return false;
            }

            return true;
        }


    }

}
