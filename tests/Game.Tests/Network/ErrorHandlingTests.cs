using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Title;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using UnityEngine;
using Xunit;

namespace Game.Tests.Network
{
    [Collection("Shop caches")]
    public class ErrorHandlingTests
    {
        /// <summary>Records the dialogs the error handling asks for instead of drawing them.</summary>
        private class RecordingDialogs : DialogTaskSystem
        {
            public readonly List<object> Opened = new List<object>();
            public Action PressOk;

            protected override bool OpenErrorDialog(ErrorCode errorCode, Action onOK = null)
            {
                Opened.Add(errorCode);
                PressOk = onOK;
                return true;
            }

            protected override bool OpenDialog(string message, Action onOK = null)
            {
                Opened.Add(message);
                PressOk = onOK;
                return true;
            }
        }

        /// <summary>The scene's observer, with the way back to the title counted instead of loading it.</summary>
        private class CountingObserver : BasicAPIObserver
        {
            public int ToTitle;

            protected override void ReplaceSceneToTitle(TitleSceneArgument arg = null)
            {
                ToTitle++;
            }
        }

        private static (CountingObserver, RecordingDialogs) Observer()
        {
            var dialogs = new RecordingDialogs();
            var observer = new GameObject("observer").AddComponent<CountingObserver>();
            observer.Init(dialogs);
            return (observer, dialogs);
        }

        private static Response Failed(string path, int status)
        {
            return new Response(new Request("POST", path, null)) { status = status };
        }

        [Fact]
        public void ABadRequestShowsItsErrorAndLeavesForTheTitle()
        {
            var (observer, dialogs) = Observer();

            observer.OnBadRequest(Failed("/api/user_card/sell", 400), (int)ErrorCode.WrongReceiptData, "receipt");
            dialogs.DoNext();
            Assert.Equal(new object[] { ErrorCode.WrongReceiptData }, dialogs.Opened);

            dialogs.PressOk();
            Assert.Equal(1, observer.ToTitle);
            Assert.False(dialogs.IsDialogOpened);
        }

        [Fact]
        public void AnUnknownResultCodeShowsTheServerMessageOnceForEveryIdenticalFailure()
        {
            var (observer, dialogs) = Observer();

            observer.OnBadRequest(Failed("/api/quest/stage_start", 400), 999, "stage closed");
            observer.OnBadRequest(Failed("/api/quest/stage_start", 400), 999, "stage closed");
            dialogs.DoNext();
            dialogs.DoNext();

            var message = Assert.IsType<string>(Assert.Single(dialogs.Opened));
            Assert.Contains("error: 999", message);
            Assert.Contains("stage closed", message);

            // Answering the one dialog settles both failures.
            dialogs.PressOk();
            Assert.Equal(2, observer.ToTitle);
            Assert.False(dialogs.IsDialogOpened);
        }

        [Fact]
        public void ADialogAnsweredAsItOpensIsSettledAndTheNextOneShows()
        {
            // The maintenance and ban screens come through DontRetryWithAnyDialog; their dialog is
            // handed its OK and may call it at once.
            var dialogs = new RecordingDialogs();
            var answered = dialogs.DontRetryWithAnyDialog(onOk => onOk()).Get();
            dialogs.AddTask("/api/user/user", ErrorCode.NetworkError, null);

            dialogs.DoNext();
            Assert.True(answered.Done);
            dialogs.DoNext();
            Assert.Equal(new object[] { ErrorCode.NetworkError }, dialogs.Opened);
        }

        [Fact]
        public void AResultTellsAServerCodeFromAFailureTheHandlerHasShown()
        {
            // Screens read a failed call through ErrorHandling: a server result code is theirs to show, any other
            // failure has already been shown by the scene's error handler.
            var refused = FutureFactory.Error<int>(new APIException(ErrorCode.NotLinkToGoogle, "not linked"));
            var lost = FutureFactory.Error<int>(new TimeoutException());

            var codes = new List<ErrorCode>();
            var handled = 0;
            refused.ErrorHandling(codes.Add, () => handled++);
            lost.ErrorHandling(codes.Add, () => handled++);

            Assert.Equal(new[] { ErrorCode.NotLinkToGoogle }, codes);
            Assert.Equal(1, handled);
            Assert.Equal(ErrorCode.NotLinkToGoogle, refused.ErrorCode());
            Assert.Equal(ErrorCode.NetworkError, lost.ErrorCode());
            Assert.False(refused.IsAlreadyErrorHandling());
            Assert.True(lost.IsAlreadyErrorHandling());
        }
        [Fact]
        public void TheLastObserverPushedHandlesErrorsUntilItLeaves()
        {
            // SceneTransitionManager registers each scene's observer; an open popup (InstantBasicAPIObserver) pushes
            // its own over it.
            var controller = new GameObject("errors").AddComponent<ErrorHandlingController>();
            var sceneObserver = new GameObject("scene").AddComponent<BasicAPIObserver>();
            var popupObserver = new GameObject("popup").AddComponent<CountingObserver>();
            var nextSceneObserver = new GameObject("next scene").AddComponent<CountingObserver>();
            try
            {
                controller.RegisterSceneErrorHandler(sceneObserver);
                Assert.Same(sceneObserver, NetworkMaster.Instance.APIErrorHandler);

                controller.OverrideAPIObserver(popupObserver);
                Assert.Same(popupObserver, NetworkMaster.Instance.APIErrorHandler);

                // A scene loaded under the open popup waits until the popup leaves.
                controller.RegisterSceneErrorHandler(nextSceneObserver);
                Assert.Same(popupObserver, NetworkMaster.Instance.APIErrorHandler);

                controller.RemoveAPIObserver(popupObserver);
                Assert.Same(nextSceneObserver, NetworkMaster.Instance.APIErrorHandler);
            }
            finally
            {
                // The singleton made here would hand its observers on to later tests' requests.
                UnityEngine.Object.DestroyImmediate(controller.gameObject);
                NetworkMaster.Instance.ResetAPIErrorHandler();
            }
        }
    }
}
