/*
 * Chooses and configures the brain factory component for an AIBrainRunner. InitAIParameter looks
 * up the parameter record by id and adds or reuses a factory on the runner's GameObject that
 * matches its aiType. If the lookup or type fails, it falls back to any existing factory component
 * and then to a basic one, and stores the result on the runner.
 */
using Belretec.Battle.AI.ReleaseRuleBasic;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public class AIBrainFactoryFactory
    {
        public AIBrainFactoryFactory()
        {
        }

        public static void InitAIParameter(long aiParameterId ,AIBrainRunner runner)
        {
            var factory = CreateFactory(aiParameterId, runner.gameObject);
            if (factory == null)
            {
                Debug.LogError("fallback default AI factory");
                // Reached only when CreateFactory returned null, which on every path happens
                // before any component is added.
                factory = runner.GetComponent<AIBrainFactoryBase>();
            }
            if (factory == null)
            {
                Debug.LogError("fallback default Basic AI factory");
				factory = runner.gameObject.GetOrAddComponent<BasicAIBrainFactory>();
            }

            RegisterFactory(runner, factory);
        }

        static void RegisterFactory(AIBrainRunner runner, AIBrainFactoryBase factory)
        {
			runner.brainFactory = factory;
        }

        static AIBrainFactoryBase CreateFactory(long aiParameterId, GameObject owner)
        {
            var aiParameter = AIParameterStorage.Instance.GetDataById(aiParameterId);

            // An empty lookup logs an error and returns null so the caller can fall back.
            if (aiParameter.IsEmpty)
            {
                Debug.LogError("not found aiParameter " + aiParameterId);
                return null;
            }

            AIBrainFactoryBase factory = null;

            // aiType 1 selects the basic factory and 2 the release-rule one. Any other value logs
            // an error and returns null without calling Init.
            switch (aiParameter.Value.aiType)
            {
                case 1:
                    factory = owner.gameObject.GetOrAddComponent<BasicAIBrainFactory>();
                    break;
                case 2:
					factory = owner.gameObject.GetOrAddComponent<ReleaseRuleBasicAIBrainFactory>();
                    break;
                default:
                    Debug.LogError("not found aiType " + aiParameter.Value.aiType);
                    return null;
            }

            // The record's own parameterId, not the id used for the lookup, configures the
            // factory.
            factory.Init(aiParameter.Value.parameterId);

            return factory;
        }
    }
}
