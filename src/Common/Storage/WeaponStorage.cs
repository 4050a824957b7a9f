/*
 * Storage whose Instance resolves a card's weaponId to its weapon row.
 */
using Elrezo;

namespace Belretec.Common.Storage {

public class WeaponStorage : BaseStorageWithSortingOrder<WeaponStorage, WeaponData> {

}
}
