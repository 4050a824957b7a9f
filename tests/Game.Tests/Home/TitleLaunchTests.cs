using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Title;
using Belretec.Tutorial;
using Xunit;

namespace Game.Tests.Home
{
    [Collection("Engine")]
    public class TitleLaunchTests
    {
        [Fact]
        public void ALaunchWithNothingToDownloadMarksBothAssetStepsDoneAndKeepsTheTutorialStep()
        {
            EngineScenes.LoadSingletons();
            EngineScenes.Title();
            var root = OneSceneSingletonMonoBehaviour<TitleSceneRoot>.Instance;
            // The launch itself is driven here, not by the frames other tests play.
            root.enabled = false;
            TutorialStatusStorage.Instance.UpdateState(TutorialState.ResourceCheck);

            var launch = root.Facade.InitOnLaunch();
            while (launch.MoveNext()) { }

            Assert.True(root.Variables.preloadAssetsDownloaded.IsCompleted());
            Assert.True(root.Variables.tutorialAssetsDownloaded.IsCompleted());
            // The account and the remaining downloads are left for the steps after the tap.
            Assert.True(root.Variables.userPolicyAccepted.IsEmpty());
            Assert.True(root.Variables.assetsDownloaded.IsEmpty());
            Assert.Equal(TutorialState.ResourceCheck, TutorialStatusStorage.Instance.GetCurrentState());
        }
    }
}
