/*
 * Drives the monitor module's live-video operations through the logged-in platform session. Each
 * test logs in with the device tree. It then either opens the gate camera's video through
 * OpenGateCamera or takes the camera entity's encoder control directly. It checks that an
 * operation succeeds while the video, audio or session is open and fails once that has been
 * closed. OpenGateCamera builds the video window from its class name through CreatorCom, so it
 * needs a login first.
 */
using System;
using System.Linq;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.ISDK.Video.VoiceIntercom;
using BELLETO.ViewModel.Main;
using BELLETO.ViewModel.Main.VoiceIntercom;
using Xunit;

namespace BELLETO.Tests
{
    // The live-video jobs of the monitor module (sound, intercom, PTZ lock and mask, 3D PTZ, digital zoom,
    // marks), against the platform's stand-in (stubs/PVGSDK). The video windows (013 VideoWin, OSD,
    // RTEncoderControl) are ControlData and don't load under Mono: each test starts at the deepest layer
    // below them, 011's SDK classes made by name.
    public class VideoJobTests : PlatformSession
    {
        /// <summary>
        /// Asserts the open worked, so a failed open stops the test here instead of as a null
        /// reference later.
        /// </summary>
        private static MIRealTimeControl OpenGateCamera()
        {
            var video = ((MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin")).OpenEncoder(Platform.Entity("av/gate/1"));
            Assert.NotNull(video);
            return video;
        }

        [Fact]
        public void AWindowsSoundTurnsOffAndOnAndTheVolumeSetIsReadBack_AClosedWindowHasNoSound()
        {
            _server = Platform.LoginWithTree();
            var video = OpenGateCamera();
            // As RealTimeControl joins the player's volume to the toolbar.
            var volume = new VideoVolumeControl(video.VideoVolumeCtrl) { Volume = 100 };

            // The volume written through the view-model control reads back unchanged, and the
            // player reports 255 as its ceiling.
            Assert.Equal(100, volume.Volume);
            Assert.Equal(255, volume.MaxVolume);
            Assert.True(video.VideoVolumeCtrl.CloseSound());
            Assert.True(video.VideoVolumeCtrl.OpenSound());
            // Once play has stopped, OpenSound returns false: a closed window has no sound to
            // reopen.
            Assert.True(video.StopPlay());
            Assert.False(video.VideoVolumeCtrl.OpenSound());
        }

        [Fact]
        public void AnIntercomListensAndTalksUntilStopped_ACameraWithoutAudioIsRefused()
        {
            _server = Platform.LoginWithTree();
            // As VoiceIntercomOperator makes it and opens the audio channel ("audio/…") of the camera's device.
            var intercom = (IMVoiceIntercom)CreatorCom.CreateObject(Platform.Assembly, "MVoiceIntercom");
            // The audio entity is looked up by its full handle, and the next assert ties it to the
            // camera's host.
            var audio = GlobalSDKData.EntityA.GetEntityByHandle("audio/gate/1@127.0.0.1");
            Assert.Equal(Platform.Entity("av/gate/1").Host, audio.Host);

            // StartTalk returns 0 on success, so the same intercom object opens listening and then
            // talking.
            Assert.Equal(0, intercom.StartTalk(_server.Handle, audio, (int)AudioOpenMode.Listen));
            Assert.True(intercom.IsAudioUsed);
            Assert.Equal(0, intercom.StartTalk(_server.Handle, audio, (int)AudioOpenMode.Talk));
            Assert.True(intercom.StopTalk(false, (int)AudioOpenMode.Talk));
            Assert.True(intercom.StopTalk(false, (int)AudioOpenMode.Listen));
            // A second stop of a mode already stopped returns false, so StopTalk reports whether
            // that mode was open.
            Assert.False(intercom.StopTalk(false, (int)AudioOpenMode.Listen));
            // The video entity is refused with a nonzero code, unlike its audio channel.
            Assert.NotEqual(0, intercom.StartTalk(_server.Handle, Platform.Entity("av/gate/1"), (int)AudioOpenMode.Listen));
            // Listen-and-talk stops by its own mode, as it starts.
            Assert.Equal(0, intercom.StartTalk(_server.Handle, audio, (int)AudioOpenMode.ListenAndTalk));
            Assert.True(intercom.StopTalk(false, (int)AudioOpenMode.ListenAndTalk));
            // Listen was never opened on its own here, so stopping it after ListenAndTalk fails.
            Assert.False(intercom.StopTalk(false, (int)AudioOpenMode.Listen));
        }

        [Fact]
        public void ACamerasPTZLocksAndItsImageIsMaskedAndFreed_NotOnceTheSessionIsGone()
        {
            _server = Platform.LoginWithTree();
            var encoder = Platform.Entity("av/gate/1").EncoderCtrl;

            Assert.True(encoder.SetPTZLock(true));
            Assert.True(encoder.SetImageMask(true));
            Assert.True(encoder.SetImageMask(false));
            Assert.True(encoder.SetPTZLock(false));
            // After logout, _server is cleared and the encoder object is kept; both setters then
            // return false.
            Assert.True(_server.ServerLogout());
            _server = null;
            Assert.False(encoder.SetPTZLock(true));
            Assert.False(encoder.SetImageMask(true));
        }

        [Fact]
        public void A3DZoomAndAPointClickedOnTheVideoReachTheCamerasPTZ()
        {
            _server = Platform.LoginWithTree();
            // As 013's PTZControl calls it for a rectangle or a point drawn on the window (OSD, PTZ3DRect / Point);
            // PTZControl itself can't be JIT-compiled under Mono (its failure branch shows a WPF message box).
            var ptz = Platform.Entity("av/gate/1").EncoderCtrl.PTZCtrl;
            // Takes the current call count for this camera, so the check below counts only this
            // test's calls.
            int before = Platform.NP_STANDIN_LastPtz("av/gate/1", out _, out _);

            Assert.True(ptz.PTZ3DSet(PTZ3DTypes.PTZOut, new MOSDRect { X = 10, Y = 20, Width = 30, Height = 40 }));
            // After the rectangle call, the recorded pair is (30, PTZOut's value).
            Assert.Equal(Tuple.Create(30, (int)PTZ3DTypes.PTZOut), PlatformTests.LastPtz("av/gate/1"));
            Assert.True(ptz.PTZPointSet("120,80"));
            // After the point "120,80", the recorded pair is (30, 120).
            Assert.Equal(Tuple.Create(30, 120), PlatformTests.LastPtz("av/gate/1"));
            // Exactly two PTZ calls reached the camera: the rectangle and the point.
            Assert.Equal(before + 2, Platform.NP_STANDIN_LastPtz("av/gate/1", out _, out _));
            // The second gate camera refuses a 3D set given an empty rectangle.
            Assert.False(Platform.Entity("av/gate/2").EncoderCtrl.PTZCtrl.PTZ3DSet(PTZ3DTypes.PTZZoom, new MOSDRect()));
        }

        [Fact]
        public void ADigitalZoomRectangleIsMovedAndClosed_AClosedVideoTakesNone()
        {
            _server = Platform.LoginWithTree();
            var video = OpenGateCamera();

            // The first argument to AddDGZoom is 0, and the rectangle is given in fractions of the
            // picture.
            var zoom = video.DGZoom.AddDGZoom(0, new MOSDRect { X = 0.1, Y = 0.1, Width = 0.5, Height = 0.5 });
            Assert.NotNull(zoom);
            Assert.True(zoom.SetDGZoom(new MOSDRect { X = 0.2, Y = 0.2, Width = 0.4, Height = 0.4 }));
            Assert.True(zoom.CloseDGZoom());
            // A closed zoom refuses further moves.
            Assert.False(zoom.SetDGZoom(new MOSDRect { X = 0.2, Y = 0.2, Width = 0.4, Height = 0.4 }));
            Assert.True(video.StopPlay());
            // After StopPlay, AddDGZoom returns null.
            Assert.Null(video.DGZoom.AddDGZoom(0, new MOSDRect { Width = 0.5, Height = 0.5 }));
        }

        [Fact]
        public void LineRectangleAndTextMarksAreDrawnOnTheVideoMovedAndCleared()
        {
            _server = Platform.LoginWithTree();
            var video = OpenGateCamera();
            var marks = new object[]
            {
                new MOSDLine { X1 = 0.1, Y1 = 0.1, X2 = 0.5, Y2 = 0.5 },
                new MOSDRect { X = 0.1, Y = 0.1, Width = 0.3, Height = 0.2 },
                new MOSDText { PointX = 0.1, PointY = 0.9, Text = "gate", AlignType = OSDTextAlignTypes.Right }
            };
            // types[i] must match marks[i], because DrawOSD pairs them by index.
            var types = new[] { OSDTypes.Line, OSDTypes.Rect, OSDTypes.Text };

            var drawn = marks.Select((mark, i) => video.OSD.DrawOSD(mark, types[i])).ToList();
            Assert.All(drawn, Assert.NotNull);
            // Each drawn mark reports the type it was drawn with, in the same order.
            Assert.Equal(types, drawn.Select(d => d.OSDType).ToArray());
            // Each mark is set again to its own shape, with 42240 as the second argument.
            Assert.All(marks.Zip(drawn, Tuple.Create), m => Assert.True(m.Item2.SetOSD(m.Item1, 42240)));
            Assert.All(drawn, d => Assert.True(d.CloseOSD()));
            // A closed mark refuses SetOSD.
            Assert.False(drawn[0].SetOSD(marks[0]));
            Assert.True(video.StopPlay());
        }
    }
}
