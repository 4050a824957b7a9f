/*
 * A periodic status effect with both type arguments set to Captain.
 */
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    public class CaptainPeriodicStatusEffect : PeriodicStatusEffect<Captain, Captain>
    {
    }
}
