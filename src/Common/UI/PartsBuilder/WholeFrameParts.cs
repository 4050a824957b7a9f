using Belretec.Common.Storage;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.PartsBuilder
{
    /// <summary>
    /// The rarity stars on a whole card frame: as many stars are shown as the card's rarity rank.
    /// </summary>
    public class RarityStarsOnWholeFrame : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] stars = new GameObject[0];

        public void Build(long cardId)
        {
            var rank = CardStorage.Instance.GetDataById(cardId)
                .FlatMap(card => card.RarityData)
                .Map(rarity => rarity.rank)
                .GetOrElse(0L);
            for (var i = 0; i < stars.Length; i++)
            {
                stars[i].SetActive(i < rank);
            }
        }
    }

    /// <summary>
    /// The limit break mark on a whole card frame, with the number of limit breaks.
    /// </summary>
    public class LimitBreakMarkOnWholeFrame : MonoBehaviour
    {
        [SerializeField]
        private Image mark;

        [SerializeField]
        private Text countText;

        public void Build(long cardId, long limitBreak)
        {
            var rarityOpt = CardStorage.Instance.GetDataById(cardId).FlatMap(card => card.RarityData);
            if (mark != null)
            {
                mark.enabled = rarityOpt.IsDefined && mark.LoadOrBlankFromResources(rarityOpt.Get().RarityLimitBreakIconImagePath);
            }
            if (countText != null)
            {
                countText.text = limitBreak.ToString();
            }
        }
    }
}
