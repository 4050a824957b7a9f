/*
 * Runs the title's DoNext for a player who has accepted the user policy and finished the tutorial.
 * It checks that the login stores the server's session key and that the transition lands on Home
 * with a Home argument. Storage flags and the assets-downloaded variable are set first, so DoNext
 * goes straight to the login. The test server answers only the login path.
 */
using System.Linq;
using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Home;
using Belretec.Network;
using Belretec.Title;
using Xunit;

namespace Game.Tests.Title
{
    [Collection("Engine")]
    public class TitleLoginTests
    {
        [Fact]
        public void APlayerPastThePolicyAndTheTutorialLogsInAndGoesHome()
        {
            // A tap on the title runs TitleSceneFacade.DoNext.
            using var server = TestServer.Start();
            // This entry serves the login; later requests get the default Status and Reply.
            server.Answers["/api/user/login"] = "{\"sessionKey\":\"session-1\"}";
            EngineScenes.Open(ScenePath.Title);
            var transition = SceneTransitionManager.Instance;
            transition.Init(ScenePath.Title);
            var root = OneSceneSingletonMonoBehaviour<TitleSceneRoot>.Instance;
            root.enabled = false;
            var application = ApplicationStorage.Instance.GetOrAddDataById(ApplicationData.Application);
            application.isUserPolicyAccepted = true;
            application.Save();
            TutorialStatusStorage.Instance.UpdateStateCompleted();
            // The asset check before the login is tested in AssetsDownloadCheckTests.
            root.Variables.assetsDownloaded.SetCompleted();
            var canceled = false;

            try
            {
                root.Facade.StartCoroutine(root.Facade.DoNext(() => canceled = true));
                // Both conditions must hold: Home is loaded and Title is unloaded, with the usual
                // ten-second limit.
                EngineScenes.RunUntil(() => ScenePath.Home.GetScene().isLoaded && !ScenePath.Title.GetScene().isLoaded);

                // The notifications set up after the login ask for their caches next.
                Assert.Equal("/api/user/login", server.Asked.First());
                Assert.Equal("session-1", NetworkMaster.Instance.LoginData.SessionKey);
                Assert.Equal(ScenePath.Home.sceneName, transition.CurrentScene.scenePath.sceneName);
                Assert.IsType<HomeSceneArgument>(transition.CurrentSceneArg);
                Assert.True(root.Facade.IsCompleted);
                Assert.False(canceled);
            }
            finally
            {
                // As Home's root does once it has started.
                transition.CompleteAndCloseLoading();
            }
        }
    }
}
