using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    /// <summary>
    /// One icon per page of a ScrollPagingController: its child toggles, the first pageCount shown,
    /// the one of the current page switched on.
    /// </summary>
    public class PageSelectionIcons : MonoBehaviour
    {
        private Toggle[] icons;

        public void Init(ScrollPagingController controller, int pageCount)
        {
            icons = GetComponentsInChildren<Toggle>(true);
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].gameObject.SetActive(i < pageCount);
            }
            controller.ChangePageEvent += UpdateIcons;
            UpdateIcons(controller.CurrentPage);
        }

        private void UpdateIcons(int page)
        {
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].isOn = i == page;
            }
        }
    }
}
