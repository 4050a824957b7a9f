/*
 * Checks which launch downloads are needed for each stored tutorial step. The stored state decides
 * them. None and TutorialOpening need only the preload, InputName needs both, and ResourceCheck
 * and a completed tutorial need neither. A raw stored value of 15 reads back as Preload and needs
 * only the preload.
 */
using Belretec.Common.Storage.Local;
using Belretec.Tutorial;
using Xunit;

namespace Game.Tests.Title
{
    [Collection("Engine")]
    public class TutorialDownloadTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the singletons' scene is ensured before
        /// every case.
        /// </summary>
        public TutorialDownloadTests()
        {
            EngineScenes.LoadSingletons();
        }

        [Theory]
        [InlineData(TutorialState.None, true, false)]
        [InlineData(TutorialState.TutorialOpening, true, false)]
        [InlineData(TutorialState.InputName, true, true)]
        [InlineData(TutorialState.ResourceCheck, false, false)]
        public void TheStoredStepDecidesWhatTheLaunchDownloads(TutorialState state, bool preload, bool tutorial)
        {
            // Goes through the storage API, and the next assertion confirms the state reads back
            // unchanged.
            TutorialStatusStorage.Instance.UpdateState(state);

            Assert.Equal(state, TutorialStatusStorage.Instance.GetCurrentState());
            Assert.Equal(preload, TutorialProgressController.Instance.IsNeedPreloadDownload());
            Assert.Equal(tutorial, TutorialProgressController.Instance.IsNeedTutorialDownload());
        }

        [Fact]
        public void AFinishedTutorialNeedsNoLaunchDownload()
        {
            // The sign-up at the tutorial's end marks it finished.
            TutorialStatusStorage.Instance.UpdateStateCompleted();

            Assert.Equal(TutorialState.Completed, TutorialStatusStorage.Instance.GetCurrentState());
            Assert.True(TutorialStatusStorage.Instance.GetTutorialStatusData().isCompleted);
            Assert.False(TutorialProgressController.Instance.IsNeedPreloadDownload());
            Assert.False(TutorialProgressController.Instance.IsNeedTutorialDownload());
        }

        [Fact]
        public void AnUnknownStoredStepCountsAsPreload()
        {
            var data = TutorialStatusStorage.Instance.GetTutorialStatusData();
            // Writes the raw number directly, bypassing UpdateState, to see how an out-of-list
            // value is read.
            data.currentState = 15;
            data.Save();

            Assert.Equal(TutorialState.Preload, TutorialStatusStorage.Instance.GetCurrentState());
            Assert.True(TutorialProgressController.Instance.IsNeedPreloadDownload());
            Assert.False(TutorialProgressController.Instance.IsNeedTutorialDownload());
        }
    }
}
