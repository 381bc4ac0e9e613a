/*
 * Sets up the event management module. AppInit loads the link rule config and builds the link
 * manager on it. It then installs new EventWarnOperator and DefaultLinkOperator instances in the
 * global bindings and creates the LinkRuleOperator over the same rule assist and manager.
 */
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;

namespace BELLETO.ViewModel.Main
{
    //事件管理
    public class EventManageContent : ContentData
    {
        MLinkRuleAssist _linkRuleA;
        MEventLinkManage _eventLinkM;
        LinkRuleOperator _linkRuleOper;
        protected override void AppInit()
        {
            string filename = GlobalMethod.GetConfigFilename("EventManage\\EventLinkRuleConfig.xml");
            _linkRuleA = new MLinkRuleAssist(filename);
            _eventLinkM = new MEventLinkManage(_linkRuleA);
            GlobalBinding.Instance.StatusOper.EventWarnOper = new EventWarnOperator(_eventLinkM);
            GlobalBinding.Instance.SysConfigOper.OptionOper.AdvancedOper.DefaultLinkOper = new DefaultLinkOperator();
            _linkRuleOper = new LinkRuleOperator(_linkRuleA,_eventLinkM);

        }
        public override void AppExit()
        {
            // Exit clears the rule operator's data, drops all three references and then runs
            // AppInit again, so the module ends with fresh instances and replaced global
            // operators.
            if (_linkRuleOper != null) _linkRuleOper.CleanData();
            _linkRuleA = null;
            _eventLinkM = null;
            _linkRuleOper = null;
            AppInit();
        }

        public override void UpdateNotify()
        {
            // An update only clears the operator's data; the config is not reloaded.
            if (_linkRuleOper != null) _linkRuleOper.CleanData();
        }

        public LinkRuleOperator LinkRuleOper
        {
            get
            {
                // Rebuilt on demand from the current assist and manager after it was set to null.
                return _linkRuleOper ?? (_linkRuleOper = new LinkRuleOperator(_linkRuleA, _eventLinkM));
            }
            set
            {
                _linkRuleOper = value;
                NotifyChange();
            }
        }
    }
}
