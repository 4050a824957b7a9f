/*
 * Singleton cache of these color pairs, looked up by id through BaseStorage.
 */
namespace Belretec.Common.Storage
{
    public class CutinExplanationColorStorage : BaseStorage<CutinExplanationColorStorage, CutinExplanationColorData>
    {
    }
}
