/*
 * Record of AI tuning values read by id through BaseStorage: integer weights, push-power kill
 * settings, operation and combo counts, target rows for sword, spear and bow with an attenuation
 * and weight, and a flag for ignoring opponent action.
 */
namespace Belretec.Common.Storage
{
    public class ReleaseRuleBasicAIParameterData : BaseStorageData
    {
        public int energeticHealthRatioPermill;
        public int skillWeightPermill;
        public int passiveWeightPermill;
        public bool ignoreOpponentAction;
        public int pushPowerKillCaptainWeightPermill;
        public int pushPowerKillableHealthPerAttack;
        public int quitOperationCount;
        public int maxOperationCount;
        public int targetComboCount;
        public int pushPowerWeightPermill;
        public int targetRowSword;
        public int targetRowSpear;
        public int targetRowBow;
        public int targetRowAttenuationPermill;
        public int targetRowWeightPermill;
    }
}
