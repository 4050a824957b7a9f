/*
 * Marker interface and singleton base that tag island one-scene singletons without adding members.
 */
using Belretec.Common;

namespace Belretec.Island
{
    public interface IIslandSingletonMonoBehaviour : ISingletonSceneObject
    {
    }

    public class IslandSingletonMonoBehaviour<T> :
        OneSceneSingletonMonoBehaviour<T>, IIslandSingletonMonoBehaviour where T : IslandSingletonMonoBehaviour<T>
    {
    }
}
