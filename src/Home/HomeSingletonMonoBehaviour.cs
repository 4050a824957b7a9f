using Belretec.Common;
using Belretec.Utility;

namespace Belretec.Home
{
  /// <summary>
  /// Base for singletons that live in the home scene; the type parameter is the subclass itself.
  /// </summary>
  public abstract class HomeSingletonMonoBehaviour<T> : OneSceneSingletonMonoBehaviour<T>, IHomeSingletonMonoBehaviour where T : HomeSingletonMonoBehaviour<T>
  {
  }
}
