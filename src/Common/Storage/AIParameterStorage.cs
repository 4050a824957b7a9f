/*
 * Singleton cache of AIParameterData rows, using BaseStorage's id lookup and id-ordered loading
 * unchanged.
 */
namespace Belretec.Common.Storage
{
    public class AIParameterStorage : BaseStorage<AIParameterStorage, AIParameterData>
    {
    }
}
