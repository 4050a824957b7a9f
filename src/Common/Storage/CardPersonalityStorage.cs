/*
 * Singleton cache of card-personality links with BaseStorage's default behaviour.
 */
namespace Belretec.Common.Storage
{
    public class CardPersonalityStorage : BaseStorage<CardPersonalityStorage, CardPersonalityData>
    {
    }
}
