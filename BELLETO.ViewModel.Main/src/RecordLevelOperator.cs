/*
 * Edits whether record queries are limited and the maximum query depth, using a check box and a 1
 * to 8 up-down control wrapped in a stack panel. Values come from and go back to GlobalVMData
 * rather than the parameter store. The check box enables the up-down through its IsCheckedChanged
 * handler. Confirming saves both values, publishes RecordQueryLevelChangeEvent with the new depth
 * and rebuilds the controls; cancelling only rebuilds them from GlobalVMData.
 */
using System;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    public class RecordLevelOperator : ConfigControl
    {
        public RecordLevelOperator()
        {
            _controlNameKey = "QueryRecordLevelConfigLael";
            InitData();
        }

        /// <summary>
        /// Creates new control instances on every call, so handlers attached to the previous check
        /// box are not carried over. The up-down's starting IsEnabled is copied from the check box
        /// because the handler is attached only after IsChecked is set.
        /// </summary>
        protected sealed override void InitData()
        {
            ObjectControlS.Clear();

            _isRecordLevelCheck = new CheckBoxControlData
            {
                ControlNameKey = "QueryRecordLevelLabel",
                IsChecked = GlobalVMData.IsOpenRecordQueryLevel
            };
            _isRecordLevelCheck.IsCheckedChanged += _isRecordLevelCheckIsCheckedChanged;
            _RecordLevelDesc = new StackPanelControlData
            {
                TitleString = "录像查询最大深度 ",
                RelationObject = this
            };

            _RecordQueryLevel = new UpdownControlData<int>
            {
                ControlNameKey = "RecordQueryLevelData",
                IsEnabled = _isRecordLevelCheck.IsChecked,
                RelationObject = this,
                MinItem = 1,
                MaxItem = 8,
                DefaultItem = 3,
                SelectedItem = GlobalVMData.RecordQueryLevelNum
            };

            _RecordLevelDesc.ChildData = _RecordQueryLevel;
            // Only the check box and the stack panel go into the list; the up-down is reached
            // through the panel's ChildData.
            _objectControlS.Add(_isRecordLevelCheck);
            _objectControlS.Add(_RecordLevelDesc);
        }

        private void _isRecordLevelCheckIsCheckedChanged(object sender, EventArgs e)
        {
            var o = sender as CheckBoxControlData;
            if (o != null)
            {
                _RecordQueryLevel.IsEnabled = o.IsChecked;
            }
        }

        private CheckBoxControlData _isRecordLevelCheck;
        public CheckBoxControlData IsRecordLevelCheck
        {
            get { return _isRecordLevelCheck; }
            set
            {
                _isRecordLevelCheck = value;
                NotifyChange();
            }
        }

        private StackPanelControlData _RecordLevelDesc;
        public StackPanelControlData RecordLevelDesc
        {
            get { return _RecordLevelDesc; }
            set
            {
                _RecordLevelDesc = value;
                NotifyChange();
            }
        }

        private UpdownControlData<int> _RecordQueryLevel;
        public UpdownControlData<int> RecordQueryLevel
        {
            get { return _RecordQueryLevel; }
            set
            {
                _RecordQueryLevel = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// The published value is read back from GlobalVMData after assignment, so subscribers
        /// receive exactly what was stored.
        /// </summary>
        protected override void ExOKCommand()
        {
            GlobalVMData.IsOpenRecordQueryLevel = _isRecordLevelCheck.IsChecked;
            GlobalVMData.RecordQueryLevelNum = _RecordQueryLevel.SelectedItem;
            GlobalManager.EventAggreator.GetEvent<RecordQueryLevelChangeEvent>().Publish(GlobalVMData.RecordQueryLevelNum);
            base.ExOKCommand();
            InitData();
        }

        protected override void ExCancleCommand()
        {
            InitData();
        }
    }
}
