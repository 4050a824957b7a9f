/*
 * Pairs a card's info before and after an evolution. The private parameterless constructor leaves
 * the two-argument one as the only public way to create a result.
 */
using Belretec.Network.API.Models;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionResult
    {
        public OwnedCardInfo oldTargetInfo;
        public OwnedCardInfo newTargetInfo;

        private EvolutionResult() { }

        public EvolutionResult(OwnedCardInfo oldTargetInfo, OwnedCardInfo newTargetInfo)
        {
            this.oldTargetInfo = oldTargetInfo;
            this.newTargetInfo = newTargetInfo;
        }
    }
}
