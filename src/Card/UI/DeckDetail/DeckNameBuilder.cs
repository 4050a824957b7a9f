/*
 * Looks up a deck in the cache by id and shows its name; on a miss it logs an error and leaves the
 * text as it was.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI.PartsBuilder;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.DeckDetail
{
    public class DeckNameBuilder : BuilderBase<long>
    {
        [SerializeField]
        Text deckNameText;

        public override void Build(long deckId)
        {
            var deckOption = DecksCache.Instance.SafeGetById(deckId);
            if (deckOption.IsEmpty)
            {
                Debug.LogError(CardErrorMessage.CannotFindDeckInfo(deckId));
            }
            else
            {
                var deck = deckOption.Get();
                deckNameText.text = deck.name;
            }
        }
    }
}
