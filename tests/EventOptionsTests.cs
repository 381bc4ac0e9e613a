using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using BELLETO.Model.Data;
using Xunit;

namespace BELLETO.Tests
{
    /// <summary>
    /// Event linkage (006 MEventLinkManage, as LinkRuleOperator hands it each event of the platform).
    /// </summary>
    public class EventOptionsTests
    {
        private static MLinkRule Rule(string eventName, DateUnitTypes unit, MAAction action)
        {
            var rule = new MLinkRule { IsDefenseChecked = true, EventLink = new MEventLink(eventName, 1) };
            rule.DateTimeA.DateUnitType = unit;
            rule.DateTimeA.OneDayA.OneDay = DateTime.Now.AddDays(-1);
            if (action != null)
            {
                action.EntityDataList.Add(new MEntityData { ObjName = "cam2" });
                rule.ActionList.Add(action);
            }
            return rule;
        }

        /// <summary>
        /// Each armed rule is held to its own schedule: a rule whose day is past holds back its own event only,
        /// another event's rule for any time still runs its actions (an action's name is looked up among WPF's
        /// resources, which Mono lacks, so there running it throws; either way that event is not logged as
        /// unmatched), and an event matched by a rule without actions is logged once.
        /// </summary>
        [Fact]
        public void EachArmedRuleIsHeldToItsOwnScheduleAndAMatchedEventIsLoggedOnce()
        {
            var rules = new MLinkRuleAssist(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "EventLinkRuleConfig.xml"));
            rules.LinkRuleList.Add(Rule("VideoLoss", DateUnitTypes.ByOneDay, new MEAOpenByWin()));
            rules.LinkRuleList.Add(Rule("DoorOpen", DateUnitTypes.ByEveryTime, new MEAOpenByWin()));
            rules.LinkRuleList.Add(Rule("Tamper", DateUnitTypes.ByEveryTime, null));
            var linkManage = new MEventLinkManage(rules);
            var logged = new ConcurrentQueue<MEventLogData>();
            linkManage.EventLogDataNotify += (s, e) => logged.Enqueue((MEventLogData)s);

            try { linkManage.OnEvent("DoorOpen", "cam1", "", "2026-12-18 10:00:00"); } catch (Exception) { }
            linkManage.OnEvent("Tamper", "cam1", "", "2026-12-18 10:00:01");
            linkManage.OnEvent("VideoLoss", "cam1", "", "2026-12-18 10:00:02");

            Assert.DoesNotContain(logged, l => l.Name == "DoorOpen" && l.ActionName == "");
            Assert.Single(logged, l => l.Name == "Tamper");
            Assert.Equal("", Assert.Single(logged, l => l.Name == "VideoLoss").ActionName);
        }
    }
}
