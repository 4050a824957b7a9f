/*
 * Keeps Google Play Games achievements in line with mission progress and opens the achievements
 * screen on click. Each sync walks the cached mission statuses: a received mission unlocks its
 * achievement, a challenge or completed one reveals it, and the calls run in parallel. A click
 * signs in first, then runs the sync and the achievements UI in sequence. isShowing blocks further
 * clicks until that finishes or sign-in fails. The sync also runs on each mission status cache
 * update while the handler is attached.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Settings;
using AnimationBlockLibrary;
using Elrezo;
using UnityEngine;

namespace Belretec.Mission
{
    public class GoogleAchievementsButton : ButtonEventTrigger
    {
        protected override ISoundPlayable[] EnabledButtonSEPaths
        {
            get { return new ISoundPlayable[] { Constants.SoundConst.OKSEPath }; }
        }

        /// <summary>
        /// Set on click and cleared only when sign-in fails or the whole show sequence completes,
        /// so repeated taps start just one sequence.
        /// </summary>
        private bool isShowing;
        /// <summary>
        /// True only once the cache-update handler was attached, so RemoveEventHandlers does not
        /// detach a handler that was never added.
        /// </summary>
        private bool isRegisterd;

        protected override void Start()
        {
            base.Start();
            onClick.AddListener(ShowGoogleAchievementsUI);
            AddEventHandlers();
        }

        protected override void OnDestroy()
        {
            RemoveEventHandlers();
            base.OnDestroy();
        }

        private void AddEventHandlers()
        {
            if (MissionUIRoot.Instance == null)
            {
                return;
            }

            isRegisterd = true;
            MissionUIRoot.Instance.MissionStatusCacheUpdated += OnMissionStatusCacheUpdated;
        }

        private void RemoveEventHandlers()
        {
            if (MissionUIRoot.Instance == null)
            {
                return;
            }

            if (isRegisterd)
            {
                MissionUIRoot.Instance.MissionStatusCacheUpdated -= OnMissionStatusCacheUpdated;
            }
        }

        private void OnMissionStatusCacheUpdated()
        {
            // Passes no completion callback, and this sync starts without any sign-in step.
            UpdateGooglePlayAchievementsAnimation().Execute(null);
        }

        private void ShowGoogleAchievementsUI()
        {
            if (isShowing)
            {
                return;
            }

            isShowing = true;
            GooglePlayGamesWrapper.SignIn(ret =>
            {
                if (!ret)
                {
                    isShowing = false;
                    return;
                }

                // Sequential, so every unlock and reveal call has reported back before the
                // achievements UI opens.
                var collsection = new SequentialAnimationCollection();
                collsection.Add(UpdateGooglePlayAchievementsAnimation());
                collsection.Add(callback =>
                {
                    GooglePlayGamesWrapper.ShowAchievementsUI(callback);
                });

                collsection.Execute(() =>
                {
                    isShowing = false;
                });
            });
        }

        private AnimationBlock UpdateGooglePlayAchievementsAnimation()
        {
            var allMissionInfosOpt = BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.SafeGetAll();

            // With no mission statuses in the cache, an empty animation is returned and nothing is
            // sent to Google Play Games.
            if (allMissionInfosOpt.IsEmpty)
            {
                return AnimationBlock.EmptyAnimation;
            }

            var allMissionInfos = allMissionInfosOpt.Get();

            var collection = new ParallelAnimationCollection();

            for (int i = 0; i < allMissionInfos.Count; ++i)
            {
                // Missions whose data is missing or whose pgsAchievementId is blank are skipped;
                // the id is a local declared inside the loop, so each queued lambda captures its
                // own value rather than the last one.
                var achievementId = allMissionInfos[i].MissionData.Map(md => md.pgsAchievementId).GetOrElse(string.Empty);

                if (!achievementId.IsNullOrWhiteSpace())
                {
                    // Statuses other than Received, Challenge and Completed add no call.
                    switch (allMissionInfos[i].StatusOnClient)
                    {
                        case MissionStatusTypeOnClient.Received:
                            collection.Add(callback =>
                            {
                                GooglePlayGamesWrapper.UnlockAchievement(achievementId, callback);
                            });
                            break;
                        case MissionStatusTypeOnClient.Challenge:
                        case MissionStatusTypeOnClient.Completed:
                            collection.Add(callback =>
                            {
                                GooglePlayGamesWrapper.RevealAchievement(achievementId, callback);
                            });
                            break;
                    }
                }
            }

            return collection;
        }
    }
}
