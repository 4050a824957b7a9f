/*
 * Base class for reward prefabs that the battle entrance loads; each subclass sets itself up in
 * Init.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Belretec.BattleEntrance
{
    [UsedImplicitly]
    public abstract class BattleSpecialRewardSummary : MonoBehaviour
    {
        public abstract void Init();
    }
}
