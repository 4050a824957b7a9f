/*
 * Shows the user's gold. Start refreshes the user status cache and then writes the cached gold to
 * the text; ForceUpdateGold does the same through a forced refresh. If the cache holds no status,
 * the text is left unchanged.
 */
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network.API.Models.Responses;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Repatration
{
    [UsedImplicitly]
    public class CurrentGoldCounter : MonoBehaviour
    {
        [SerializeField] private Text goldText;

        private void Start()
        {
            // UpdateGold is the completion callback, so the text is written only after the refresh
            // coroutine ends.
            CoroutineRunner.Instance.SafeStartCoroutine(UserStatusCache.Instance.UpdateCache(null),
                UpdateGold);
        }

        public void UpdateGold()
        {
            var mayebUserStatus = UserStatusCache.Instance.SafeGet();
            if (mayebUserStatus.IsEmpty)
            {
                return;
            }

            var userStatus = mayebUserStatus.Get();
            goldText.text = userStatus.userStatusInfo.userTreasureInfo.gold.ToString();
        }

        public void ForceUpdateGold()
        {
            CoroutineRunner.Instance.SafeStartCoroutine(UserStatusCache.Instance.ForceUpdateCache(null),
                UpdateGold);
        }
    }
}
