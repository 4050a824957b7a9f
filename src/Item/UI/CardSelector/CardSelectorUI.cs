/*
 * Canvas behaviour for the card selector. The system back action is passed to the
 * CardSelectorUIRoot on the same object, if one is present, and the method returns false in every
 * case.
 */
using UnityEngine;
using Belretec.Common.UI.UICanvas;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorUI : CardUICanvasBehaviour
    {
        public override bool OnSystemBack()
        {
            CardSelectorUIRoot root = GetComponent<CardSelectorUIRoot>();
            if (root != null) root.ClickBackButton();
            return false;
        }

        public override bool IsPrefab => true;
    }
}
