/*
 * Storage whose Instance resolves a card's heroId to its heroine profile row.
 */
using Elrezo;

namespace Belretec.Common.Storage {

public class HeroStorage : BaseStorageWithSortingOrder<HeroStorage, HeroData> {

}
}
