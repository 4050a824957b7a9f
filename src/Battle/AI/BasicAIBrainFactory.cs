/*
 * Holds tunable AI parameters as serialized fields, optionally overwrites them from a stored
 * parameter record, and builds a BasicAIBrain whose stages are constructed with those values. Init
 * has to run before CreateAIBrain for stored values to reach a brain, and each CreateAIBrain call
 * builds a new brain with new stage instances.
 */
using Belretec.Common.Storage;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belretec.Battle.AI
{
    public class BasicAIBrainFactory : AIBrainFactoryBase
    {
        public bool ignoreOpponentAction;

        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the older, misspelled field
        /// name.
        /// </summary>
        [FormerlySerializedAs("energiticHealthRatio")] public float energeticHealthRatio = 0.5f;

        public int targetFrontLine;

        public float skillWeight = 1.2f;

        public float passiveWeight = 0.8f;

        public int quitOperationCount = 12;

        public int maxOperationCount = 20;

        /// <summary>
        /// Looks up a parameter record by id and copies it into the fields. Permill values are
        /// divided by 1000, for example 500 becomes 0.5 and 1200 becomes 1.2.
        /// </summary>
        public override void Init(long parameterId)
        {
            var basicAIParameterData = BasicAIParameterStorage.Instance.GetDataById(parameterId);

            // With no record found, it logs and returns, leaving every field at its current
            // serialized or default value.
            if (basicAIParameterData.IsEmpty)
            {
                Debug.LogError("not found BasicAIParameter: " + parameterId);
                return;
            }

            energeticHealthRatio = basicAIParameterData.Value.energeticHealthRatioPermill / 1000.0f;
            skillWeight = basicAIParameterData.Value.skillWeightPermill / 1000.0f;
            passiveWeight = basicAIParameterData.Value.passiveWeightPermill / 1000.0f;
            ignoreOpponentAction = basicAIParameterData.Value.ignoreOpponentAction;
            targetFrontLine = basicAIParameterData.Value.targetFrontLine;
            quitOperationCount = basicAIParameterData.Value.quitOperationCount;
            maxOperationCount = basicAIParameterData.Value.maxOperationCount;
        }

        /// <summary>
        /// The values are passed by value into the stage constructors, so later changes to these
        /// fields do not affect brains already created.
        /// </summary>
        public override IAIBrain CreateAIBrain()
        {
            var captainAimSelector = new BasicCaptainAimSelector(energeticHealthRatio);
            var positionScoreWeightCalculator = new BasicPositionScoreWeightCalculator(skillWeight, passiveWeight, ignoreOpponentAction);
            var captainPositionSelector = new BasicCaptainPositionSelector(positionScoreWeightCalculator, targetFrontLine);
            var operationAimSelector = new BasicOperationAimSelector();
            var operationMaker = new BasicOperationMaker(quitOperationCount, maxOperationCount);
            var brain = new BasicAIBrain(captainAimSelector, captainPositionSelector, operationAimSelector, operationMaker);

            return brain;
        }
    }
}
