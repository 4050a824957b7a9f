/*
 * A marker status effect with both type arguments set to Captain.
 */
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    public class CaptainMarkerStatusEffect : MarkerStatusEffect<Captain, Captain>
    {
    }
}
