using System.Linq;
using System.Reflection;
using Belretec.Common;
using Belretec.Common.HandingOver;
using UnityEngine;
using Xunit;

namespace Game.Tests.Title
{
    [Collection("Engine")]
    public class TakeOverTests
    {
        private static object Field(HandingOverManager manager, string name)
        {
            return typeof(HandingOverManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        }

        [Fact]
        public void ATakeOverWithNoGoogleUserSignedInEndsAtTheLoginRefusal()
        {
            // TitleSceneFacade.TakeOver starts the new device's side. The popups are prefabs,
            // which are not here, so the steps are read from the manager's state.
            EngineScenes.LoadSingletons();
            var manager = SingletonMonoBehaviour<HandingOverManager>.GetInstance(EngineScenes.Open(ScenePath.Title));

            manager.SetHandingOverDestinationDevice();
            PlayerLoopRunner.RunFrame();
            Assert.Equal("LoginConfirm", Field(manager, "currentState").ToString());

            // The confirmation's OK button moves on to the Google sign-in, where nobody signs in.
            var state = typeof(HandingOverManager).GetField("nextState", BindingFlags.NonPublic | BindingFlags.Instance);
            state.SetValue(manager, System.Enum.Parse(state.FieldType, "GetIdTokenForLogin"));
            PlayerLoopRunner.RunFrame();
            PlayerLoopRunner.RunFrame();

            Assert.Equal("LoginFinish", Field(manager, "currentState").ToString());
            Assert.Equal(HandingOverResult.Cancel, Field(manager, "handingOverResult"));
        }

        [Fact]
        public void AVerifyTheServerFailsEndsTheOldDevicesTakeOverAsAFailure()
        {
            // The old device's side, from Island/Etc/Parts/HandingOverButton. The server fails
            // the verification with an error that is no bad request.
            using var server = TestServer.Start(7, true);
            server.Status = 500;
            var manager = SingletonMonoBehaviour<HandingOverManager>.GetInstance(EngineScenes.Open(ScenePath.Title));

            manager.SetHandingOverSourceDevice();
            PlayerLoopRunner.RunFrame();
            Assert.Equal("VerifyConfirm", Field(manager, "currentState").ToString());

            // The Google sign-in has handed over its token.
            typeof(HandingOverManager).GetField("idToken", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, "token");
            var state = typeof(HandingOverManager).GetField("nextState", BindingFlags.NonPublic | BindingFlags.Instance);
            state.SetValue(manager, System.Enum.Parse(state.FieldType, "Verify"));
            EngineScenes.RunUntil(() => Field(manager, "currentState").ToString() == "VerifyFinish");

            Assert.Equal("/api/user/verify_google_account", server.Asked.Last());
            Assert.Equal(HandingOverResult.Fail, Field(manager, "handingOverResult"));
        }
    }
}
