/*
 * Integer ids of the card detail states, matched in Photograph's state-change handler.
 */
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class CardDetailState
    {

        public const int Parameter = 0;
        public const int Photograph = 1;
    }
}
