/*
 * Singleton cache of these AI parameter rows with default BaseStorage behaviour.
 */
namespace Belretec.Common.Storage
{
    public class ReleaseRuleBasicAIParameterStorage : BaseStorage<ReleaseRuleBasicAIParameterStorage, ReleaseRuleBasicAIParameterData>
    {
    }
}
