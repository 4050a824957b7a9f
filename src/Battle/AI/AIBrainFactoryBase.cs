/*
 * Component base for brain builders, configured through Init with a parameter id before
 * CreateAIBrain is used.
 */
using Belretec.Battle.AI.ReleaseRuleBasic;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public abstract class AIBrainFactoryBase : MonoBehaviour
    {
        public abstract void Init(long parameterId);

        public abstract IAIBrain CreateAIBrain();
    }
}
