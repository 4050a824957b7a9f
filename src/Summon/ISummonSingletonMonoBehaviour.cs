using Belretec.Common;

namespace Belretec.Summon
{
    /// <summary>
    /// A marker for singletons scoped to the summon effect scene.
    /// </summary>
    public interface ISummonSingletonMonoBehaviour : ISingletonSceneObject
    {
    }
}
