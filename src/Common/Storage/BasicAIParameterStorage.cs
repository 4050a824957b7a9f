/*
 * Singleton cache of BasicAIParameterData rows using BaseStorage's id lookup unchanged.
 */
namespace Belretec.Common.Storage
{
    public class BasicAIParameterStorage : BaseStorage<BasicAIParameterStorage, BasicAIParameterData>
    {
    }
}
