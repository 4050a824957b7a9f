/*
 * Empties the repatration bench on click and is enabled only while at least one bench slot holds a
 * card. Start subscribes once to the selection manager's bench updates. It also evaluates the
 * current bench straight away, so the state is correct before the first update arrives.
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
    public class ClearButton : ButtonEventTrigger
    {
        private bool isListenerAdded;

        protected override void Start()
        {
            base.Start();

            // The flag keeps a repeated Start from adding a second handler.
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
            // Null entries are empty slots, so an empty or all-null list disables the button.
            return benchOwnedCardIds.Exists(nullalbeId => nullalbeId != null);
        }
        
        protected void OnClick()
        {
            var all = RepatrationRoot.Instance.selectionManager.GetNullableBenchCardIdList();
            // Checked again on click, because the bench may have changed since the state was last
            // set.
            if (!IsEnabled(all))
            {
                return;
            }

            RepatrationRoot.Instance.selectionManager.ClearBench();
        }

        protected override ISoundPlayable[] EnabledButtonSEPaths => new[] {SoundConst.UnselectSEPath};
    }
}
