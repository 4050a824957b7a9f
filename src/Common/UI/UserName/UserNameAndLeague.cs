/*
 * Shows a player's name, cut short to fit its text rect, with a league icon for a given rate. The
 * icon is built on the first Init that needs it and rebuilt from that instance on later calls, and
 * the SetPivot methods pin the object to one side of its parent.
 */
using Belretec.User;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.UserName
{
    /// <summary>
    /// A player's name with the league icon of their rate. The pivot puts it against the left or
    /// the right of its parent.
    /// </summary>
    public class UserNameAndLeague : MonoBehaviour
    {
        [SerializeField]
        private Text nameText;

        [SerializeField]
        private RectTransform leagueIconParent;

        private LeagueIconBuilder leagueIcon;

        public void Init(string userName, bool isShowLeague, int? leagueRate)
        {
            UIUtility.SetOmittedText(nameText, userName);
            // With no icon parent only the name is set; the icon part is optional.
            if (leagueIconParent == null)
            {
                return;
            }
            // The parent is shown only when the league is wanted and a rate exists, so a stale
            // icon is hidden when a later call has no rate.
            leagueIconParent.gameObject.SetActive(isShowLeague && leagueRate.HasValue);
            if (!isShowLeague || !leagueRate.HasValue)
            {
                return;
            }
            // Created once and reused, so repeated Init calls do not stack icons under the parent.
            if (leagueIcon == null)
            {
                leagueIcon = UserUIInstantiater.LeagueIcon(leagueIconParent);
            }
            leagueIcon.Build(leagueRate.Value);
        }

        public void SetPivotLeft()
        {
            SetPivot(0f);
        }

        public void SetPivotRight()
        {
            SetPivot(1f);
        }

        private void SetPivot(float x)
        {
            // Anchors and pivot get the same x, so with 0 the rect keeps its left edge on the
            // parent's left and with 1 its right edge on the right; y is kept.
            var rectTransform = (RectTransform)transform;
            rectTransform.anchorMin = new Vector2(x, rectTransform.anchorMin.y);
            rectTransform.anchorMax = new Vector2(x, rectTransform.anchorMax.y);
            rectTransform.pivot = new Vector2(x, rectTransform.pivot.y);
        }
    }
}
