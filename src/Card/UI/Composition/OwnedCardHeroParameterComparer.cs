/*
 * Equality comparer that treats two hero parameters as equal when both their hero id and card
 * version id match.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Belretec.Network.API.Models;
using Belretec.Common.Storage;

namespace Belretec.Card.UI.Composition
{
    public class OwnedCardHeroParameterComparer : IEqualityComparer<OwnedCardHeroParameter>
    {
        public OwnedCardHeroParameterComparer()
        {
        }

        public bool Equals (OwnedCardHeroParameter p1, OwnedCardHeroParameter p2)
        {
            return p1.HeroId == p2.HeroId && p1.CardVersionId == p2.CardVersionId;
        }

        public int GetHashCode (OwnedCardHeroParameter p)
        { 
            // Shifts the hero id left 16 bits, adds the version id and truncates to int. For
            // example, hero 2 with version 3 gives 131075. Equal pairs always produce equal
            // hashes.
            return (int)((p.HeroId << 16) + p.CardVersionId);
        }
    }
}
