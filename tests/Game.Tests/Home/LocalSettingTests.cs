/*
 * Checks two local settings against their stored rows: a frame rate reads back what was written
 * or, if its row holds a value it does not know, falls back. A music volume reads zero while muted
 * and its old value once unmuted.
 */
using Belretec.Common.Storage.Local;
using Belretec.Settings;
using Xunit;

namespace Game.Tests.Home
{
    [Collection("Engine")]
    public class LocalSettingTests
    {
        public LocalSettingTests()
        {
            // The settings are reached through singletons, and the constructor runs before each
            // test, so every test finds them loaded.
            EngineScenes.LoadSingletons();
        }

        [Fact]
        public void TheFrameRateIsKeptAndAnUnknownValueFallsBackToBattleOnly60()
        {
            LocalSetting.FrameRate = FrameRate.Always60;
            Assert.Equal(FrameRate.Always60, LocalSetting.FrameRate);

            var data = SettingSqlite.Instance.GetDataBySettingId(SettingDataId.FrameRate);
            // 7 is written straight into the stored row, past LocalSetting's setter, so the getter
            // meets a value it has to map to its fallback.
            data.SetValue(7);
            SettingSqlite.Instance.Save(data);
            Assert.Equal(FrameRate.BattleOnly60, LocalSetting.FrameRate);
        }

        [Fact]
        public void AMutedVolumeReadsZeroAndComesBackWhenUnmuted()
        {
            LocalSetting.BGMVolume = 0.4f;
            LocalSetting.BGMIsMuting = true;
            Assert.Equal(0f, LocalSetting.BGMVolume);

            LocalSetting.BGMIsMuting = false;
            Assert.Equal(0.4f, LocalSetting.BGMVolume);
        }
    }
}
