/*
 * Runs event-driven linkage. OnEvent receives an event and keeps only the enabled rules for that
 * event name whose time window holds now. It then matches the event object against each rule's
 * entities and starts each matching rule's actions on thread-pool tasks. Each path through OnEvent
 * raises EventLogDataNotify with an MEventLogData, so subscribers see both handled and unhandled
 * events. All rules come from the MLinkRuleAssist given to the constructor, and its LinkRuleList
 * is read on every call. TestEvent runs one rule's actions directly, skipping the checks and
 * marking the log as a test.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using BELLETO.Model.Common;

#endregion

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 判断条件-》二次判断-》执行事件
    /// </summary>
    public class MEventLinkManage
    {
        private readonly MLinkRuleAssist _linkRuleA;

        /// <summary>
        /// 添加记录时触发的事件
        /// </summary>
        public event EventHandler EventLogDataNotify;


        /// <summary>
        /// Only the reference is kept, so later edits to the assist's LinkRuleList affect the next
        /// event.
        /// </summary>
        public MEventLinkManage(MLinkRuleAssist linkRuleA)
        {
            _linkRuleA = linkRuleA;
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="objName"></param>
        /// <param name="objInfo"></param>
        /// <param name="happenTime"></param>
        public void OnEvent(string eventName,string objName,string objInfo,string happenTime)
        {
            // Filled by ValidateEventType through the ref parameter and then handed to DoLinkRule.
            var doLinkRule=new List<MLinkRule>();
            // Three gates run in order: any enabled rule, any rule for this event name, and any
            // enabled rule for this name whose time condition holds. A failure at any gate logs
            // the event with an empty action name and stops.
            if (!TestLinkRuleCheck())
            {
                NotityChangeLog(objInfo, eventName, objName, "", happenTime, false);
                return;
            }

            if(!TestEventSub(eventName))
            {
                NotityChangeLog(objInfo, eventName, objName, "", happenTime, false);
                return;
            }

            if(!ValidateEventType(ref doLinkRule, eventName))
            {
                NotityChangeLog(objInfo, eventName, objName, "", happenTime, false);
                return;
            }

            DoLinkRule(doLinkRule, objName, eventName, objInfo, happenTime);
        }

        /// <summary>
        /// 检测联动规则中是否有存在选中项，只要有一项为选中，就可以继续执行代码
        /// </summary>
        /// <returns></returns>
        private bool TestLinkRuleCheck()
        {
            // Any() on an empty LinkRuleList is false, so with no rules every event is only
            // logged.
            if (_linkRuleA.LinkRuleList.Any(item => item.IsDefenseChecked))
                return true;
            return false;
        }

        /// <summary>
        /// 检测该事件是否被订阅，只要被订阅，就可以继续执行代码
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        private bool TestEventSub(string eventName)
        {
            // Reads EventLink.Name on each rule until a match is found, so every rule reached
            // needs a non-null EventLink.
            if (_linkRuleA.LinkRuleList.Any(item => item.EventLink.Name == eventName))
                return true;
            return false;
        }

        /// <summary>
        /// 规则的时间条件检测为全部，或时间条件检测为单日、每周、每天且当前时间在其时间段内
        /// </summary>
        /// <returns></returns>
        private bool ValidateTimeCondition(MLinkRule linkrule)
        {
            // ByEveryTime rules skip every check below and pass.
            if (linkrule.DateTimeA.DateUnitType != DateUnitTypes.ByEveryTime)
            {
                // Each bound is parsed as a DateTime, reduced to its long time string, parsed
                // again, and then turned into seconds after midnight. For example, "08:30:00"
                // gives 30600.
                DateTime tempTimeBegin_2 = DateTime.Parse(DateTime.Parse(linkrule.DateTimeA.BeginTime).ToLongTimeString());
                DateTime tempTimeEnd_2 = DateTime.Parse(DateTime.Parse(linkrule.DateTimeA.EndTime).ToLongTimeString());
                var intTimeBegin_2 = tempTimeBegin_2.Hour * 3600 + tempTimeBegin_2.Minute * 60 + tempTimeBegin_2.Second;
                // The check uses the local clock at the moment of the call, not the event's
                // happenTime string.
                var intTimeCurrent_2 = DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
                var intTimeEnd_2 = tempTimeEnd_2.Hour * 3600 + tempTimeEnd_2.Minute * 60 + tempTimeEnd_2.Second;
                // The window is inclusive. At 07:00:00 (25200) with a begin of 30600, 30600 -
                // 25200 > 0 rejects the rule, while exactly 08:30:00 passes. An end earlier than
                // the begin rejects every time of day.
                if (intTimeBegin_2 - intTimeCurrent_2 > 0 || intTimeEnd_2 - intTimeCurrent_2 < 0)
                    return false;
                // ByOneDay compares the short date strings of the set day and today. ByEveryDay
                // needs only the time check above.
                if (linkrule.DateTimeA.DateUnitType == DateUnitTypes.ByOneDay)
                {
                    if (linkrule.DateTimeA.OneDayA.OneDay.ToShortDateString() != DateTime.Now.ToShortDateString())
                        return false;
                }
                else if (linkrule.DateTimeA.DateUnitType == DateUnitTypes.ByWeekDay)
                {
                    if (!linkrule.DateTimeA.WeekDayA.CheckHitDay(DateTime.Now))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 事件类型和事件条件，是否存在与当前发生事件相同事件
        /// </summary>
        /// <param name="doLinkRule"></param>
        /// <param name="eventName"></param>
        /// <returns></returns>
        private bool ValidateEventType(ref List<MLinkRule> doLinkRule, string eventName)
        {
            // Appends every enabled rule for this event whose time condition holds. The result is
            // true when the list holds anything afterwards, including items it held before the
            // call.
            doLinkRule.AddRange(_linkRuleA.LinkRuleList.Where(mLinkRule => mLinkRule.EventLink.Name == eventName && mLinkRule.IsDefenseChecked && ValidateTimeCondition(mLinkRule)));
            if (doLinkRule.Any())
                return true;
            return false;
        }

        /// <summary>
        /// Runs the filtered rules against the event object. matched records whether any rule ran;
        /// if none did, one unhandled log entry is sent at the end.
        /// </summary>
        private void DoLinkRule(List<MLinkRule> doLinkRule,string objName,string eventName,string objInfo,string happenTime)
        {
            var checkEntity = false;
            var matched = false;
            foreach (var mLinkRule in doLinkRule)
            {
                checkEntity = false;
                // With IsNeedParam the rule targets objects. IsAllEntity runs it for any object;
                // otherwise objName must equal a listed ObjName, either whole or as its trimmed
                // part before the first '@'. For example, "Door01@zone2" matches an entry
                // "Door01".
                if (mLinkRule.EventLink.IsNeedParam)
                {
                    if (mLinkRule.EventLink.IsAllEntity)
                    {
                        DetailDoAction(mLinkRule, objName, objInfo, eventName, happenTime, false);
                        matched = true;
                        continue;
                    }
                    else
                    {
                        foreach(var mEntityData in mLinkRule.EventLink.EntityDataList)
                        {
                            if (mEntityData.ObjName == objName)
                            {
                                checkEntity = true;
                                break;
                            }
                            else if(mEntityData.ObjName == objName.Split('@')[0].Trim())
                            {
                                checkEntity = true;
                                break;
                            }
                        }
                        if (!checkEntity)
                            continue;
                        Trace.WriteLine("1:" + objName);
                        DetailDoAction(mLinkRule, objName, objInfo, eventName, happenTime, false);
                        matched = true;
                        continue;
                    }
                }
                else//事件完全匹配
                {
                    // Without IsNeedParam the rule runs when its event name equals eventName,
                    // which ValidateEventType already required for each rule in the list.
                    if (mLinkRule.EventLink.Name == eventName)
                    {
                        DetailDoAction(mLinkRule, objName, objInfo, eventName, happenTime, false);
                        Trace.WriteLine("2:" + objName);
                        matched = true;
                        continue;
                    }
                }
            }

            // Each rule that ran logs its own entry from DetailDoAction, so this extra entry is
            // sent only when no rule ran.
            if (!matched)
            {
                NotityChangeLog(objInfo, eventName, objName, "", happenTime, false);
            }
        }

        /// <summary>
        /// For each action, builds a bracketed, resource-localized action-type label and appends it
        /// to the combined name for the log. It then starts one DoAction task per target entity.
        /// The tasks are not awaited, and the rule's single summary log is raised right after they
        /// are started.
        /// </summary>
        private void DetailDoAction(MLinkRule mLinkRule,string objName, string objInfo, string eventName, string happenTime,bool isTest)
        {
            var sb="";
            foreach (var action in mLinkRule.ActionList)
            {
                var actionParam = string.Format("【{0}】", ResourceCom.GetString((action.ActionType).ToString()));
                sb += actionParam;
                // When both flags are set, the event object is a target only if its name appears
                // in the action's EntityDataList. A new MEntityData holding just objName is
                // passed, and one task starts for each matching entry.
                if (action.IsNotAllowRepeat && action.IsEventObject)
                {
                    var data = new MEntityData { ObjName = objName };
                    foreach (var edata in action.EntityDataList)
                    {
                        if (edata.ObjName == data.ObjName)
                        {
                            Task.Factory.StartNew(() => DoAction(action, data, objInfo, eventName, objName, actionParam, happenTime));
                        }
                    }
                }
                // Every other listed entity gets a task, except entities of type Other and, when
                // IsEventObject is set, the event object itself, which the block above handles.
                foreach (var data in action.EntityDataList)
                {
                    if (action.IsEventObject && data.ObjName == objName)
                        continue;
                    if (data.EntityObjectType == EntityDataTypes.Other)
                    {
                        continue;
                    }
                    // The lambda captures the foreach variable data; C# gives each iteration its
                    // own variable, so each task receives its own entity.
                    Task.Factory.StartNew(() => DoAction(action, data, objInfo, eventName, objName, actionParam, happenTime));
                }
            }
            // isTest is passed through so that runs started from TestEvent are marked in the log.
            NotityChangeLog(objInfo, eventName, objName, sb, happenTime, isTest);
        }

        /// <summary>
        /// Runs on a task: it builds the log record for one action and one entity, then executes
        /// the action with it. Any exception is only written to Trace, so a failing action never
        /// reaches the caller.
        /// </summary>
        private void DoAction(MAAction maAction, MEntityData mEntityData, string objInfo, string eventName, string objName, string actionParam, string happenTime)
        {
            string eventDetail = "";
            try
            {
                //事件详情消息
                if (!string.IsNullOrEmpty(objInfo))
                {
                    // objInfo is read as a JSON object and its "msg" value becomes the event
                    // detail; for example, {"msg":"door open"} gives "door open".
                    var serializer = new JavaScriptSerializer();
                    var obj = serializer.Deserialize<dynamic>(objInfo);
                    eventDetail = obj["msg"];
                }

                // Unlike NotityChangeLog, Name here is the resource-localized event name.
                var eventLogData = new MEventLogData
                {
                    Name = ResourceCom.GetString(eventName),
                    EventTime = happenTime,
                    EventDetail =eventDetail,
                    ActionName = actionParam,
                    ObjName = objName,
                    EntityData = mEntityData,
                };
                // EventLogData is set, and ExAction run, on the object that DeepCopy returns
                // rather than on the action stored in the rule.
                var action = maAction.DeepCopy();
                action.EventLogData = eventLogData;
                action.ExAction();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Builds one log record with the raw event name and an MEntityData holding only objName,
        /// then raises EventLogDataNotify on the calling thread. Unlike DoAction it has no try
        /// block, so malformed objInfo JSON throws to whoever called OnEvent, TestEvent or
        /// DetailDoAction.
        /// </summary>
        private void NotityChangeLog(string objInfo,string eventName,string objName,string actionParam, string happenTime,bool isTest)
        {
            var eventDetail = "";
            //事件详情消息
            if (!string.IsNullOrEmpty(objInfo))
            {
                var serializer=new JavaScriptSerializer();
                var obj = serializer.Deserialize<dynamic>(objInfo);
                eventDetail = obj["msg"];
            }

            var mEntityData = new MEntityData { ObjName = objName };
            var eventLogData = new MEventLogData
            {
                Name = eventName,
                EventTime = happenTime,
                EventDetail = eventDetail,
                ActionName = actionParam,
                ObjName = objName,
                EntityData = mEntityData,
                IsTest = isTest
            };
            OnEventLogDataNotify(eventLogData);
        }

        /// <summary>
        /// Fires one rule's actions as a manual test, skipping the enable flag, event name and time
        /// checks. Each run is stamped with the current time as "yyyy-MM-dd HH:mm:ss" and logged
        /// with IsTest set to true.
        /// </summary>
        public void TestEvent(MLinkRule mLinkRule, List<MEntityData> listEntityData)
        {
            // A rule that needs a parameter runs once for each supplied entity that is not of type
            // Other, so an empty list runs and logs nothing. Any other rule runs once with an
            // empty object name.
            if (mLinkRule.EventLink.IsNeedParam)
            {
                foreach (MEntityData entityData in listEntityData)
                {
                    if (entityData.EntityObjectType == EntityDataTypes.Other)
                    {
                        continue;
                    }
                    DetailDoAction(mLinkRule, entityData.ObjName, "", mLinkRule.EventLink.Name,
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), true);
                }
            }
            else
            {
                DetailDoAction(mLinkRule, "", "", mLinkRule.EventLink.Name, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), true);
            }
        }

        /// <summary>
        /// Raises EventLogDataNotify with the log record as sender and null EventArgs, so handlers
        /// read the record from sender. With no subscribers, nothing happens.
        /// </summary>
        public void OnEventLogDataNotify(object obj)
        {
            if (EventLogDataNotify != null)
                EventLogDataNotify(obj, null);
        }
    }
}
