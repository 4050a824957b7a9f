/*
 * Sets up the deck editor in favorite mode, where the bench holds the user's flaunt cards.
 * InstantiateUI builds the child UI, favorite item and window, rewires the Clear and OK buttons,
 * then binds the selection manager to the favorite bench. Bench edits are written into the flaunt
 * cache and marked dirty on open, clearing asks for confirmation, and OK defers to the child
 * screen's back action.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Card.UI.DeckSelect;
    using Belretec.Common;
    using Belretec.Common.Cache;
    using Belretec.Common.Storage.Local;
    using Belretec.Common.UI;
    using Belretec.Common.UI.Input;
    using Belretec.Common.UI.SceneTransition;
    using Belretec.Network.API.Models.Responses;
    using Elrezo;
    using UnityEngine;
    using UnityEngine.Events;

    public class DeckEditorFavoriteRoot : DeckEditorRoot
    {
        [SerializeField]
        private DeckEditWindow favoriteWindow;
        [SerializeField]
        private FavoriteItem favoriteItem;
        [SerializeField]
        private ButtonEventTrigger clearButton;
        [SerializeField]
        private ButtonEventTrigger okButton;

        protected override void InstantiateUI()
        {
            base.CurrentChild.InstantiateUIByState();
            this.favoriteItem.SetFavorite();
            this.favoriteWindow.Init();
            // Listeners are removed before adding so that running InstantiateUI again does not
            // stack duplicate click handlers.
            this.clearButton.onClick.RemoveAllListeners();
            this.clearButton.onClick.AddListener(new UnityAction(this.OnClickClear));
            this.okButton.onClick.RemoveAllListeners();
            this.okButton.onClick.AddListener(new UnityAction(this.OnClickOK));
            // The bench collector is bound before switching the manager to favorite mode.
            base.selectionManager.SetBench(this.favoriteItem.BenchView.collector);
            base.selectionManager.SetFavorite();
        }

        protected override void OnOpenBench()
        {
            // Only a changed deck writes the bench ids into the flaunt cache; setting IsDirty lets
            // a later save detect the pending change.
            if (base.selectionManager.IsDeckChanged())
            {
                BaseCache<FlauntCardsCache, FlauntOwnedCardResponseInfo>.Instance.SetOwnedCardIdList(base.selectionManager.GetBenchCardIdList());
                BaseCache<FlauntCardsCache, FlauntOwnedCardResponseInfo>.Instance.IsDirty = true;
            }
        }

        public void OnClickClear()
        {
            Option<UserResponseInfo> option = BaseCache<UserInfoCache, UserResponseInfo>.Instance.SafeGet();
            // Falls back to an empty name when no user info is cached, so the dialog still opens.
            string arg = option.Map<string>(userInfo => userInfo.userInfo.flauntDeckName).GetOrElse(string.Empty);
            OkCancelPopup.OpenDialog("{0}を解散します。\nよろしいでしょうか？".Fmt(new object[] { arg }), base.gameObject.scene, delegate {
                // Only the confirm branch clears the bench; cancel does nothing.
                base.selectionManager.ClearBench();
            }, delegate {
            });
        }

        public void OnClickOK()
        {
            // Goes through the child's back action so any save and selection-cancel rules apply.
            base.CurrentChild.ClickBackButton();
        }

        public override bool IsFavoriteMode =>
            true;

        public override UIUsingSortAndFilter UIId =>
            UIUsingSortAndFilter.DeckEditorFlaunt;
    }
}
