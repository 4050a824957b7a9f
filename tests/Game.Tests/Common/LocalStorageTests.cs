using Belretec.Common.Storage.Local;
using UnityEngine;
using Xunit;

namespace Game.Tests.Common
{
    /// <summary>
    /// Local storage (Local.sqlite) keeps what was saved once its connection is closed.
    /// </summary>
    [Collection("Engine")]
    public class LocalStorageTests
    {
        [Fact]
        public void ASavedRowIsReadBackFromTheFileAfterTheConnectionIsClosed()
        {
            EngineScenes.LoadSingletons();
            LastUseDeckStorage.Instance.Remove(LastUseDeckData.MyPage);

            var saved = LastUseDeckStorage.Instance.GetOrAddDataById(LastUseDeckData.MyPage);
            Assert.Equal(LastUseDeckData.DefaultLastUseDeckId, saved.lastUseDeckId);
            saved.lastUseDeckId = 7;
            LastUseDeckStorage.Instance.Save(saved);

            // Closing drops the connection and the storages with their cached rows.
            LocalStorageRoot.Instance.CloseDB();
            PlayerLoopRunner.RunFrame();

            var read = LastUseDeckStorage.Instance.GetDataById(LastUseDeckData.MyPage).Get();
            Assert.NotSame(saved, read);
            Assert.Equal(7, read.lastUseDeckId);
            LastUseDeckStorage.Instance.Remove(LastUseDeckData.MyPage);
        }
    }
}
