/*
 * Tests SDK pieces that need no login: the speed steps of a playback control, the converter that
 * reads saved favourites only when their $type names an accepted type, and how a local record
 * file's duration and size are read back after the file SDK writes it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.PVGSDK;
using Newtonsoft.Json;
using Xunit;

namespace BELLETO.Tests
{
    // 011 without a stream: the playback speed steps and the reader of the favourites' saved types.
    public class PVGSDKTests
    {
        [Fact]
        public void PlaybackSpeedDoublesUpToEightTimesAndHalvesDownToAnEighth()
        {
            // With a Server playback type and no stream opened, the speed still steps: each
            // PlayFast doubles it, so three of them take 1 to 2 to 4 to 8.
            var control = new MTimePlayControl(-1) { PlaybackType = PlaybackTypes.Server };
            control.PlayFast();
            control.PlayFast();
            control.PlayFast();
            Assert.Equal(8.0, control.PlaySpeed);
            // At 8 a further PlayFast still returns true but leaves the speed at 8.
            Assert.True(control.PlayFast());
            Assert.Equal(8.0, control.PlaySpeed);

            control.PlayNormal();
            Assert.Equal(1.0, control.PlaySpeed);
            // Halving from 1 gives 0.5, 0.25 and 0.125 after three calls; the last two calls leave
            // it at 0.125, the floor.
            for (int i = 0; i < 5; i++)
                control.PlaySlow();
            Assert.Equal(0.125, control.PlaySpeed);
            Assert.False(control.IsEnd);

            control.Stop();
            Assert.True(control.IsEnd);
            Assert.False(control.IsPlay);
        }

        [Fact]
        public void SavedFavouritesOfAnUnknownOrForeignTypeAreRefused()
        {
            var converter = new InheritConverter<MIFavoritesData>();
            // Without a $type the converter throws InvalidCastException, and it throws the same
            // for a $type naming MFavorites; only MFavoritesData is read.
            Assert.Throws<InvalidCastException>(() => JsonConvert.DeserializeObject<MIFavoritesData>("{\"Title\":\"gate\"}", converter));
            Assert.Throws<InvalidCastException>(() => JsonConvert.DeserializeObject<MIFavoritesData>(
                "{\"$type\":\"BELLETO.Model.PVGSDK.MFavorites, BELLETO.Model.PVGSDK\",\"Title\":\"gate\"}", converter));
            var data = JsonConvert.DeserializeObject<MIFavoritesData>(
                "{\"$type\":\"BELLETO.Model.PVGSDK.MFavoritesData, BELLETO.Model.PVGSDK\",\"Title\":\"gate\"}", converter);
            Assert.Equal("gate", data.Title);
        }

        [Fact]
        public void ALocalRecordFileGivesItsDurationAndSize_AMissingOneIsInvalid()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mbf");
            int writeHD;
            // Opening returns 0 on success; the two 16-byte writes 200 ms apart give the file the
            // time span that GetSetRecordInfo reads.
            Assert.Equal(0, NP_FileSDK.NP_FILE_OpenWritbaleFile(file, out writeHD));
            IntPtr slice = Marshal.AllocHGlobal(16);
            NP_FileSDK.NP_FILE_WriteData(writeHD, slice, 16);
            Thread.Sleep(200);
            NP_FileSDK.NP_FILE_WriteData(writeHD, slice, 16);
            Marshal.FreeHGlobal(slice);
            NP_FileSDK.NP_FILE_CloseWritableFile(writeHD);

            var control = (MILocalRecordControl)CreatorCom.CreateObject(Platform.Assembly, "MLocalRecordControl");
            var begin = new DateTime(2026, 1, 1, 8, 0, 0);
            var record = new MRecord { FileUrl = file, BeginDateTime = begin };
            Assert.True(control.GetSetRecordInfo(record));
            // EndDateTime is the given begin plus that span, about 200 ms; FileSize is the length
            // on disk as an int.
            Assert.InRange((record.EndDateTime - begin).TotalMilliseconds, 150, 2000);
            Assert.Equal((int)new FileInfo(file).Length, record.FileSize);
            Assert.False(control.GetSetRecordInfo(new MRecord { FileUrl = file + ".gone" }));
        }
    }
}
