/*
 * Shows on a Text label how many client tiles the repository reports as displaying, out of a fixed
 * 20. Start subscribes to the repository's ClientTilesChanged event and draws once right away, and
 * OnDestroy unsubscribes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;

namespace Belretec.Island
{
    public class PlacingTileCount : MonoBehaviour
    {
        [SerializeField] private Text countText;

        private void Start()
        {
Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged += OnClientTilesChanged;
            // The handler ignores its argument, so passing null is enough to force the first draw.
            OnClientTilesChanged(null);
        }

        private void OnClientTilesChanged(System.Collections.Generic.HashSet<long> ownedTileIds)
        {
Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            // For example, 7 displaying tiles read "7/20".
            countText.text = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.GetAllDisplayingClientTiles().Count() + "/" + 20;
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
