/*
 * Starts repatration of the cards on the bench. The button is enabled while any bench slot holds a
 * card. A click collects the non-null owned card ids in bench order and passes them to
 * RepatrationRoot.ConfirmRepatrate. Start subscribes once to bench updates and evaluates the
 * current bench right away.
 */
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using Belretec.Network;
using Belretec.Network.API.Models;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Belretec.Card.UI.Repatration
{
    [UsedImplicitly]
    public class RepatrateButton : ButtonEventTrigger
    {
        private bool isListenerAdded;

        protected override void Start()
        {
            base.Start();

            if (!isListenerAdded)
            {
                RepatrationRoot.Instance.selectionManager.onBenchUpdated += OnBenchUpdated;
            }
            isListenerAdded = true;

            this.onClick.RemoveAllListeners();
            this.onClick.AddListener(OnClick);
            
            OnBenchUpdated(RepatrationRoot.Instance.selectionManager.GetNullableBenchCardIdList());
        }

        private void OnBenchUpdated(List<long?> benchOwnedCardIds)
        {
            if (IsEnabled(benchOwnedCardIds))
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }

        public bool IsEnabled(List<long?> benchOwnedCardIds)
        {
            return benchOwnedCardIds.Exists(nullalbeId => nullalbeId != null);
        }

        protected void OnClick()
        {
            var all = RepatrationRoot.Instance.selectionManager.GetNullableBenchCardIdList();
            // Checked again at click time, so an empty bench never reaches confirmation.
            if (!IsEnabled(all))
            {
                return;
            }
            
            var list = new List<long>();
            // Empty slots are skipped while bench order is kept; [5, null, 8] becomes [5, 8].
            for (var i = 0; i < all.Count; i++)
            {
                var item = all[i];
                if (item != null)
                {
                    list.Add(all[i].Value);
                }
            }

            RepatrationRoot.Instance.ConfirmRepatrate(list);
        }
    }
}
