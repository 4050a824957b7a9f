/*
 * Decides between the login bonus screen and the home entrance. When a check is due, it asks the
 * server whether today's bonus has been received. A check is due when the stored next-check time
 * has passed or the logged-in user has changed. The time and user are kept in static fields, so
 * all instances share them.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Network;
using UnityEngine;

namespace Belretec.Home
{
    public class PlaneUIDeciderHomeEntranceOrLoginBonus : PlaneUIDecider
    {
        /// <summary>
        /// Lets the argument given to the constructor reach only the first Decide; every later run
        /// clears it.
        /// </summary>
        private bool isFirst = true;

        public PlaneUIDeciderHomeEntranceOrLoginBonus(object uiArg = null)
        {
            UIArg = uiArg;
        }

        /// <summary>
        /// Starts far in the past, so the time condition in NeedCheck passes on the first call.
        /// </summary>
        private static DateTime nextLoginBonusCheckTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// Records which user the last successful check was for, so that a different login forces a
        /// new check.
        /// </summary>
        private static long? checkedUserId = null;

        public override IEnumerator Decide()
        {
            if (isFirst)
            {
                isFirst = false;
            }
            else
            {
                UIArg = null;
            }

            // Stays false when no check runs or the success callback is not called, and then the
            // result is HomeEntrance.
            var loginBonus = false;

            var checkTime = TimeUtility.GetNow();

            // When this is false, no request is sent and the result is always HomeEntrance,
            // because loginBonus is still false.
            if (NeedCheck(checkTime))
            {
                var userManager = NetworkMaster.Instance.UserManager;
                Debug.LogWarning("### " + GetType().Name + " - Before Check Login Bonus: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));

                // Waits for the request to finish, so UIName is set only after the callback has
                // had its chance to set loginBonus.
                yield return CoroutineRunner.Instance.SafeStartCoroutine(
                    NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                        userManager.makeCheckReceivedLoginBonusRequestInfo()
                        .OnSuccess((check) =>
                        {
                            loginBonus = !check.received;
                            // Despite its name, this is midnight at the start of the check day.
                            // For a check at 15:30, AddDays(1) schedules the next check for 00:00
                            // of the following day.
                            var tomorrow = new DateTime(checkTime.Year, checkTime.Month, checkTime.Day);
                            nextLoginBonusCheckTime = tomorrow.AddDays(1);
                            // The time and user are stored only on success, so a failed request
                            // leaves them as they were and the next Decide checks again.
                            checkedUserId = NetworkMaster.Instance.LoginData.UserId;
                            Debug.Log("next login bonus check time: " + nextLoginBonusCheckTime);
                        })));
                Debug.LogWarning("### " + GetType().Name + " - After Check Login Bonus: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
            }
            else
            {
                Debug.Log("skip login bonus check");
                Debug.Log("next login bonus check time: " + nextLoginBonusCheckTime);
            }


            Debug.LogWarning("### " + GetType().Name + " - Before Substitute UI Name: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
            if (loginBonus)
            {
                UIName = PlaneUIName.LoginBonus;
            }
            else
            {
                UIName = PlaneUIName.HomeEntrance;
            }
            Debug.LogWarning("### " + GetType().Name + " - After Substitute UI Name: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
        }

        private bool NeedCheck(DateTime checkTime)
        {
            // True when the check time is past the stored time, or when the current user id
            // differs from the one stored at the last successful check.
            return checkTime.After(nextLoginBonusCheckTime) || checkedUserId != NetworkMaster.Instance.LoginData.UserId;
        }
    }
}
