/*
 * Builds the linked-action step of a link rule editor. Once the dispatcher runs the queued
 * initializer, ActionCol holds one new action view model for each NoDefault-category enum value
 * the user is permitted to use. ObjectControlS then holds view models wrapping the rule's existing
 * permitted actions, numbered in order. Both lists are filtered by ValidateRoot, which reads the
 * global access settings. The prompt properties are rebuilt from the rule's action list on every
 * read, and TestAction checks each added action before the step is accepted.
 */
using System;
using System.Linq;
using Xceed.Wpf.Toolkit;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using System.Reflection;
using System.ComponentModel;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 联动动作操作类
    /// </summary>
    public class ActionOperator : ConfigControl
    {
        #region 私有字段
        /// <summary>
        /// 联动规则关联项
        /// </summary>
        readonly MLinkRule _linkRuleItem;

        /// <summary>
        /// 可选择动作集合
        /// </summary>
        ControlDataCollection _actionCol;

        /// <summary>
        /// 当前选中动作
        /// </summary>
        AAction _currentAction;

        /// <summary>
        /// 已选动作提示
        /// </summary>
        string _actionPrompt;

        /// <summary>
        /// 动作信息提示
        /// </summary>
        string _actionTotalPrompt;
        #endregion

        #region 公共方法
        /// <summary>
        /// 获取联动规则关联项
        /// </summary>
        public MLinkRule LinkRuleItem { get { return _linkRuleItem; } }

        /// <summary>
        /// 构造动作配置项
        /// </summary>
        /// <param name="linkRule">链接规则</param>
        public ActionOperator(MLinkRule linkRule)
        {
            _linkRuleItem = linkRule;
            _controlCommand = new DelegateCommand(o => OnLastStepCommand());
            InitData();
        }

        /// <summary>
        /// 初始化动作数据
        /// </summary>
        protected override sealed void InitData()
        {
            // ExInitData is queued on the UI dispatcher instead of running here, so base.InitData
            // runs first. Until the dispatcher gets to the queued call, ActionCol is still null
            // and CurrentAction is unset, and code reading them right after construction sees them
            // unfilled.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(ExInitData));
            base.InitData();
        }

        /// <summary>
        /// 扩展初始化方法
        /// </summary>
        private void ExInitData()
        {
            // Assigned through the setter so bindings are told of the new collection; the field
            // _actionCol is then filled directly.
            ActionCol = new ControlDataCollection();
            foreach (ActionTypes enumItem in Enum.GetValues(typeof(ActionTypes)))
            {
                var fieldStr = enumItem.ToString();
                var fs = enumItem.GetType().GetField(fieldStr);
                // Each enum value must carry at least one Category attribute, or indexing catA[0]
                // throws; only values whose first Category reads NoDefault become choosable
                // actions.
                var catA = (CategoryAttribute[])fs.GetCustomAttributes(typeof(CategoryAttribute), false);
                if (catA[0].Category != "NoDefault") continue;
                //检测是否缺少该动作的权限
                bool validateFlag = ValidateRoot(enumItem);
                if (!validateFlag)
                {
                    //拥有权限则创建根动作
                    var item = (MAAction)CreatorCom.CreateObject("BELLETO.Model.Data", enumItem.ToString());
                    item.IsHasRoot = true;
                    object[] parameters = new object[] { _linkRuleItem, item };

                    //根据具体动作创建可选动作
                    AAction action = (AAction)CreatorCom.CreateObjectByParam("BELLETO.ViewModel.Main", enumItem.ToString().Substring(1, enumItem.ToString().Length - 1), parameters);
                    action.ParentObject = this;
                    _actionCol.Add(action);
                }
            }
            // Defaults the selection to the first choosable action only when nothing was chosen
            // yet, and does so through the field without a change notification.
            if (_actionCol.Count > 0 && _currentAction == null)
                _currentAction = (AAction)_actionCol[0];
            // Numbers count only permitted actions: for a rule holding a denied action followed by
            // two permitted ones, the permitted ones get 1 and 2.
            int actionNumber = 1;
            foreach (MAAction aActionItem in _linkRuleItem.ActionList)
            {
                //拥有权限的已有动作项加入动作列表
                bool validateFlag = ValidateRoot(aActionItem.ActionType);
                if (!validateFlag)
                {
                    object[] parameters = new object[] { _linkRuleItem, aActionItem };
                    var actionType = aActionItem.ActionType.ToString().Substring(1, aActionItem.ActionType.ToString().Length - 1);
                    //根据具体动作类型创建联动动作项
                    AAction action = (AAction)CreatorCom.CreateObjectByParam("BELLETO.ViewModel.Main", actionType, parameters);                    
                    action.ActionNumber = actionNumber;
                    // IsHasRoot is written back on the model in both branches, so each saved
                    // action records whether the current user may use it.
                    aActionItem.IsHasRoot = true;
                    action.ParentObject = this;
                    ObjectControlS.Add(action);
                    actionNumber++;
                }
                else
                {
                    aActionItem.IsHasRoot = false;
                }
            }
        }

        /// <summary>
        /// 检测动作项是否缺少权限，缺少则返回True
        /// </summary>
        /// <param name="type">动作类型</param>
        /// <returns></returns>
        private bool ValidateRoot(ActionTypes type)
        {
            // Each check sets the flag on its own, so the result is true if any rule matches. The
            // five live-view actions need IsPlayRealTime and the preset action needs IsPTZPreset.
            // Client recording is denied if either IsPlayRecord or IsClientRecord is false, and
            // types not listed here always pass.
            bool retValue = false;
            if (!GlobalBinding.Instance.AccessOper.IsPlayRealTime && type == ActionTypes.MEAOpenByWin) retValue = true;//是否拥有实时浏览限制
            if (!GlobalBinding.Instance.AccessOper.IsPlayRealTime && type == ActionTypes.MEAWinHighlight) retValue = true;
            if (!GlobalBinding.Instance.AccessOper.IsPlayRealTime && type == ActionTypes.MEACapture) retValue = true;
            if (!GlobalBinding.Instance.AccessOper.IsPlayRealTime && type == ActionTypes.MEAEntityShine) retValue = true;
            if (!GlobalBinding.Instance.AccessOper.IsPlayRealTime && type == ActionTypes.MEAOpenByTVWall) retValue = true;
            if (!GlobalBinding.Instance.AccessOper.IsPTZPreset && type == ActionTypes.MEAPTZPreset) retValue = true;//是否拥有预置位限制
            if (!GlobalBinding.Instance.AccessOper.IsPlayRecord && type == ActionTypes.MEAClientRecord) retValue = true;
            if (!GlobalBinding.Instance.AccessOper.IsClientRecord && type == ActionTypes.MEAClientRecord) retValue = true;
            return retValue;
        }
        #endregion

        #region 公共属性
        /// <summary>
        /// 添加动作集合
        /// </summary>
        public ControlDataCollection ActionCol
        {
            get { return _actionCol; }
            set
            {
                _actionCol = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 当前动作
        /// </summary>
        public AAction CurrentAction
        {
            get { return _currentAction; }
            set
            {
                _currentAction = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 动作提示
        /// </summary>
        public string ActionPrompt
        {
            get
            {
                // Rebuilt on every read from the rule's action list; an empty list returns null.
                _actionPrompt = null;
                for (int actionIndex = 0; actionIndex < _linkRuleItem.ActionList.Count; actionIndex++)
                {
                    if (actionIndex == 5) //最大显示5个动作提示
                    {
                        _actionPrompt += "\n ......";
                        break;
                    }
                    if (!string.IsNullOrEmpty(_actionPrompt))
                        _actionPrompt += "\n";
                    MAAction aAction = _linkRuleItem.ActionList[actionIndex];
                    // Each line is the 1-based position, the 、 separator and the localized name
                    // looked up by the enum name.
                    _actionPrompt += string.Format("{0}、{1}", actionIndex + 1, ResourceCom.GetString(aAction.ActionType.ToString()));
                }
                return _actionPrompt;
            }
        }

        /// <summary>
        /// 动作信息全部提示
        /// </summary>
        public string ActionTotalPrompt
        {
            get
            {
                // Same format as ActionPrompt but with no five-entry limit, and an empty list
                // gives an empty string instead of null.
                _actionTotalPrompt = "";
                for (int actionIndex = 0; actionIndex < _linkRuleItem.ActionList.Count; actionIndex++)
                {
                    if (!string.IsNullOrEmpty(_actionTotalPrompt))
                        _actionTotalPrompt += "\n";
                    MAAction aAction = _linkRuleItem.ActionList[actionIndex];
                    _actionTotalPrompt += string.Format("{0}、{1}", actionIndex + 1, ResourceCom.GetString(aAction.ActionType.ToString()));
                }
                return _actionTotalPrompt;
            }
        }
        #endregion

        #region 公共事件
        /// <summary>
        /// 上一步事件
        /// </summary>
        public event EventHandler LastStepEvent;
        /// <summary>
        /// Raises LastStepEvent with the boxed integer 1 as sender and null arguments; nothing is
        /// raised when no handler is attached.
        /// </summary>
        private void OnLastStepCommand()
        {
            if (LastStepEvent != null)
                LastStepEvent(1, null);
        }

        /// <summary>
        /// 测试运算符有效性
        /// </summary>
        public bool TestAction()
        {
            // An empty action list is rejected with a message box. Otherwise All stops at the
            // first action whose TestAdd(true) fails, so later actions are not tested.
            if (ObjectControlS.Count == 0)
            {
                MessageBox.Show("未添加任何联动动作");
                return false;
            }
            return ObjectControlS.Cast<AAction>().All(vmAction => vmAction.TestAdd(true));
        }
        #endregion
    }
}
