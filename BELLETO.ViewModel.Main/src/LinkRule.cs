/*
 * View model for one linkage rule. It wraps an MLinkRule and the shared MLinkRuleAssist, which
 * holds the rule list and persists it through SaveData. Setup is split into three tab steps:
 * date/time (0), event (1) and action (2). Each step is an operator built over the current
 * MLinkRule, and its step events move TabControlIndex. Adding checks the name and every step, then
 * appends the rule to the list and to the parent's controls. Editing works on a deep-copied rule
 * inside a separate LinkRule; on confirmation the original swaps the copy into the list at the
 * same position and rebuilds its operators. A context menu offers test, edit and delete, and tests
 * run on a background task.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 联动规则
    /// </summary>
    public class LinkRule : ConfigControl
    {
        #region ----构造----

        /// <summary>
        /// 构造
        /// </summary>
        public LinkRule(MLinkRule linkRule, MLinkRuleAssist linkRuleA)
        {
            _linkRuleItem = linkRule;
            _linkRuleA = linkRuleA;
            // InitData must run before anything reads the operators, and it is rerun whenever
            // _linkRuleItem is replaced so the operators never point at an old rule.
            InitData();
            AddMenu();
        }

        #endregion

        #region ----字段----

        private readonly MLinkRuleAssist _linkRuleA;
        private MLinkRule _linkRuleItem;
        protected int _tabControlIndex;
        private DateTimeOperator _dateTimeOper;
        private EventOperator _eventOper;
        private ActionOperator _actionOper;
        private IsCheckedMenuItemControlData _isTestMenu;
        private CancellationTokenSource _cancellationToken;
        #endregion

        #region ----属性----

        public MLinkRule LinkRuleItem
        {
            get { return _linkRuleItem; }
        }
        protected sealed override void InitData()
        {
            // Each operator is built over the current rule and reports step moves to one handler,
            // which turns the sender into a tab index.
            _dateTimeOper = new DateTimeOperator(_linkRuleItem.DateTimeA);
            _dateTimeOper.NextStepEvent += EventOperNextOrLastStepEvent;

            _eventOper = new EventOperator(_linkRuleItem) { ParentObject = this };
            _eventOper.NextorLastStepEvent += EventOperNextOrLastStepEvent;

            _actionOper = new ActionOperator(_linkRuleItem) { ParentObject = this };
            _actionOper.LastStepEvent += EventOperNextOrLastStepEvent;
        }

        /// <summary>
        /// 联动规则名称
        /// </summary>
        public string LinkRuleName
        {
            get { return _linkRuleItem.Name; }
            set
            {
                // An invalid name is refused with a warning and not stored; a valid one is saved
                // at once through the shared assist's SaveData.
                if (!InputRegex.RegexInputData(RegexType.SpecificCharacter, value))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("规则名称包含特殊字符", "警告");
                }
                else
                {
                    _linkRuleItem.Name = value;
                    _linkRuleA.SaveData();
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// 标签
        /// </summary>
        public int TabControlIndex
        {
            get { return _tabControlIndex; }
            set
            {
                _tabControlIndex = value;
                NotifyChange();
            }
        } // 标签
        /// <summary>
        /// 联动规则布防选中状态
        /// </summary>
        public bool IsDefenseChecked
        {
            get { return _linkRuleItem.IsDefenseChecked; }
            set
            {
                _linkRuleItem.IsDefenseChecked = value;
                // Persists at once, then asks the parent, which must be a LinkRuleOperator, to
                // recompute its overall check state.
                _linkRuleA.SaveData();
                ((LinkRuleOperator)ParentObject).SetCheckState();
                NotifyChange();
            }
        }

        /// <summary>
        /// 日期时间
        /// </summary>
        public DateTimeOperator DateTimeOper
        {
            get { return _dateTimeOper; }
            set
            {
                _dateTimeOper = value;
                NotifyChange();
            }
        }


        /// <summary>
        /// 事件
        /// </summary>
        public EventOperator EventOper
        {
            get { return _eventOper; }
            set
            {
                _eventOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 动作
        /// </summary>
        public ActionOperator ActionOper
        {
            get { return _actionOper; }
            set
            {
                _actionOper = value;
                NotifyChange();
            }
        }

        #endregion

        #region ----方法----

        /// <summary>
        /// 时间步骤下一步/上一步事件
        /// </summary>
        private void EventOperNextOrLastStepEvent(object sender, EventArgs e)
        {
            int index;
            // The sender's text is the target tab: a sender whose ToString gives "2" selects the
            // action tab, and text that is not a number leaves the tab unchanged.
            var parastate = int.TryParse(sender.ToString(), out index);
            if (parastate)
                TabControlIndex = index;
        }

        /// <summary>
        /// 测试标签页栏
        /// </summary>        
        private void TestTabControlIndex(int index)
        {

            // Staying on the same tab needs no check; otherwise the tab being left is validated (0
            // date/time, 1 event, 2 action), and any other index counts as failed.
            bool teststate = _tabControlIndex == index;
            if (!teststate)
            {
                switch (_tabControlIndex)
                {
                    case 0:
                        teststate = _dateTimeOper.TestDateTime();
                        break;
                    case 1:
                        teststate = _eventOper.TestEvent();
                        break;
                    case 2:
                        teststate = _actionOper.TestAction();
                        break;
                }
            }
            if (!teststate)
            {
                // On failure the new index is still applied below, and a queued dispatcher call
                // then restores the old one, passed in before the field is overwritten; for
                // example, leaving tab 1 for tab 2 with a failing event check shows tab 2 briefly
                // and returns to tab 1.
                Action<int> action = param1 => Application.Current.Dispatcher.BeginInvoke(new Action<int>(param2 =>
                {
                    TabControlIndex = param2;
                }), param1);
                action.BeginInvoke(_tabControlIndex, null, null);

            }
            _tabControlIndex = index;
            NotifyChange("TabControlIndex");
        }

        /// <summary>
        /// 确定命令
        /// </summary>        
        protected override void ExOKCommand()
        {
            // Edit and Add each run their own checks; if the check fails nothing is saved and
            // base.ExOKCommand is not called, so the window stays open.
            if (ConfigType == ConfigStatusTypes.Edit && TestEdit())
            {
                OnObjectNotified();
                base.ExOKCommand();
            }
            else if (ConfigType == ConfigStatusTypes.Add && TestAdd())
            {
                // A newly added rule starts armed, is appended to both the stored list and the
                // parent's visible controls, and the list is then saved.
                _linkRuleItem.IsDefenseChecked = true;
                _linkRuleA.LinkRuleList.Add(_linkRuleItem);
                ParentObject.ObjectControlS.Add(this);
                _linkRuleA.SaveData();
                base.ExOKCommand();
            }

        }

        /// <summary>
        /// 编辑命令
        /// </summary>        
        protected override void ExMouseDoubleClickCommand()
        {
            // The copy shares the same assist, and its confirmation reaches EditObjectNotified on
            // this instance.
            var tempLinkRuleItem = CloneCom.DeepCopy(_linkRuleItem);
            var tempLinkRuleCtl = new LinkRule(tempLinkRuleItem, _linkRuleA)
            {
                ConfigType = ConfigStatusTypes.Edit,
                ParentObject = ParentObject
            };
            tempLinkRuleCtl.ObjectNotified += EditObjectNotified;

            WindowData windowData = new WindowData {
                WinName = "联动规则配置",
                RefStr = "LinkRuleConfigCtl",
                DataContext = tempLinkRuleCtl
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
        }

        /// <summary>
        /// 子界面编辑确认事件
        /// </summary>        
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            // A sender that is not a LinkRule leaves the list as it is, but the list is still
            // saved and the operators rebuilt.
            var tempLinkRuleCtl = sender as LinkRule;
            if (tempLinkRuleCtl != null)
            {
                //原联动规则位置
                var index = _linkRuleA.LinkRuleList.IndexOf(_linkRuleItem);
                //移除原始联动规则
                _linkRuleA.LinkRuleList.Remove(_linkRuleItem);
                _linkRuleItem = tempLinkRuleCtl._linkRuleItem;
                //将编辑完成后的联动规则插入到源位置
                _linkRuleA.LinkRuleList.Insert(index, _linkRuleItem);
            }
            _linkRuleA.SaveData();
            //重新初始化数据
            InitData();
            base.EditObjectNotified(sender, e);
        }



        /// <summary>
        /// 添加的测试
        /// </summary>

        private bool TestAdd()
        {
            // Checks run in order and stop at the first failure, each with its own message: empty
            // name, special characters, duplicate name, the preset rule in PTZCheck, then the
            // three steps, which also short-circuit so a failing date/time step skips the event
            // and action checks.
            if (string.IsNullOrEmpty(LinkRuleName))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("联动规则名称不能为空!");
                return false;
            }
            if (!InputRegex.RegexInputData(RegexType.SpecificCharacter, LinkRuleName))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("联动规则名称不能包含特殊字符!");
                return false;
            }
            if (ConfigHepler.NameContains(_linkRuleA.LinkRuleList, LinkRuleName))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("联动名称已存在!");
                return false;
            }
            if (!PTZCheck())
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("错误，调用预置位联动动作中不能包含云台控制的事件源对象。", "错误");
                return false;
            }
            return _dateTimeOper.TestDateTime() && _eventOper.TestEvent() && _actionOper.TestAction();

        }


        /// <summary>
        /// 修改的测试
        /// </summary>


        private bool TestEdit()
        {
            if (string.IsNullOrEmpty(LinkRuleName))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("联动规则名称不能为空!");
                return false;
            }
            if (!InputRegex.RegexInputData(RegexType.SpecificCharacter, LinkRuleName))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("联动规则名称不能包含特殊字符!");
                return false;
            }
            // Unlike TestAdd, the duplicate check passes the parent's selected rule so that the
            // rule being edited does not clash with its own name.
            if (ConfigHepler.NameContains(_linkRuleA.LinkRuleList, ((LinkRule)ParentObject.CurrentObject).LinkRuleItem, LinkRuleName))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("联动名称已存在!");
                return false;
            }
            if (!PTZCheck())
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("错误，调用预置位联动动作中不能包含云台控制的事件源对象。", "错误");
                return false;
            }
            return _dateTimeOper.TestDateTime() && _eventOper.TestEvent() && _actionOper.TestAction();

        }
        #region ----菜单方法---

        /// <summary>
        /// 测试菜单复选框
        /// </summary>
        public IsCheckedMenuItemControlData IsTestMenu
        {
            get { return _isTestMenu; }
            set { _isTestMenu = value; }
        }


        /// <summary>
        /// 添加菜单命令
        /// </summary>
        private void AddMenu()
        {
            ContextMenuData.Clear(); // 清除菜单列表
            //测试菜单
            _isTestMenu = new IsCheckedMenuItemControlData
            {
                ControlName = "测试",
                ControlCommand = new DelegateCommand(param => ExTestMenu())
            };
            //编辑菜单
            var editMenu = new NormalMenuItemControlData
            {
                ControlName = "编辑",
                ControlCommand = new DelegateCommand(param => ExEdit())
            };
            //删除菜单
            var delMenu = new NormalMenuItemControlData
            {
                ControlName = "删除",
                ControlCommand = new DelegateCommand(param => ExDel())
            };
            ContextMenuData.Add(_isTestMenu);
            ContextMenuData.Add(editMenu);
            ContextMenuData.Add(delMenu);
        }

        /// <summary>
        /// 测试菜单
        /// </summary>        
        private void ExTestMenu()
        {
            // Checking starts ExTest on a background task, and when that task ends for any reason
            // the continuation unchecks the menu. The token source is kept after a run and reused
            // until unchecking cancels and clears it.
            if (_isTestMenu.IsChecked)
            {
                if (_cancellationToken == null)
                    _cancellationToken = new CancellationTokenSource();
                var task = Task.Factory.StartNew(ExTest, _cancellationToken.Token);
                task.ContinueWith(param => { IsTestMenu.IsChecked = false; });
            }
            else
            {
                if (_cancellationToken != null)
                {
                    _cancellationToken.Cancel();
                    _cancellationToken = null;
                }
            }
        }

        /// <summary>
        /// 开始测试
        /// </summary>        
        private void ExTest()
        {
            var linkRuleOper = (LinkRuleOperator)ParentObject;
            // Runs the test through the parent's EventLinkM with the entities from
            // GetTestEntityList; ParentObject must be a LinkRuleOperator.
            linkRuleOper.EventLinkM.TestEvent(_linkRuleItem, GetTestEntityList());
        }

        public void TestLinkRule()
        {
            // These two methods start and stop a test in code by setting the checkbox and running
            // the same handler a menu click would.
            _isTestMenu.IsChecked = true;
            ExTestMenu();
        }

        public void CancleLinkRule()
        {
            _isTestMenu.IsChecked = false;
            ExTestMenu();
        }

        /// <summary>
        /// 编辑菜单
        /// </summary>        
        private void ExEdit()
        {
            // Does nothing without configuration access; otherwise opens the same edit window as a
            // double-click.
            if (!GlobalMethod.IsConfigAccess())
                return;
            var tempLinkRuleItem = CloneCom.DeepCopy(LinkRuleItem);
            var tempLinkRuleCtl = new LinkRule(tempLinkRuleItem, _linkRuleA)
            {
                ConfigType = ConfigStatusTypes.Edit,
                ParentObject = ParentObject
            };
            tempLinkRuleCtl.ObjectNotified += EditObjectNotified;

            WindowData windowData = new WindowData
            {
                WinName = "联动规则配置",
                RefStr = "LinkRuleConfigCtl",
                DataContext = tempLinkRuleCtl
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
        }

        /// <summary>
        /// 删除菜单
        /// </summary>        
        private void ExDel()
        {
            if (!GlobalMethod.IsConfigAccess())
                return;
            // The list is reached through the event-management module rather than ParentObject; if
            // that module is not an EventManageContent, nothing is removed.
            var parentOper = GlobalBinding.Instance.MainMenuOper[ModuleTypes.EventManage] as EventManageContent;
            if (parentOper != null)
            {
                var linkRuleOper = parentOper.LinkRuleOper;
                linkRuleOper.ObjectControlS.Remove(this);
                _linkRuleA.LinkRuleList.Remove(LinkRuleItem);
                _linkRuleA.SaveData();
                // With rules left, the parent's check state is recomputed; with none, its
                // select-all flag is cleared.
                if (_linkRuleA.LinkRuleList.Count > 0)
                    linkRuleOper.SetCheckState();
                else
                    linkRuleOper.IsDefenseCheckAll = false;
            }

        }

        /// <summary>
        /// 事件源 事件类型为 预制位调用动作  联动动作调用为云台控制时不可联动
        /// </summary>
        /// <returns></returns>
        private bool PTZCheck()
        {
            var eventc = (Event)_eventOper.CurrentObject;
            // The selected event is read from the event operator, so its current object must be an
            // Event; for a link type of 10541, any action of type MEAPTZPreset fails the check,
            // and every other type passes.
            if (eventc.EventLinkItem.Type == 10541)
            {
                var tempStatus = _actionOper.LinkRuleItem.ActionList.Exists(delegate(MAAction action)
                {
                    return action.ActionType == ActionTypes.MEAPTZPreset;
                });
                if (tempStatus)
                {
                    return false;
                }
            }
            return true;


        }

        public List<MEntityData> GetTestEntityList()
        {
            var tempentitylist = new List<MEntityData>();
            // With all entities chosen, a test uses at most five Encoder or Device entries from
            // the global encoder list, so 8 qualifying entries give 5 and 3 give 3; otherwise the
            // rule's own entity list instance is returned, not a copy.
            if (_linkRuleItem.EventLink.IsAllEntity)
            {
                var colinkie = 0;
                foreach (var encoder in GlobalSDKData.EntityA.EncoderList)
                {
                    if (encoder.EntityType == EntityTypes.Encoder ||
                        encoder.EntityType == EntityTypes.Device)
                    {
                        var entity = new MEntityData { ObjName = encoder.ObjName };
                        tempentitylist.Add(entity);
                        colinkie++;
                        if (colinkie >= 5)
                        {
                            break;
                        }

                    }
                }
            }
            else
            {
                tempentitylist = _linkRuleItem.EventLink.EntityDataList;
            }
            return tempentitylist;
        }

        #endregion

        #endregion
    }
}
