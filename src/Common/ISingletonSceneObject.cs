namespace Belretec.Common
{
    /// <summary>
    /// Marks a singleton that belongs to one scene; OneSceneSingletonMonoBehaviourDictionary maps
    /// each marker interface to its scene.
    /// </summary>
    public interface ISingletonSceneObject
    {
    }

    /// <summary>
    /// Marks a singleton that lives in the IndependentSingletonMonoBehaviours scene.
    /// </summary>
    public interface IIndependentSingletonMonoBehaviour : ISingletonSceneObject
    {
    }
}
