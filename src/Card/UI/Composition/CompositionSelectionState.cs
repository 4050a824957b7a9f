/*
 * Adds a Solvent selection state, value 3, to the base states.
 */
using UnityEngine;

using Belretec.Card.UI.Selection;

namespace Belretec.Card.UI.Composition
{
    public class CompositionSelectionState : SelectionState
    {
        public const int Solvent = 3;
    }
}
