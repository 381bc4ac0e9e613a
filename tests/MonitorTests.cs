using System;
using System.Linq;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using Xunit;

namespace BELLETO.Tests
{
    // The monitor module's device tree against the platform's stand-in (stubs/PVGSDK, the hall's folders and
    // cameras in np_platform.txt). 013's Entity and EntityOperator are ControlData and don't load under Mono:
    // the test starts at the tree of 011 they are built from.
    public class MonitorTests : PlatformSession
    {
        private static int Cameras(MIEntity folder) =>
            folder.ChildEntitys.Sum(x => x.EntityType == EntityTypes.Encoder ? 1 : Cameras(x));

        /// <summary>
        /// Entity.AddEntity takes the platform (Root) and its folders (PVGGroup) as groups and the cameras
        /// (Encoder) as leaves counted into each folder; a folder shows its cameras online, from the status
        /// the client fetches for each camera, as [online/all].
        /// </summary>
        [Fact]
        public void TheTreeHoldsThePlatformsFoldersWithTheirCamerasAndCountsThoseOnline()
        {
            _server = Platform.LoginWithTree();
            var platform = Assert.Single(GlobalSDKData.EntityA.RootEntity.ChildEntitys);
            var hall = platform.ChildEntitys.Single(x => x.Name == "hall");
            var floor = hall.ChildEntitys.Single(x => x.Name == "floor1");

            Assert.Equal(EntityTypes.Root, platform.EntityType);
            Assert.Equal(new[] { EntityTypes.PVGGroup, EntityTypes.PVGGroup }, new[] { hall.EntityType, floor.EntityType });
            Assert.Equal(new[] { "Lobby camera", "Stair camera" }, floor.ChildEntitys.Select(x => x.Name).ToArray());
            Assert.All(floor.ChildEntitys, x => Assert.Equal(EntityTypes.Encoder, x.EntityType));
            Assert.Equal(new[] { 3, 2, 2 }, new[] { Cameras(hall), Cameras(floor), Cameras(Platform.Entity("av/gate/1").ParentEntity) });

            // As MainMenuOperator fetches the status of each leaf once the tree is loaded.
            foreach (var camera in hall.ChildEntitys.Concat(floor.ChildEntitys).Where(x => x.EntityType == EntityTypes.Encoder))
                camera.GetSetState();
            Assert.Equal(new[] { 2, 1 }, new[] { hall.OnLineCount, floor.OnLineCount });
        }
    }
}
