/*
 * Holds a single integer constant, Normal, equal to 1.
 */
using UnityEngine;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionState
    {
        public const int Normal = 1;
    }
}
