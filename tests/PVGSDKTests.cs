using System;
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
            var control = new MTimePlayControl(-1) { PlaybackType = PlaybackTypes.Server };
            control.PlayFast();
            control.PlayFast();
            control.PlayFast();
            Assert.Equal(8.0, control.PlaySpeed);
            Assert.True(control.PlayFast());
            Assert.Equal(8.0, control.PlaySpeed);

            control.PlayNormal();
            Assert.Equal(1.0, control.PlaySpeed);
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
            Assert.Throws<InvalidCastException>(() => JsonConvert.DeserializeObject<MIFavoritesData>("{\"Title\":\"gate\"}", converter));
            Assert.Throws<InvalidCastException>(() => JsonConvert.DeserializeObject<MIFavoritesData>(
                "{\"$type\":\"BELLETO.Model.PVGSDK.MFavorites, BELLETO.Model.PVGSDK\",\"Title\":\"gate\"}", converter));
            var data = JsonConvert.DeserializeObject<MIFavoritesData>(
                "{\"$type\":\"BELLETO.Model.PVGSDK.MFavoritesData, BELLETO.Model.PVGSDK\",\"Title\":\"gate\"}", converter);
            Assert.Equal("gate", data.Title);
        }
    }
}
