/*
 * Fills the profile panel with name, comment, current and best league, win count and user id,
 * either for the signed-in user or for another user. The own-player path waits for UserInfoCache
 * and OwnedTilesCache to refresh, then enables the name and comment fields for editing. The
 * other-player path fetches that user's info over the network and disables the fields. Both paths
 * share SetUserInfo, which also builds the current and best league icons from the two rates.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.User;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.MyPage {
    public class MyPlayerInfoBuilder : MonoBehaviour {
        /// <summary>
        /// The user id is formatted into this pattern for userIdText.
        /// </summary>
        private const string UserIdFormat = "ID: {0}";
        
        [SerializeField] public InputField playerName;
        [SerializeField] public InputField comment;

        [SerializeField] private RectTransform leagueIconParent;
        [SerializeField] private Text leagueNameText;
        
        [SerializeField] private RectTransform bestLeagueIconParent;
        [SerializeField] private Text bestLeagueNameText;

        [SerializeField] private Text winCountText;

        [SerializeField] private Text userIdText;

        private string beforeChangeName;
        private string beforeChangeComment;

        private void Start() {
            UserUtility.SetInputValidation(playerName);
            UserUtility.SetInputValidation(comment);
        }

        public IEnumerator LateStart() {
            
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                UserInfoCache.Instance.UpdateCacheRequest(),
                OwnedTilesCache.Instance.UpdateCacheRequest()
            ));
            
            var optionUserInfo = UserInfoCache.Instance.SafeGet();
            var userLevel = OwnedTilesCache.Instance.UserLevel;
            // If either cache has no usable data the coroutine ends here, so the fields are not
            // enabled and the id text is not set.
            if (optionUserInfo.IsEmpty || OwnedTilesCache.Instance.IsInvalid()) {
                Debug.LogErrorFormat("user info or owned tiles is empty. (info: {0}, tiles: {1}.)", optionUserInfo.IsEmpty, OwnedTilesCache.Instance.IsInvalid());
                yield break;
            }
            
            var userInfo = optionUserInfo.Get().userInfo;
            SetUserInfo(userInfo, userLevel);
            
            playerName.enabled = true;
            comment.enabled = true;

            // For example, an id of 123 is shown as ID: 123.
            userIdText.text = StringExtension.Fmt(UserIdFormat, userInfo.id);
        }

        public IEnumerator LateStartForOtherPlayer(long userId) {
            var userInfoFuture = NetworkMaster.Instance.UserManager.UserInfo(userId);
            yield return StartCoroutine(userInfoFuture.CoComplete(result => {
                if(!result.Success) {
                    Debug.LogErrorFormat("getting user {0} data is failed.", userId);
                    return;
                }
                
                var userInfo = result.Result.userInfo;
                // Other players are given level 0.
                SetUserInfo(userInfo, 0);
            }));
            
            
            // These lines run after the request whether it succeeded or not, so the fields are
            // locked and the requested id is shown even when the profile could not be loaded.
            playerName.enabled = false;
            comment.enabled = false;

            userIdText.text = StringExtension.Fmt(UserIdFormat, userId);
        }

        private void SetUserInfo(UserInfo userInfo, int userLevel) {
            playerName.text = userInfo.userName;
            comment.text = userInfo.comment;

            SetLeagueParts(userInfo.rate, leagueIconParent ,leagueNameText);
            SetLeagueParts(userInfo.bestRate, bestLeagueIconParent ,bestLeagueNameText);

            winCountText.text = userInfo.totalBattleWinCount.ToString();
        }

        private void SetLeagueParts(int rate, RectTransform icon, Text leagueName) {
            // The icon is built from the rate, and the league name is looked up by the same rate;
            // a rate with no league gives an empty name.
            var builder = UserUIInstantiater.LeagueIcon(icon);
            builder.Build(rate);
            
            var optionLeague = LeagueStorage.Instance.GetLeagueDataOpt(rate);
            leagueName.text = optionLeague.Map(league => league.name).GetOrElse(string.Empty);
        }
    }
}
