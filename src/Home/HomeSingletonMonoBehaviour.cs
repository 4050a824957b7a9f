using Belretec.Common;

namespace Belretec.Home
{
  /// <summary>
  /// A marker for singletons scoped to the home scene.
  /// </summary>
  public interface IHomeSingletonMonoBehaviour : ISingletonSceneObject
  {
  }

  /// <summary>
  /// Base for singletons that live in the home scene; the type parameter is the subclass itself.
  /// </summary>
  public abstract class HomeSingletonMonoBehaviour<T> : OneSceneSingletonMonoBehaviour<T>, IHomeSingletonMonoBehaviour where T : HomeSingletonMonoBehaviour<T>
  {
  }
}
