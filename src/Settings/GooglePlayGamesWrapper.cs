/*
 * Wraps Google Play Games sign-in, sign-out and achievement calls behind static methods that take
 * completion callbacks. Each method that reads Social.localUser activates the Play Games platform
 * first. The sign-in result is mirrored into LocalSetting, so IsSignedInBefore can answer without
 * asking the platform. Reveal and unlock skip the report and just run their callback when the user
 * is not authenticated, while ShowAchievementsUI signs in first.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using UnityEngine.Assertions;

namespace Belretec.Settings
{
    public class GooglePlayGamesWrapper
    {
        public static void SignIn(Action<bool> callback)
        {
            // GooglePlayGames PlatformをActiveに
            PlayGamesPlatform.Activate();
            // サインイン済
            if (Social.localUser.authenticated)
            {
                // When the user is already authenticated, success is reported at once and the
                // stored flag is not rewritten.
                callback.SafeCall(true);
                return;
            }

            // The stored flag is written with the result on both success and failure, so a failed
            // attempt clears it.
            Social.localUser.Authenticate(ret =>
            {
                // サインイン状態の保持
                LocalSetting.IsAuthenticatedGooglePlayGames = ret;

                callback.SafeCall(ret);
            });
        }

        /// <summary>
        /// The callback is invoked once the stored flag is cleared. The stored flag is
        /// cleared even when no sign-out call was made.
        /// </summary>
        public static void SignOut(Action callback)
        {
            PlayGamesPlatform.Activate();

            if (Social.localUser.authenticated)
            {
                var platform = Social.Active as PlayGamesPlatform;
                if (platform != null)
                {
                    platform.SignOut();
                }
            }

            LocalSetting.IsAuthenticatedGooglePlayGames = false;
            callback.SafeCall();
        }
        
        /// <summary>
        /// Coroutine form of SignOut. It clears the stored flag first, and after calling SignOut it
        /// waits frame by frame until Social.localUser no longer reports authenticated before
        /// running the callback. If authentication never drops, the loop keeps yielding.
        /// </summary>
        public static System.Collections.IEnumerator SignOutEnumerator(Action callback)
        {
            LocalSetting.IsAuthenticatedGooglePlayGames = false;
        
            PlayGamesPlatform.Activate();
            if (!Social.localUser.authenticated)
            {
                callback.SafeCall();
                yield break;
            }
            
            var platform = Social.Active as PlayGamesPlatform;
            if (platform == null)
            {
                callback.SafeCall();
                yield break;
            }
            platform.SignOut();
            
            while (Social.localUser.authenticated)
            {
                yield return null;
            }
            
            callback.SafeCall();
        }
        
        // サインイン済み確認用
        public static bool IsSignedInBefore()
        {
            return LocalSetting.IsAuthenticatedGooglePlayGames;
        }

        public static void ShowAchievementsUI(Action callback = null)
        {
            SignIn(ret =>
            {
                if (ret)
                {
                    // The callback waits until the achievements UI reports back, and the UI status
                    // it returns is ignored.
                    PlayGamesPlatform.Instance.ShowAchievementsUI(ui =>
                    {
                        callback.SafeCall();
                    });
                }
                else
                {
                    callback.SafeCall();
                }
            });
        }

        public static void RevealAchievement(string achievementId, Action callback = null)
        {
            PlayGamesPlatform.Activate();

            if (!Social.localUser.authenticated)
            {
                callback.SafeCall();
                return;
            }

            Debug.Log("Start Reveal Achievement {0}".Fmt(achievementId));
            // Reporting 0 percent progress reveals a hidden achievement without unlocking it. The
            // result is only logged, and the callback runs whether or not the report succeeded.
            Social.ReportProgress(achievementId, 0f, success =>
            {
                Debug.Log("Reveal Achievement: {0} {1}".Fmt(achievementId, success));
                callback.SafeCall();
            });
        }

        public static void UnlockAchievement(string achievementId, Action callback = null)
        {
            PlayGamesPlatform.Activate();

            if (!Social.localUser.authenticated)
            {
                callback.SafeCall();
                return;
            }

            Debug.Log("Start Unlock Achievement {0}".Fmt(achievementId));
            // Reporting 100 percent progress unlocks the achievement; success is only logged, and
            // the callback runs either way.
            Social.ReportProgress(achievementId, 100f, success =>
            {
                Debug.Log("Unlock Achievement: {0} {1}".Fmt(achievementId, success));
                callback.SafeCall();
            });
        }
    }
}
