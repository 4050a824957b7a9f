/*
 * Handles taps and long presses on an encyclopedia scroll item. Both lead to the same detail
 * display. It checks the item's Id against EncyclopediaCache, asks EncyclopediaRoot to show that
 * card's detail, and then plays the OK sound effect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Belretec.Common.Cache;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Constants;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaScrollItemResoponder : CardScrollItemResponder<EncyclopediaScrollItem>
    {
        protected override void OnPointerClick(PointerEventData eventData)
        {
            ShowCardDetail();
        }

        protected override void OnLongPress()
        {
            ShowCardDetail();
        }

        void ShowCardDetail()
        {
            var encyclopedia = EncyclopediaCache.Instance;
            // An Id that is not in the cache ends the call quietly, so neither the detail nor the
            // sound fires.
            if (!encyclopedia.Exists(Id)) return;

            EncyclopediaRoot.Instance.ShowCardDetail(Id);
            PlaySE(SoundConst.OKSEPath);
        }
    }
}
