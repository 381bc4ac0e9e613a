/*
 * Keeps the list of plan view models built from MPlanAssist's PlanList and runs the add, edit and
 * delete commands for them. Add and edit each build a separate VMPlan, the edit one on a deep copy
 * of the model, and publish it in a configuration window through the event aggregator. Delete
 * removes the model and saves at once. In Config mode the selected plan also becomes EditObject,
 * unless an add or edit is still open; EditTest applies the same guard to new commands.
 */
using System.Windows;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class PlanOperator : ConfigControl
    {
        readonly MPlanAssist _mPlanA;

        public PlanOperator(MPlanAssist mPlanA, ContentModels model)
        {
            _mPlanA = mPlanA;
            if (model == ContentModels.Config)
            {
                // Config mode turns IsCanEdit off and makes the selection drive EditObject; other
                // modes leave both as they are.
                _isCanEdit = false;
                CurrentObjectChanged += PlanOperatorCurrentObjectChanged;
            }
            
            InitData();
        }

        void PlanOperatorCurrentObjectChanged(object sender, System.EventArgs e)
        {
            if (_editObject == _currentObject) return;
            // Selection changes are ignored while EditObject is in any state other than Show, so
            // an unsaved add or edit stays in the editor.
            if (_editObject != null && _editObject.ConfigType != ConfigStatusTypes.Show) return;
            EditObject = _currentObject as ConfigControl;
        }
        #region 基础数据操作
        protected sealed override void InitData()
        {
            // Rebuilding from the model starts from an empty list, so calling InitData again does
            // not duplicate plans.
            ObjectControlS.Clear();
            foreach (MPlan item in _mPlanA.PlanList)
            {
                ObjectControlS.Add(new VMPlan(item, _mPlanA) { ParentObject = this, ConfigType = ConfigStatusTypes.Show });
            }
            // With no plans the list is disabled and ShowPic is true; ShowPic is always the
            // inverse of IsEnabled here.
            IsEnabled = ObjectControlS.Count > 0;
            ShowPic = !IsEnabled;
            // The command expects ParentObject.RelationObject to be a ContentData and turns its
            // IsExplorer off.
            _controlCommand = new DelegateCommand(param =>
                {
                    ((ContentData)ParentObject.RelationObject).IsExplorer = false; 
                }
            );
            base.InitData();
        }
        ConfigControl _editObject;

        public ConfigControl EditObject
        {
            get { return _editObject; }
            set
            {
                _editObject = value;
                NotifyChange();
            }
        }

        bool _showPic;

        public bool ShowPic
        {
            get { return _showPic; }
            set
            {
                _showPic = value;
                NotifyChange();
            }
        }
        
        bool _isCanEdit;

        public bool IsCanEdit
        {
            get { return _isCanEdit; }
            set
            {
                _isCanEdit = value;
                NotifyChange();
            }
        }

        protected override void ExAddCommand()
        {
            if (!EditTest()) return;
            // GetFreeName picks an unused name in PlanList built on the given prefix; the new
            // MPlan is not put into PlanList here.
            var mPlan = new MPlan { Name = ConfigHepler.GetFreeName(_mPlanA.PlanList, "预案") };
            var plan = new VMPlan(mPlan, _mPlanA) { ParentObject = this };
            plan.ParentObject = this;
            plan.ParentObject.ObjectControlS = ObjectControlS;
            plan.ConfigType = ConfigStatusTypes.Add;
            var window = new WindowData() { WinName = "预案配置", RefStr = "PlanConfigCtl", DataContext = plan };
            // The window shows the control registered as PlanConfigCtl with the new plan as its
            // DataContext; nothing here waits for the window to close.
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(window);
        }

        protected override void ExEditCommand()
        {
            var plan = _currentObject as VMPlan;
            if (plan != null)
            {
                // Editing works on a deep copy, so the live plan keeps its data until the copy
                // raises ObjectNotified, which is routed to the original's EditObjectNotified.
                var mPlan = plan.MPlanItem.DeepCopy();
                var editPlan = new VMPlan(mPlan, _mPlanA) { ParentObject = this };
                editPlan.ParentObject = this;
                editPlan.ParentObject.ObjectControlS = ObjectControlS;
                editPlan.ConfigType = ConfigStatusTypes.Edit;
                editPlan.ObjectNotified += plan.EditObjectNotified;
                var window = new WindowData() { WinName = "预案配置", RefStr = "PlanConfigCtl", DataContext = editPlan };
                GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(window);
            }
        }

        protected override void ExDelCommand()
        {
            // With nothing selected, only the base command runs; the model is not touched and
            // nothing is saved.
            if (_currentObject == null)
            {
                base.ExDelCommand();
                return;
            }
            var plan = _currentObject as VMPlan;
            // If the selection is not a VMPlan, DelectObject gets null and the model list is left
            // alone, but SaveData still runs.
            DelectObject(plan);
            if (plan != null) _mPlanA.PlanList.Remove(plan.MPlanItem);
            _mPlanA.SaveData();
            base.ExDelCommand();
        }

        private bool EditTest()
        {
            // Any EditObject that is not in Show state blocks the operation and shows a message
            // box.
            if (_editObject != null && _editObject.ConfigType != ConfigStatusTypes.Show)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("目前处于编辑状态，请保存或取消后再执行其他操作！");
                return false;
            }
            return true;
        }

        public void CloseAllExplorer()
        {
            // The loop casts each entry to VMPlan, which is the type InitData fills the list with.
            foreach (VMPlan item in ObjectControlS)
            {
                item.CloseAllExplorer();        
            }
        }
        #endregion
    }
}
