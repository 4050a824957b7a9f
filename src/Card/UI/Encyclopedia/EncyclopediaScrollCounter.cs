/*
 * After refreshing EncyclopediaCache, shows how many cards it holds against the number of enabled
 * cards in CardStorage, in the form owned/all.
 */
using System.Collections;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaScrollCounter : MonoBehaviour
    {
        public Text counter;

        private IEnumerator Start()
        {
            yield return StartCoroutine(EncyclopediaCache.Instance.UpdateCache(null));

            var ownedCards = EncyclopediaCache.Instance.SafeGetAll();
            var allCards = CardStorage.Instance.GetAllEnabledIdList().Count();

            // An empty cache result leaves the text as it was.
            if (ownedCards.IsEmpty)
            {
                yield break;
            }

            // Example: 12 cached cards out of 150 enabled cards reads 12/150.
            counter.text = ownedCards.Value.Count.ToString() + "/" + allCards;
        }
    }
}
