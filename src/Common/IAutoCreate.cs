namespace Belretec.Common
{
    /// <summary>
    /// Marks a SingletonMonoBehaviour that creates itself on a new GameObject in the requested
    /// scene when none is found there.
    /// </summary>
    public interface IAutoCreate
    {
    }
}
