/*
 * A received damage change status effect with its type argument set to Captain.
 */
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    public class CaptainReceivedDamageChangeStatusEffect : ReceivedDamageChangeStatusEffect<Captain>
    {
    }
}
