/*
 * Storage whose Instance resolves a card's schoolId to its school row.
 */
using Elrezo;

namespace Belretec.Common.Storage {

public class SchoolStorage : BaseStorageWithSortingOrder<SchoolStorage, SchoolData> {

}
}
