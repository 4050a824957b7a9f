/*
 * Shows on a Text label the number of owned client tiles, castle excluded, against the island's
 * warehouse tile cap, and redraws on every ClientTilesChanged event from the repository. Start
 * subscribes and draws once, and OnDestroy unsubscribes if the repository still exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;

namespace Belretec.Island
{
    public class PossessingTileCount : MonoBehaviour
    {
        [SerializeField] private Text countText;

        private void Start()
        {
Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged += OnClientTilesChanged;
            // Null is fine here because the handler never reads its argument.
            OnClientTilesChanged(null);
        }

        private void OnClientTilesChanged(System.Collections.Generic.HashSet<long> ownedTileIds)
        {
Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            // The #,0 pattern gives both numbers thousands separators and no decimals, for example
            // "1,234/2,000".
            countText.text = StringExtension.Fmt("{0:#,0}/{1:#,0}",
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.GetClientTilesCountWithoutCastle(),
                OneSceneSingletonMonoBehaviour<IslandConstants>.Instance.MaxWarehouseTileCount
            );
        }

        private void OnDestroy()
        {
            if (OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance != null)
            {
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }
    }
}
