using Belretec.Common;

namespace Belretec.Quest
{
    /// <summary>
    /// A marker for singletons scoped to the quest scene.
    /// </summary>
    public interface IQuestSingletonMonoBehaviour : ISingletonSceneObject
    {
    }
}
