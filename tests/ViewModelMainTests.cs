using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.PVGSDK;
using BELLETO.ViewModel.Main;
using Xunit;

namespace BELLETO.Tests
{
    /// <summary>
    /// The client's view-model jobs (013), through the deepest code they call that loads under Mono.
    /// </summary>
    public class ViewModelMainTests : PlatformSession
    {
        /// <summary>
        /// The video-effect panel of a live window sets the player's colours, and its default command puts one back.
        /// </summary>
        [Fact]
        public void TheVideoEffectPanelSetsThePlayersColoursAndPutsOneBackToDefault()
        {
            _server = Platform.LoginWithTree();
            var video = ((MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin")).OpenEncoder(Platform.Entity("av/gate/1"));
            var effect = new VideoEffectControl(video.VideoEffectCtrl) { Bright = 200, Hue = 50 };

            effect.SetDefaultCmd.Execute(VideoEffectTypes.Bright);

            var onPlayer = new MVideoEffectControl(video.ServerOSD.PlayHandle);
            Assert.Equal(128, onPlayer.Bright);
            Assert.Equal(50, onPlayer.Hue);
            Assert.True(video.StopPlay());
        }

        [Fact]
        public void TheDeviceTreeSortsNumbersByValueAndPutsDigitsBeforeLetters()
        {
            var names = new[] { "cam10", "gate", "cam2", "7", "cam2b", "Cam3" };

            var sorted = names.OrderBy(x => x, new BELLETO.ViewModel.Main.StringComparer()).ToArray();

            Assert.Equal(new[] { "7", "Cam3", "cam2", "cam2b", "cam10", "gate" }, sorted);
            // Full-width digits, as Chinese input gives them, count by their value too.
            Assert.Equal(new[] { "cam2", "cam\uFF11\uFF11" }, new[] { "cam\uFF11\uFF11", "cam2" }.OrderBy(x => x, new BELLETO.ViewModel.Main.StringComparer()).ToArray());
        }

        /// <summary>
        /// LinkRuleOperator hands each event of the platform to MEventLinkManage.OnEvent, which logs it and runs the
        /// actions of the armed rules for that event whose time condition holds. (Running an action looks up its
        /// name among the WPF application's resources, which Mono can't load: the cases here are those that log
        /// the event and run nothing.)
        /// </summary>
        [Fact]
        public void AnEventNoArmedRuleHoldsForIsLoggedAndRunsNoAction()
        {
            var rule = new MLinkRule { IsDefenseChecked = true, EventLink = new MEventLink("VideoLoss", 1) };
            rule.DateTimeA.DateUnitType = DateUnitTypes.ByOneDay;
            rule.DateTimeA.OneDayA.OneDay = DateTime.Now.AddDays(-1);
            var open = new MEAOpenByWin();
            open.EntityDataList.Add(new MEntityData { ObjName = "cam2" });
            rule.ActionList.Add(open);
            var rules = new MLinkRuleAssist(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "EventLinkRuleConfig.xml"));
            rules.LinkRuleList.Add(rule);
            var linkManage = new MEventLinkManage(rules);
            var opened = new ConcurrentQueue<string>();
            var logged = new ConcurrentQueue<MEventLogData>();
            Action<EAOpenByWinData> onOpen = d => opened.Enqueue(d.EntityObjName);
            linkManage.EventLogDataNotify += (s, e) => logged.Enqueue((MEventLogData)s);
            GlobalManager.EventAggreator.GetEvent<EAOpenByWinEvent>().Subscribe(onOpen);
            try
            {
                linkManage.OnEvent("VideoLoss", "cam1", "{\"msg\":\"no signal\"}", "2026-12-18 10:00:00");
                linkManage.OnEvent("DoorOpen", "cam1", "", "2026-12-18 10:00:01");
                rule.DateTimeA.DateUnitType = DateUnitTypes.ByEveryTime;
                rule.IsDefenseChecked = false;
                linkManage.OnEvent("VideoLoss", "cam1", "", "2026-12-18 10:00:02");
                Thread.Sleep(200);
            }
            finally
            {
                GlobalManager.EventAggreator.GetEvent<EAOpenByWinEvent>().Unsubscribe(onOpen);
            }

            Assert.Empty(opened);
            Assert.Equal(new[] { "VideoLoss", "DoorOpen", "VideoLoss" }, logged.Select(l => l.Name).ToArray());
            Assert.Equal("no signal", logged.First().EventDetail);
            Assert.All(logged, l => Assert.Equal("", l.ActionName));
        }
    }
}
