/*
 * Storage whose Instance CardData uses to resolve cardVersionId to a version row.
 */
using Elrezo;

namespace Belretec.Common.Storage {

public class CardVersionStorage : BaseStorageWithSortingOrder<CardVersionStorage, CardVersionData> {

}
}
