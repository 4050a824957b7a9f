/*
 * Integer rarity ids, Hero 1 to Legend 5, used as the keys of CardDetailBuilder's tab image map.
 */
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class RarityState
    {
        public const int Hero = 1;
        public const int Rare = 2;
        public const int SuperRare = 3;
        public const int Epic = 4;
        public const int Legend = 5;
    }
}
