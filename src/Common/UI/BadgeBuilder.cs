/*
 * Shows a badge label or hides it, activating the badge object when there is something to display
 * and deactivating it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    public class BadgeBuilder : MonoBehaviour
    {
        [SerializeField]
        private Text badgeText;

        public void SetCount(int count)
        {
            // Counts of 1000 or more are capped, so 1000 and 5000 both show 999+. Counts of 1 to
            // 999 are formatted into the label, and zero or negative counts hide the badge.
            if(count >= 1000)
            {
                gameObject.SetActive(true);
                badgeText.text = "999+";
            }
            else if(count > 0)
            {
                gameObject.SetActive(true);
                badgeText.text = "{0}".Fmt(count);
            }
            else
            {
                Hide();
            }
        }

        public void SetString(string str)
        {
            if(!str.IsNullOrEmpty())
            {
                gameObject.SetActive(true);
                badgeText.text = str;
            }
            else
            {
                Hide();
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
