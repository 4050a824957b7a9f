/*
 * Withdraw button on the tile information screen. It is shown only in SellOrPlace mode, its
 * enabled state follows the caller's CanWithdraw, and clicks go to root.Withdraw. It re-checks
 * CanWithdraw whenever a repository change includes the screen's tile.
 */
using System.Collections.Generic;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island.UI.TileInformation
{
    public class WithdrawTileButton : ButtonEventTrigger
    {
        [SerializeField] private TileInformationUIRoot root;
        [SerializeField] private LayoutElement layoutElement;

        protected override void Start()
        {
            base.Start();

            //モードによって
            layoutElement.gameObject.SetActive(root.Caller.Mode == TileInformationUIMode.SellOrPlace);

            SetEnabledState(root.Caller.CanWithdraw);

            // Clearing listeners first leaves root.Withdraw as the only click handler.
            onClick.RemoveAllListeners();
            onClick.AddListener(root.Withdraw);

            Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        protected override void OnDestroy()
        {
            // The repository may already be gone during teardown, so the unsubscribe runs only
            // when an instance exists.
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }

            base.OnDestroy();
        }

        private void OnClientTilesChanged(HashSet<long> ownedTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);

            // Changes to other tiles leave the button untouched.
            if (!ownedTileIds.Contains(root.OwnedTileId))
            {
                return;
            }

            SetEnabledState(root.Caller.CanWithdraw);
        }
    }
}
