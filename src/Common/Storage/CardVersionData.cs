/*
 * A card version row that stores only its name beyond the base fields.
 */
using Belretec.Card;
using Elrezo;

namespace Belretec.Common.Storage {
public class CardVersionData : BaseStorageDataWithSortingOrder {

    public string name;                            // バージョン名

}
}
