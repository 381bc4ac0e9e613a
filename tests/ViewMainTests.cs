using System;
using System.Linq;
using BELLETO.Model.Data;
using Xunit;

namespace BELLETO.Tests
{
    /// <summary>
    /// The data files the client (017) ships beside SVCP.exe, read as its jobs read them.
    /// </summary>
    public class ViewMainTests
    {
        [Fact]
        public void ShippedPTZSwitchesAreTheOnesThePTZCommandKnows()
        {
            var assist = new MSwitchDataAssist(AppDomain.CurrentDomain.BaseDirectory + @"Configure\SwitchDataConfig.xml");

            Assert.Equal(new[] { "NPNET_PTZ_WIPE", "NPNET_PTZ_LIGHT", "NPNET_PTZ_WDR" }, assist.SwitchDataList.Select(s => s.SwitchName));
            Assert.All(assist.SwitchDataList, s => Assert.False(string.IsNullOrEmpty(s.Name)));
        }
    }
}
