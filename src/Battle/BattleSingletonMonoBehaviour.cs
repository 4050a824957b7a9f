/*
 * Base for battle singletons: a one-scene singleton that also implements
 * IBattleSingletonMonoBehaviour, with T being the deriving type itself.
 */
using Belretec.Common;

namespace Belretec.Battle
{
    public class BattleSingletonMonoBehaviour<T> : OneSceneSingletonMonoBehaviour<T>, IBattleSingletonMonoBehaviour
        where T : BattleSingletonMonoBehaviour<T>
    {
    }
}
