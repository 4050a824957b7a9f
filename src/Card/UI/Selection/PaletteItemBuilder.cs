/*
 * Builds a palette thumbnail whose look follows the SelectManager. Each Init resets the thumbnail,
 * asks the manager for a PaletteItemParameter for this owned card, applies it, then runs the base
 * build. On its first Init the item subscribes to the manager's bench and selection-state events.
 * It re-runs Init whenever either event fires while the object is active, so every visible
 * thumbnail redraws after each selection change. Hide unsubscribes.
 */
using Belretec.Common.UI.SavingScroll;
using System.Collections.Generic;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class PaletteItemBuilder : PaletteItemBuilder<PaletteItem>
    {
    }

    public class PaletteItemBuilder<TItem> : OwnedCardScrollItemBuilder<TItem>
        where TItem : PaletteItem
    {
        bool isListenerAdded = false;

        protected SelectManager SelectionManager
        {
            get
            {
                // Returns null with a logged error when the item or its manager is missing; Init
                // dereferences the result, so the manager must be assigned before the first Init.
                if (scrollItem == null)
                {
                    Debug.LogError("cannot find palette item");
                    return null;
                }

                if (scrollItem.SelectionManager == null)
                {
                    Debug.LogError("palette item does not have selection manager");
                    return null;
                }

                return scrollItem.SelectionManager;
            }
        }

        protected override void Init(long ownedCardId)
        {
            // Resetting first lets each parameter apply only its own changes; without it, covers,
            // ribbons or text from the previous state would stay on a reused thumbnail.
            PaletteItemParameter.InitThumbnailCard(ThumbnailCardBuilder);
            var param = SelectionManager.GetPaletteItemParameter(ownedCardId);
            param.SetThumbnailCard(ThumbnailCardBuilder);

            base.Init(ownedCardId);

            AddEventListenersOnce();
        }

        protected override void Hide()
        {
            base.Hide();
            RemoveEventListenersOnce();
        }

        void AddEventListenersOnce()
        {
            // The flag keeps repeated Init calls, which every event causes, from subscribing the
            // same handlers more than once.
            if (isListenerAdded)
                return;
            isListenerAdded = true;
            AddEventListeners();
        }

        void RemoveEventListenersOnce()
        {
            if (isListenerAdded == false)
                return;
            isListenerAdded = false;
            RemoveEventListeners();
        }

        protected virtual void AddEventListeners()
        {
            SelectionManager.onBenchUpdated += OnBenchUpdated;
            SelectionManager.onSelectionStateChanged += OnSelectingStateChanged;
        }

        protected virtual void RemoveEventListeners()
        {
            SelectionManager.onBenchUpdated -= OnBenchUpdated;
            SelectionManager.onSelectionStateChanged -= OnSelectingStateChanged;
        }

        private void OnBenchUpdated(List<long?> benchCardIdList)
        {
            // The event arguments are ignored, because Init(Id) recomputes the whole look from the
            // manager.
            if (gameObject.activeSelf)
            {
                Init(Id);
            }
        }

        private void OnSelectingStateChanged(int state)
        {
            if (gameObject.activeSelf)
            {
                Init(Id);
            }
        }
    }
}
