namespace Belretec.Battle
{
    /// <summary>
    /// Marks a one-scene singleton that belongs to the Battle scene
    /// (OneSceneSingletonMonoBehaviourDictionary).
    /// </summary>
    public interface IBattleSingletonMonoBehaviour
    {
    }
}
