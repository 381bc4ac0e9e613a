/*
 * Base view model for one linkage action inside a link rule. It wraps an MAAction model item and
 * lets the user pick target entities through a lazily created EntityOperator. It validates those
 * picks and writes them back into the model. Adding and editing both work on a deep copy of the
 * model and build the matching subclass by reflection from the action type name; the copy is
 * either appended to the rule or shown in an editor window. Confirming an edit raises
 * ObjectNotified, which swaps the edited copy into the rule's ActionList at the original position.
 */
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using System;
using System.Linq;
using Xceed.Wpf.Toolkit;
using System.Windows;
using BELLETO.Model.ISDK;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    public abstract class AAction : ConfigControl
    {
        /// <summary>
        /// The rule whose ActionList owns _actionItem; add, delete and edit change that list
        /// directly.
        /// </summary>
        protected readonly MLinkRule _linkRuleItem;
        /// <summary>
        /// Not readonly because EditObjectNotified replaces it with the edited copy.
        /// </summary>
        protected MAAction _actionItem;
        private string _groupName;
        /// <summary>
        /// 1-based position in the parent's list, kept in step by the add command and
        /// SetDataDelectedIndex.
        /// </summary>
        private Int32 _actionNumber;
        /// <summary>
        /// Created on first read of EntityOper; AddEntityListMulti and AddEntityListSingle do
        /// nothing while it is still null.
        /// </summary>
        protected EntityOperator _entityOper;

        #region 构造函数
        protected AAction(MLinkRule linkRule, MAAction action)
        {
            _linkRuleItem = linkRule;
            _actionItem = action;
            // Both keys use the enum name, for example "MEACapture".
            HandleString = action.ActionType.ToString();
            _controlNameKey = action.ActionType.ToString();
            // Actions that need no target entities start disabled.
            IsEnabled = _actionItem.IsNeedParam;
        }
        /// <summary>
        /// Restores the saved targets into the picker: clears the selection, marks each saved
        /// entity found by ObjName, then makes the first saved entity current. It reads _entityOper
        /// directly, so the operator must already exist.
        /// </summary>
        protected virtual void ActionParamInit()
        {
            _entityOper.SelectedObjectControlS.Clear();
            foreach (MEntityData entity in _actionItem.EntityDataList)
            {
                ObjectControl vmObject;
                // Names missing from the dictionary leave vmObject null and are skipped.
                _entityOper.ObjectControlsDic.TryGetValue(entity.ObjName, out vmObject);
                if (vmObject != null)
                {
                    vmObject.InitIsCheckThree();
                }
            }
            if (_actionItem.EntityDataList.Count > 0)
            {
                // Only the first saved entity becomes current, which is what the single-camera
                // checks read back.
                String handleStr = GlobalSDKData.EntityA.GetHandleString(_actionItem.EntityDataList[0].ObjName, null);
                Entity newObj = EntityOper.GetObjectControl(handleStr) as Entity;
                if (newObj != null)
                {
                    _entityOper.CurrentObject = newObj;
                }
            }
        }
        #endregion
        #region 类型
        /// <summary>是否为事件对象</summary>
        public Boolean IsEventObject
        {
            get { return _actionItem.IsEventObject; }
            set { _actionItem.IsEventObject = value; }
        }
        public String GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                NotifyChange();
            }
        }
        public Int32 ActionNumber
        {
            get { return _actionNumber; }
            set
            {
                _actionNumber = value;
                NotifyChange();
            }
        }
        public EntityOperator EntityOper
        {
            get
            {
                // Builds the operator once, for encoders, handing ActionParamInit to its
                // constructor.
                return _entityOper ?? (_entityOper = new EntityOperator(EntityTypes.Encoder, ActionParamInit));
            }
        }
        public MAAction ActionItem
        {
            get { return _actionItem; }
        }
        #endregion
        #region 命令
        protected override void ExMouseDoubleClickCommand()
        {
            // A non-repeatable action is ignored when the parent already holds one of the same
            // ActionType; the Cast expects every child to be an AAction.
            if (_actionItem.IsNotAllowRepeat && ParentObject.ObjectControlS.Cast<AAction>().Any(vmAction => vmAction.ActionItem.ActionType == ActionItem.ActionType))
            {
                return;
            }
            MAAction copyItem = CloneCom.DeepCopy(_actionItem);
            object[] param = new object[] { _linkRuleItem, copyItem };
            // The class name is the enum name without its first letter, so
            // ActionTypes.MEAOpenByTVWall creates EAOpenByTVWall, with the rule and the copy as
            // constructor arguments.
            AAction newVMAction = (AAction)CreatorCom.CreateObjectByParam(this.GetType().Namespace, copyItem.ActionType.ToString().Substring(1, copyItem.ActionType.ToString().Length - 1), param);
            newVMAction.ParentObject = ParentObject;
            // Model and view model lists grow together, so their orders match.
            _linkRuleItem.ActionList.Add(copyItem);
            ParentObject.ObjectControlS.Add(newVMAction);
            // The new item is last, so its number equals the count; with three items it gets 3.
            newVMAction.ActionNumber = ParentObject.ObjectControlS.Count;
            ParentObject.NotifyChange("ActionPrompt");
            ParentObject.NotifyChange("ActionTotalPrompt");
        }
        protected override void ExAddCommand()
        {
            ExMouseDoubleClickCommand();
        }
        protected override void ExEditCommand()
        {
            // The editor works on a deep copy, so the original stays unchanged unless the copy's
            // OK raises ObjectNotified into EditObjectNotified.
            MAAction copyItem = CloneCom.DeepCopy(ActionItem);
            object[] param = new object[] { _linkRuleItem, copyItem };
            AAction newVMAction = (AAction)CreatorCom.CreateObjectByParam(this.GetType().Namespace, copyItem.ActionType.ToString().Substring(1, copyItem.ActionType.ToString().Length - 1), param);
            // Event-object options show only when the event link takes encoder parameters;
            // otherwise the copy is forced not to use the event object.
            newVMAction.ControlVis = _linkRuleItem.EventLink.IsEncoderParam ? Visibility.Visible : Visibility.Collapsed;
            if (!_linkRuleItem.EventLink.IsEncoderParam)
            {
                copyItem.IsEventObject = false;
            }
            newVMAction.ObjectNotified += EditObjectNotified;
            newVMAction.ParentObject = ParentObject;
            String groupName = ResourceCom.GetString(_actionItem.ActionType.ToString());
            // TV wall actions need their layout and pane lists built before the window opens.
            if (newVMAction.ActionItem.ActionType == ActionTypes.MEAOpenByTVWall)
            {
                EAOpenByTVWall eaOpenByTVWall = (EAOpenByTVWall)newVMAction;
                eaOpenByTVWall.InitTVWallData();
            }
            // RefStr uses the same trimmed type name plus "Ctl", for example "EAOpenByTVWallCtl".
            WindowData w = new WindowData
            {
                WinName = groupName,
                RefStr = newVMAction.ActionItem.ActionType.ToString().Substring(1, newVMAction.ActionItem.ActionType.ToString().Length - 1) + "Ctl",
                DataContext = newVMAction
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(w);
        }
        protected override void ExDelCommand()
        {
            ((ConfigControl)ParentObject).DelectObject(this);
            // Removes the model from the rule too, keeping both lists matched.
            _linkRuleItem.ActionList.Remove(_actionItem);
            SetDataDelectedIndex();
            ParentObject.NotifyChange("ActionPrompt");
        }
        /// <summary>
        /// Closes the numbering gap left by this item: with numbers 1 to 5 and item 3 deleted,
        /// items 4 and 5 become 3 and 4.
        /// </summary>
        private void SetDataDelectedIndex()
        {
            Int32 index = _actionNumber;
            foreach (AAction action in ParentObject.ObjectControlS)
            {
                if (action.ActionNumber > index)
                {
                    action.ActionNumber--;
                }
            }
        }
        /// <summary>
        /// 确认配置事件。
        /// </summary>
        protected sealed override void ExOKCommand()
        {
            // Validation and model write-back come first; on failure nothing is notified or
            // committed. Subclasses customise only ConfigTestAdd, since this method is sealed.
            if (!ConfigTestAdd())
            {
                return;
            }
            OnObjectNotified();
            base.ExOKCommand();
        }
        /// <summary>
        /// 单个编辑动作配置事件。
        /// </summary>
        public override void EditObjectNotified(Object sender, EventArgs e)
        {
            // Runs on the original item, with the edited copy as sender.
            AAction newAction = (AAction)sender;
            // Removing and re-inserting at the saved index keeps the action's position while
            // swapping in the copy's model.
            Int32 index = _linkRuleItem.ActionList.IndexOf(_actionItem);
            _linkRuleItem.ActionList.Remove(_actionItem);
            _actionItem = newAction._actionItem;
            _linkRuleItem.ActionList.Insert(index, _actionItem);
            base.EditObjectNotified(sender, e);
        }
        /// <summary>
        /// Default for multi-target actions: requires a picker selection, then rebuilds
        /// EntityDataList from it; isPre only changes the messages.
        /// </summary>
        public virtual Boolean ConfigTestAdd(Boolean isPre = false)
        {
            if (!TestEntityS(isPre))
            {
                return false;
            }
            AddEntityListMulti();
            return true;
        }
        /// <summary>
        /// Checks the saved model instead of the picker.
        /// </summary>
        public virtual Boolean TestAdd(Boolean isPre = false)
        {
            return TestEntityParamS(isPre);
        }
        protected Boolean TestEntityS(Boolean isPre = false)
        {
            // Targets are required only when the action needs parameters and cannot take them from
            // the event, because the link has no encoder parameters or IsEventObject is off.
            if (_actionItem.IsNeedParam && (!_linkRuleItem.EventLink.IsEncoderParam || !IsEventObject))  //必要参数过滤
            {
                if (EntityOper.SelectedObjectControlS.Count == 0)
                {
                    // With isPre the message is prefixed by the control name in brackets, so a
                    // batch check shows which action failed.
                    String head = isPre ? String.Format("【{0}】", ControlName) : "";
                    String msg = String.Format("{0}{1}!", head, "请选择联动对象");
                    MessageBox.Show(msg);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same rule as TestEntityS, but counts saved EntityDataList entries instead of current
        /// selections.
        /// </summary>
        protected Boolean TestEntityParamS(Boolean isPre = false)
        {
            if (_actionItem.IsNeedParam && (!_linkRuleItem.EventLink.IsEncoderParam || !IsEventObject))  //必要参数过滤
            {
                if (_actionItem.EntityDataList.Count == 0)
                {
                    String head = isPre ? String.Format("【{0}】", ControlName) : "";
                    String msg = String.Format("{0}{1}!", head, "请选择联动对象");
                    MessageBox.Show(msg);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Single-camera check: the current object must be an Encoder entity whenever parameters
        /// are needed, regardless of IsEventObject.
        /// </summary>
        protected Boolean TestCurrentEntity(Boolean isPre = false)
        {
            Entity entity = _entityOper.CurrentObject as Entity;
            if (_actionItem.IsNeedParam)  //必要参数过滤
            {
                if (entity == null || entity.EntityType != EntityTypes.Encoder)
                {
                    String head = isPre ? String.Format("【{0}】", ControlName) : "";
                    String msg = String.Format("{0}{1}!", head, "请选择摄像头");
                    MessageBox.Show(msg);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Saved-model counterpart of TestCurrentEntity; any saved entity counts and its type is
        /// not checked.
        /// </summary>
        protected Boolean TestCurrentEntityParam(Boolean isPre = false)
        {
            if (_actionItem.IsNeedParam)  //必要参数过滤
            {
                if (_actionItem.EntityDataList.Count == 0)
                {
                    String head = isPre ? String.Format("【{0}】", ControlName) : "";
                    String msg = String.Format("{0}{1}!", head, "请选择摄像头");
                    MessageBox.Show(msg);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Replaces the saved targets with the visible selected entities; group nodes are stored as
        /// EntityDataTypes.Other.
        /// </summary>
        protected void AddEntityListMulti()
        {
            // Without an operator the picker was never opened, so the existing targets are kept.
            if (_entityOper == null)
            {
                return;
            }
            _actionItem.EntityDataList.Clear();
            foreach (Entity entity in _entityOper.SelectedObjectControlS)
            {
                if (entity != null && entity.ControlVis == Visibility.Visible)
                {
                    MEntityData entityData = new MEntityData
                    {
                        ObjName = (entity).EntityItem.ObjName
                    };
                    if (entity.IsGroupNode)
                    {
                        entityData.EntityObjectType = EntityDataTypes.Other;
                    }
                    _actionItem.EntityDataList.Add(entityData);
                }
            }
        }
        /// <summary>
        /// Stores the current encoder as the only target, with its name and PTZ flag; if the
        /// current object is not an encoder, the list is left unchanged.
        /// </summary>
        protected void AddEntityListSingle()
        {
            if (_entityOper == null)
            {
                return;
            }
            Entity entity = _entityOper.CurrentObject as Entity;
            if (entity != null && entity.EntityType == EntityTypes.Encoder)
            {
                _actionItem.EntityDataList.Clear();
                MEntityData entityData = new MEntityData
                {
                    EntityName = entity.ControlName,
                    EntityObjectType = EntityDataTypes.Encoder,
                    IsPTZ = entity.EntityItem.IsPTZ,
                    ObjName = (entity).EntityItem.ObjName
                };
                _actionItem.EntityDataList.Add(entityData);
            }
        }
        #endregion
    }
}
