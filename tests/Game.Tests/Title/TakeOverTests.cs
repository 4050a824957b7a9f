using System;
using System.Linq;
using System.Reflection;
using Belretec.Common;
using Belretec.Common.HandingOver;
using Belretec.Common.HandingOver.UI;
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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

        [Fact]
        public void TheBackKeyOnTheLinkConfirmationCancelsTheOldDevicesTakeOver()
        {
            // HandingOverManager opens this confirmation first on the old device; its prefab is
            // not here, so the popup is put together from the parts it is given.
            using var server = TestServer.Start(7, true);
            server.Answers["/api/user/linked_google_account"] = "{\"result\":{\"userId\":7,\"googleId\":\"g\",\"mailAddress\":\"player@example.com\"}}";
            var gameObject = new GameObject("HandingOverVerifyConfirmPopupUI");
            SceneManager.MoveGameObjectToScene(gameObject, EngineScenes.Open(ScenePath.Title));
            var popup = gameObject.AddComponent<HandingOverVerifyConfirmPopupUI>();
            foreach (var (field, value) in new (string, object)[] { ("msgWindow", new GameObject("window").AddComponent<MessageWindow>()), ("mailAddressText", new GameObject("address").AddComponent<Text>()) })
            {
                typeof(HandingOverVerifyConfirmPopupUI).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, value);
            }
            var result = "none";
            typeof(HandingOverVerifyConfirmPopupUI).GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Action), typeof(Action) }, null)
                .Invoke(popup, new object[] { (Action)(() => result = "OK"), (Action)(() => result = "Cancel") });

            popup.OnSystemBack();

            Assert.Equal("Cancel", result);
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
