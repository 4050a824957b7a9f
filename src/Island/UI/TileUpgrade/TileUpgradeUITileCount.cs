/*
 * Shows the upgrade selection as selected count over selectable count, for example "3/8", and
 * refreshes whenever the selection list reports a change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island.UI.TileUpgrade
{
    public class TileUpgradeUITileCount : MonoBehaviour
    {
        [field: SerializeField] private Text countText;

        private void Start()
        {
            TileUpgradeUIRoot.Instance.Variables.SelectingOwnedTileIds.ResistChangedListener(OnSelectingOwnedTilesChanged, true);
        }

        private void OnSelectingOwnedTilesChanged(System.Collections.Generic.List<long> ownedTileIds)
        {
            // Both counts are read from Variables rather than from the argument. A change to the
            // selectable list alone therefore shows up here only once the selection is set again.
            countText.text = TileUpgradeUIRoot.Instance.Variables.SelectingOwnedTileIds.Count + "/" + TileUpgradeUIRoot.Instance.Variables.SelectableOwnedTileIds.Count;
        }

        private void OnDestroy()
        {
            if (TileUpgradeUIRoot.Instance != null)
            {
                TileUpgradeUIRoot.Instance.Variables.SelectingOwnedTileIds.UnresistChangedListener(OnSelectingOwnedTilesChanged);
            }
        }
    }
}
