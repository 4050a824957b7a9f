/*
 * Generic base for per-scene singletons in the summon area, tagged with the summon interface.
 */
using Belretec.Common;

namespace Belretec.Summon
{
    public class SummonSingletonMonoBehaviour<T> : OneSceneSingletonMonoBehaviour<T>, ISummonSingletonMonoBehaviour
        where T : SummonSingletonMonoBehaviour<T>
    {
    }
}
