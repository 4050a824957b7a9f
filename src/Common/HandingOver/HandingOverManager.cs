/*
 * Runs the account handover as a state machine: a source device verifies a Google account link,
 * and a destination device logs in with it. The verify path goes confirm popup, Google Play
 * sign-in and ID token, verify request, an optional forced verify on link conflicts, then a finish
 * popup; the login path is the same without the forced step and signs out before signing in.
 * Callbacks only set nextState, and Update applies one change per frame and runs that state's
 * action. During each request a custom API observer lets bad-request codes redirect the flow, and
 * CommonFinish reports the result and returns to Dormant.
 */
using Belretec.Common.Notifications;
using Belretec.Common.UI;
using Belretec.Common.HandingOver.UI;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models.Responses;
using Belretec.Settings;
using System;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Common.HandingOver
{
    public class HandingOverManager : SingletonMonoBehaviour<HandingOverManager>, IAutoCreate
    {
        /// <summary>
        /// Source-device states start with Verify, destination-device states with Login; Dormant
        /// means no flow is running or the last one has finished.
        /// </summary>
        private enum State
        {
            Dormant,

            VerifyConfirm,
            GetIdTokenForVerify,
            Verify,
            VerifyForce,
            VerifyFinish,

            LoginConfirm,
            GetIdTokenForLogin,
            Login,
            LoginFinish,
        }

        /// <summary>
        /// Set by Init and cleared by CommonFinish; Init only asserts that it is false.
        /// </summary>
        private bool isProsessing = false;
        private HandingOverAPIObserver apiObserver = null;
        
        private Action<HandingOverResult> onFinished;

        /// <summary>
        /// Filled by GetGoogleServerAuthCode and read when entering Verify, VerifyForce or Login.
        /// </summary>
        private string idToken = null;

        /// <summary>
        /// Update acts only when these two differ; callbacks write nextState and Update copies it
        /// into currentState.
        /// </summary>
        private State currentState = State.Dormant;
        private State nextState = State.Dormant;

        /// <summary>
        /// Written by callbacks just before moving to a Finish state, then read by the finish
        /// popups and passed to onFinished.
        /// </summary>
        private HandingOverResult handingOverResult = HandingOverResult.Success;

        /// <summary>
        /// Last code recorded by a bad-request handler; the login error popup picks its text from
        /// it.
        /// </summary>
        private ErrorCode apiErrorCode = ErrorCode.Success;

        public void SetHandingOverSourceDevice(Action<HandingOverResult> onFinished = null)
        {
            Init(onFinished);
            ChangeState(State.VerifyConfirm);
        }

        public void SetHandingOverDestinationDevice(Action<HandingOverResult> onFinished = null)
        {
            Init(onFinished);
            ChangeState(State.LoginConfirm);
        }

        /// <summary>
        /// Both states are set to Dormant so the ChangeState call that follows differs from
        /// currentState and Update picks it up.
        /// </summary>
        private void Init(Action<HandingOverResult> onFinished)
        {
            Debug.AssertFormat(!isProsessing, "Unexpected state");

            isProsessing = true;

            this.onFinished = onFinished;

            currentState = State.Dormant;
            nextState = State.Dormant;

            // A new observer is created for each flow and parented to this object; the request
            // methods install it only while their request runs.
            apiObserver = APIObserver.Create<HandingOverAPIObserver>();
            apiObserver.SetParent(this.gameObject);
        }

        /// <summary>
        /// Only records the target; the work runs in the next Update, and several calls before then
        /// keep just the last one.
        /// </summary>
        private void ChangeState(State next)
        {
            nextState = next;
        }

        private void Update()
        {
            // At most one transition per frame, so a state whose action calls ChangeState at once
            // moves on in the following frame.
            if (currentState == nextState)
            {
                return;
            }

            currentState = nextState;
            Debug.Log("HandingOverState: " + currentState);

            switch (currentState)
            {
                case State.Dormant:
                    break;

                case State.VerifyConfirm:
                    VerifyConfirm();
                    break;

                case State.GetIdTokenForVerify:
                    // Signs in and fetches an ID token; success moves to Verify, failure to
                    // VerifyFinish with a Cancel result.
                    LoginGooglePlay(State.Verify, State.VerifyFinish);
                    break;

                case State.Verify:
                    VerifyGoogleAccount(idToken);
                    break;

                case State.VerifyForce:
                    VerifyForceGoogleAcount(idToken);
                    break;

                case State.VerifyFinish:
                    VerifyFinish(handingOverResult);
                    break;

                case State.LoginConfirm:
                    LoginConfirm();
                    break;

                case State.GetIdTokenForLogin:
                    // Same as above, but with force set, so the user is signed out of Google Play
                    // first.
                    LoginGooglePlay(State.Login, State.LoginFinish, true);
                    break;

                case State.Login:
                    LoginGoogleAccount(idToken);
                    break;

                case State.LoginFinish:
                    LoginFinish(handingOverResult);
                    break;
            }
        }

        private void VerifyConfirm()
        {
            HandingOverVerifyConfirmPopupUI.Open(
                this.gameObject.scene,
                () =>
                {
                    ChangeState(State.GetIdTokenForVerify);
                },
                () =>
                {
                    handingOverResult = HandingOverResult.Cancel;
                    ChangeState(State.VerifyFinish);
                }
            );
        }

        /// <summary>
        /// Switches on the field, which holds the value Update passed in; every popup calls
        /// CommonFinish when it closes, and Fail and Cancel share one error popup with a different
        /// flag.
        /// </summary>
        private void VerifyFinish(HandingOverResult result)
        {
            LogoutGooglePlay(() =>
            {
                switch (handingOverResult)
                {
                    case HandingOverResult.Success:
                        HandingOverVerifySuccessPopupUI.Open(
                            this.gameObject.scene,
                            () => { CommonFinish(); }
                        );
                        break;

                    case HandingOverResult.Fail:
                        HandingOverVerifyErrorPopupUI.Open(
                            false,
                            this.gameObject.scene,
                            () => { CommonFinish(); }
                        );
                        break;

                    case HandingOverResult.Cancel:
                        HandingOverVerifyErrorPopupUI.Open(
                            true,
                            this.gameObject.scene,
                            () => { CommonFinish(); }
                        );
                        break;
                }
            });
        }

        private void LoginConfirm()
        {
            HandingOverLoginConfirmPopupUI.Open(
                this.gameObject.scene,
                () =>
                {
                    ChangeState(State.GetIdTokenForLogin);
                },
                () =>
                {
                    handingOverResult = HandingOverResult.Cancel;
                    ChangeState(State.LoginFinish);
                }
            );
        }

        /// <summary>
        /// Cancel passes ErrorCode.Success so the error popup shows its Google login text; Fail
        /// passes the recorded apiErrorCode.
        /// </summary>
        private void LoginFinish(HandingOverResult result)
        {
            LogoutGooglePlay(() =>
            {
                switch (result)
                {
                    case HandingOverResult.Success:
                        HandingOverLoginSuccessPopupUI.Open(
                            this.gameObject.scene,
                            () => { CommonFinish(); }
                        );
                        break;

                    case HandingOverResult.Fail:
                        HandingOverLoginErrorPopupUI.Open(
                            apiErrorCode, this.gameObject.scene,
                            () => { CommonFinish(); }
                        );
                        break;

                    case HandingOverResult.Cancel:
                        HandingOverLoginErrorPopupUI.Open(
                            ErrorCode.Success, this.gameObject.scene,
                            () => { CommonFinish(); }
                        );
                        break;
                }
            });
        }

        /// <summary>
        /// A flow ends only when a finish popup closes: the result is reported, the busy flag
        /// cleared and the machine sent back to Dormant.
        /// </summary>
        private void CommonFinish()
        {
            onFinished.SafeCall(handingOverResult);
            isProsessing = false;
            nextState = State.Dormant;
        }

        /// <summary>
        /// A sign-in failure is reported as Cancel, not Fail, which the finish popups show as the
        /// Google login message.
        /// </summary>
        private void LoginGooglePlay(State nextOnSuccess, State nextOnFail, bool force = false)
        {
            if(force)
            {
                GooglePlayGamesWrapper.SignOut(null);
            }

            GooglePlayGamesWrapper.SignIn (
                (success) =>
                {
                    if (success)
                    {
                        GetGoogleServerAuthCode(nextOnSuccess, nextOnFail);
                    }
                    else 
                    {
                        Debug.Log("Google Play Login Failed");
                        handingOverResult = HandingOverResult.Cancel;
                        ChangeState(nextOnFail);
                    }
                }
            );
        }
        /// <summary>
        /// idToken is reset to empty so a repeated callback carrying the token just stored is
        /// ignored instead of entering nextOnSuccess twice; a null token counts as Cancel.
        /// </summary>
        private void GetGoogleServerAuthCode(State nextOnSuccess, State nextOnFail)
        {
            idToken = string.Empty;

            (GooglePlayGames.PlayGamesPlatform.Instance.localUser as GooglePlayGames.PlayGamesLocalUser).GetIdToken((token) =>
            {
                if (token == null)
                {
                    Debug.Log("GetIdToken failed");
                    handingOverResult = HandingOverResult.Cancel;
                    ChangeState(nextOnFail);
                    return;
                }
                else if (idToken == token)
                {
                    Debug.Log("Result Callback of GetIdToken is called twice. Ignore it.");
                    return;
                }

                Debug.Log("Token received");
                idToken = token;

                ChangeState(nextOnSuccess);
            });
        }

        /// <summary>
        /// Performs no sign-out; it only invokes the callback, so both finish methods go straight
        /// to their popups.
        /// </summary>
        private void LogoutGooglePlay (Action callback)
        {
            callback.SafeCall();
        }

        /// <summary>
        /// The observer and this handler are installed only for this request and removed first
        /// thing in the completion callback.
        /// </summary>
        private void VerifyGoogleAccount(string token)
        {
            apiObserver.OnBadRequestEvent += BadRequestOnVerifyGoogleAccount;
            OneSceneSingletonMonoBehaviour<ErrorHandlingController>.Instance.OverrideAPIObserver<HandingOverAPIObserver>(apiObserver);

            Future<VerifyGoogleAccountResponseInfo> future = NetworkMaster.Instance.UserManager.VerifyGoogleAccount(token, false);
            StartCoroutine(future.CoComplete((result) =>
            {
                Debug.Log(result);

                apiObserver.OnBadRequestEvent -= BadRequestOnVerifyGoogleAccount;
                OneSceneSingletonMonoBehaviour<ErrorHandlingController>.Instance.RemoveAPIObserver<HandingOverAPIObserver>(apiObserver);

                // Pauses the calling thread for 500 ms before the result is acted on.
                System.Threading.Thread.Sleep(500);

                if (result.Success)
                {
                    Debug.Log("Verify Success");
                    handingOverResult = HandingOverResult.Success;
                    ChangeState(State.VerifyFinish);
                }
                else
                {
                    // A failure that the bad-request handler did not consume ends the flow as a
                    // failure.
                    Debug.Log(" " + result.ErrorCode());
                    // A handled bad request has already moved nextState away from Verify; e.g.
                    // AlreadyLinkedAnotherGid sets VerifyForce, so this check keeps that choice
                    // and only unhandled failures become Fail.
                    if (nextState == State.Verify)
                    {
                        handingOverResult = HandingOverResult.Fail;
                        ChangeState(State.VerifyFinish);
                    }
                }
            }));
        }

        /// <summary>
        /// Conflict codes record the code and retry with the force flag; link-missing or
        /// invalid-token codes end as Fail; any other code returns false so the base observer
        /// handles it.
        /// </summary>
        private bool BadRequestOnVerifyGoogleAccount(ErrorCode errorCode)
        {
            switch (errorCode)
            {
                case ErrorCode.AlreadyLinkedAnotherGid:
                case ErrorCode.AlreadyLinkedAnotherAid:
                case ErrorCode.AlreadyLinkedAnotherGidAndAid:
                    apiErrorCode = errorCode;
                    ChangeState(State.VerifyForce);
                    return true;

                case ErrorCode.NotLinkToGoogle:
                case ErrorCode.GoogleLinkNotFound:
                case ErrorCode.InvalidGoogleIdToken:
                    handingOverResult = HandingOverResult.Fail;
                    ChangeState(State.VerifyFinish);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Repeats the verify request with the force flag and without the custom observer; any
        /// failure ends as Fail.
        /// </summary>
        private void VerifyForceGoogleAcount(string token)
        {
            Future<VerifyGoogleAccountResponseInfo> future = NetworkMaster.Instance.UserManager.VerifyGoogleAccount(token, true);
            StartCoroutine(future.CoComplete((result) =>
            {
                if (result.Success)
                {
                    Debug.Log("VerifyForce Success");                    
                    handingOverResult = HandingOverResult.Success;
                    ChangeState(State.VerifyFinish);
                }
                else
                {
                    Debug.Log("VerifyForce Failed");
                    handingOverResult = HandingOverResult.Fail;
                    ChangeState(State.VerifyFinish);
                }
            }));
        }

        /// <summary>
        /// Same pattern as VerifyGoogleAccount, but every bad request is consumed and its code kept
        /// for the error popup.
        /// </summary>
        private void LoginGoogleAccount(string idToken)
        {
            apiObserver.OnBadRequestEvent += BadRequestOnLoginGoogleAccount;
            OneSceneSingletonMonoBehaviour<ErrorHandlingController>.Instance.OverrideAPIObserver<HandingOverAPIObserver>(apiObserver);

            Future<LoginGoogleAccountResponseInfo> future = NetworkMaster.Instance.LoginWithGoogleAccount(idToken);
            StartCoroutine(future.CoComplete((result) =>
            {
                apiObserver.OnBadRequestEvent -= BadRequestOnLoginGoogleAccount;
                OneSceneSingletonMonoBehaviour<ErrorHandlingController>.Instance.RemoveAPIObserver<HandingOverAPIObserver>(apiObserver);

                System.Threading.Thread.Sleep(500);

                if (result.Success)
                {
                    Debug.Log("Login Success");
                    handingOverResult = HandingOverResult.Success;
                    // The notification manager is initialised only after a successful login.
                    OneSceneSingletonMonoBehaviour<NotificationManager>.Instance.Init();
                    ChangeState(State.LoginFinish);
                }
                else
                {
                    // apiErrorCode holds the bad-request code if the handler fired during this
                    // request.
                    Debug.Log("Login Failed: " + apiErrorCode);
                    handingOverResult = HandingOverResult.Fail;
                    ChangeState(State.LoginFinish);
                }
            }));
        }

        /// <summary>
        /// Consumes every bad request, so the base observer never handles login errors while this
        /// handler is installed.
        /// </summary>
        private bool BadRequestOnLoginGoogleAccount(ErrorCode errorCode)
        {
            apiErrorCode = errorCode;

            return true;
        }
    }
}
