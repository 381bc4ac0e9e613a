/*
 * Presents link rules with a tri-state "check all" and a "test all" toggle, and forwards server
 * event callbacks to MEventLinkManage. The constructor hooks the event assist callback and turns
 * subscription on for the logged-in server handle; CleanData undoes both. Changes to each rule's
 * test menu recompute IsTestAll, and loading, adding and deleting recompute the tri-state through
 * SetCheckState. Add, edit and delete each return early without config access. Server callbacks
 * are handled on task-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 事件ViewModel
    /// </summary>
    public class LinkRuleOperator : ConfigControl
    {
        #region construct       
        /// <summary>
        /// 事件ViewModel
        /// </summary>
        public LinkRuleOperator(MLinkRuleAssist linkRuleA, MEventLinkManage eventLinkM)
        {
            _linkRuleA = linkRuleA;
            _eventLinkM = eventLinkM;
            _eventA = GlobalSDKData.EventA;
            _eventA.EventCallBackEvent += EventAEventCallBackEvent;
            // Passing true starts the subscription for this server handle; CleanData passes false
            // with the same handle.
            _eventA.SubscribeControl(GlobalBinding.Instance.LoginInfo.ServerItem.Handle, true);
            InitData();
            // Runs after InitData so the tri-state reflects the rules just loaded.
            SetCheckState();
        }
        #endregion
        #region method
        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            // base.InitData runs only when at least one rule exists.
            if (_linkRuleA.LinkRuleList.Count > 0)
            {
                LinkRule linkRule;
                foreach (var mLinkRule in _linkRuleA.LinkRuleList)
                {
                    // Every loaded rule gets a back-reference to this operator and has its test
                    // toggle hooked, so IsTestAll tracks it.
                    linkRule = new LinkRule(mLinkRule, _linkRuleA) { ParentObject = this };
                    linkRule.IsTestMenu.IsCheckedChanged += IsTestMenuIsCheckedChanged;
                    ObjectControlS.Add(linkRule);
                }
                base.InitData();
            }
        }
        #endregion
        #region func2
        /// <summary>
        /// 事件列表管理
        /// </summary>
        public MEventLinkManage EventLinkM { get { return _eventLinkM; } }
        #endregion
        #region func1
        /// <summary>
        /// 所有选择的联动规则
        /// </summary>
        public bool? IsDefenseCheckAll
        {
            get { return _isDefenseCheckAll; }
            set
            {
                // The tri-state must be stored before IsCheckAllChange reads it; a null value
                // leaves the rules unchanged.
                _isDefenseCheckAll = value;
                //修改所有事件列表isChecked
                IsCheckAllChange();
                NotifyChange();
            }
        }
        /// <summary>
        /// 所有方案测试
        /// </summary>
        public bool IsTestAll
        {
            get { return _isTestAll; }
            set
            {
                // Setting true tests the checked rules, and setting false cancels every rule.
                _isTestAll = value;
                //改变事件处理
                OnIsTestChange();
                NotifyChange();
            }
        }
        /// <summary>
        /// 执行新增命令
        /// </summary>
        protected override void ExAddCommand()
        {
            if (!GlobalMethod.IsConfigAccess())
                return;
            MLinkRule config = new MLinkRule();
            // The new rule gets a free name based on "事件规则" and is marked as an Add.
            LinkRule linkRule = new LinkRule(config, _linkRuleA)
            {
                ParentObject =this,
                LinkRuleName = ConfigHepler.GetFreeName(_linkRuleA.LinkRuleList, "事件规则"),
                ConfigType = ConfigStatusTypes.Add
            };
            WindowData winData = new WindowData { WinName = "联动规则配置", RefStr = "LinkRuleConfigCtl", DataContext = linkRule };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
            // IsConfigSucceed is read as soon as Publish returns.
            if (linkRule.IsConfigSucceed)
            {
                // Only on success does the rule become current, get its test hook and update the
                // tri-state; it is not added to ObjectControlS here.
                CurrentObject = linkRule;
                linkRule.IsTestMenu.IsCheckedChanged += IsTestMenuIsCheckedChanged;
                SetCheckState();
            }
        }
        /// <summary>
        /// 执行编辑命令
        /// </summary>
        protected override void ExEditCommand()
        {
            if (!GlobalMethod.IsConfigAccess())
                return;
            if (_currentObject is LinkRule)
            {
                LinkRule linkRule = _currentObject as LinkRule;
                //修改预警规则;
                MLinkRule config = CloneCom.DeepCopy(linkRule.LinkRuleItem);
                LinkRule target = new LinkRule(config, _linkRuleA)
                {
                    ConfigType = ConfigStatusTypes.Edit,
                    ParentObject =this
                };
                target.ObjectNotified += linkRule.EditObjectNotified;
                var winData = new WindowData { WinName = "联动规则配置", RefStr = "LinkRuleConfigCtl", DataContext = target };
                GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
            }
        }
        /// <summary>
        /// 执行删除
        /// </summary>
        protected override void ExDelCommand()
        {
            if (!GlobalMethod.IsConfigAccess())
                return;
            // The checked rules are copied into a list first, so ObjectControlS is not enumerated
            // while items are removed from it.
            List<LinkRule> eventlist = ObjectControlS.Cast<LinkRule>().Where(linkRule => linkRule.IsDefenseChecked).ToList();
            foreach (var item in eventlist)
            {
                DelectObject(item);
                _linkRuleA.LinkRuleList.Remove(item.LinkRuleItem);
            }
            // Saves once after all removals; an empty list sets the tri-state to false directly.
            _linkRuleA.SaveData();
            if (_linkRuleA.LinkRuleList.Count > 0)
                SetCheckState();
            else
                IsDefenseCheckAll = false;
        }
        #endregion
        #region event
        /// <summary>
        /// 修改所有选择的联动规则
        /// </summary>
        private void IsCheckAllChange()
        {
            List<LinkRule> items = ObjectControlS.Cast<LinkRule>().Where(linkRule => linkRule.IsDefenseChecked).ToList();
            List<LinkRule> unItems = ObjectControlS.Cast<LinkRule>().Where(linkRule => !linkRule.IsDefenseChecked).ToList();
            // True checks the unchecked rules and false unchecks the checked ones; null (partial)
            // returns before either loop.
            if (!_isDefenseCheckAll.HasValue)
                return;
            if (_isDefenseCheckAll == true)
            {
                foreach (var linkRule in unItems)
                {
                    linkRule.IsDefenseChecked = true;
                }
            }
            else if (_isDefenseCheckAll == false)
            {
                foreach (var linkRule in items)
                {
                    linkRule.IsDefenseChecked = false;
                }
            }
        }
        /// <summary>
        /// 测试事件触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsTestMenuIsCheckedChanged(object sender, EventArgs e)
        {
            var itemCheck = ObjectControlS.Cast<LinkRule>().Any(linkRule => linkRule.IsTestMenu.IsChecked);
            // IsTestAll is true when any rule's test menu is checked; the field is written instead
            // of the property so OnIsTestChange does not test or cancel rules.
            _isTestAll = itemCheck;
            NotifyChange("IsTestAll");
        }
        /// <summary>
        ///  收到服务器事件通知
        /// </summary>
        private void EventAEventCallBackEvent(EventSubArgs args)
        {
            // DoOnEvent runs on a task so the callback thread does not wait; only the exception
            // message is traced.
            Task.Factory.StartNew(() =>
           {
               try
               {
                   //处理事件日志
                   DoOnEvent(args);
               }
               catch (Exception ex)
               {
                   Trace.WriteLine(ex.Message);
               }
           });
        }
        /// <summary>
        /// 收到服务器事件通知;
        /// </summary>
        /// <param name="args"></param>
        protected void DoOnEvent(EventSubArgs args)
        {
            _eventLinkM.OnEvent(args.EventName, args.ObjName, args.ObjInfo, args.HappenTime);
        }
        /// <summary>
        ///  改变事件处理
        /// </summary>
        private void OnIsTestChange()
        {
            if (_isTestAll)
            {
                List<LinkRule> items = ObjectControlS.Cast<LinkRule>().Where(linkRule => linkRule.IsDefenseChecked).ToList();
                if (!items.Any())
                {
                    MessageBox.Show("请选择一条联动规则");
                    // Resetting through the property re-enters this method with false, which
                    // cancels every rule.
                    IsTestAll = false;
                    return;
                }
                foreach (var linkRule in items)
                {
                    // _isTestAll is checked before each rule, so switching test off stops the loop
                    // early.
                    if (!_isTestAll)
                        break;//如果使用户点击时候就停止
                    linkRule.TestLinkRule();
                }
            }
            else
            {
                foreach (var item in ObjectControlS)
                {
                    // This cast assumes every item in ObjectControlS is a LinkRule.
                    LinkRule linkRule = (LinkRule)item;
                    linkRule.CancleLinkRule();
                }
            }
        }
        /// <summary>
        /// 设置选择状态
        /// </summary>
        public void SetCheckState()
        {
            List<LinkRule> items = ObjectControlS.Cast<LinkRule>().Where(linkRule => linkRule.IsDefenseChecked).ToList();
            // For example, 0 of 3 checked gives false, 3 of 3 gives true and 1 of 3 gives null;
            // writing the field avoids running IsCheckAllChange.
            if (ObjectControlS.Count == 0 || items.Count == 0)
                _isDefenseCheckAll = false;
            else if (items.Count == ObjectControlS.Count)
                _isDefenseCheckAll = true;
            else
                _isDefenseCheckAll = null;
            NotifyChange("IsDefenseCheckAll");
        }
        #endregion
        #region dispose
        /// <summary>
        /// 释放资源
        /// </summary>
        public override void CleanData()
        {
            //本地资源销毁
            //事件通知
            _eventA.EventCallBackEvent -= EventAEventCallBackEvent;
            //订阅事件
            _eventA.SubscribeControl(GlobalBinding.Instance.LoginInfo.ServerItem.Handle, false);
        }
        #endregion
        #region field
        /// <summary>
        /// 联动规则相关操作
        /// </summary>
        private readonly MLinkRuleAssist _linkRuleA;
        /// <summary>
        /// 事件列表
        /// </summary>
        private readonly MEventLinkManage _eventLinkM;
        /// <summary>
        /// 事件类操作接口
        /// </summary>
        private readonly MIEventAssist _eventA;
        /// <summary>
        /// 带选择
        /// 1、_isDefenseCheckAll 为false未选择;
        /// 2、_isDefenseCheckAll 为null部分选择;
        /// 3、_isDefenseCheckAll 为true全部选择;
        /// </summary>
        private bool? _isDefenseCheckAll;
        /// <summary>
        /// True while "test all" is on; it is also recomputed from each rule's test menu.
        /// </summary>
        private bool _isTestAll;
        #endregion
    }
}
