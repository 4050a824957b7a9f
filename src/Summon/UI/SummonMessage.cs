/*
 * Holds the fixed Japanese texts, units and title image path used by the summon screens, plus two
 * lookups that map a treasure type to its unit and to its display name.
 */
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Elrezo;

namespace Belretec.Summon.UI
{
    public class SummonMessage
    {
        public const string TitleImagePath = "Common/TitleBar/Summon";
        /// <summary>
        /// Format strings with numbered slots for callers to fill; the color tags are Unity rich
        /// text markup.
        /// </summary>
        public const string ConfirmSummon = "{0}を<color=#A53B03FF>{1}</color>{2}使用して\n召喚を{3}回行いますか？";
        public const string ShortageCount = "あと<color=#A53B03FF>{0}</color>{1}";
        public const string GemShortageWarning = "※ジェムの数が不足しています";
        public const string GoldShortageWarning = "※ゴールドが不足しています";
        public const string OwnCountPrefix = "所持";
        public const string GoldUnit = "G";
        public const string GemUnit = "個";
        public const string ItemUnit = "枚";
        public const string CostTypeGem = "ジェム";
        public const string CostTypeGold = "ゴールド";
        public const string CostTypeItem = "チケット";
        public const string BelretecServerCommunicationError = "サーバとの通信に失敗しました";

        /// <summary>
        /// Types other than Gem, Gold and Item, such as Ration, get an empty unit.
        /// </summary>
        public static string UnitOf(TreasureEnum treasureType)
        {
            switch (treasureType)
            {
                case TreasureEnum.Gem:
                    return GemUnit;
                case TreasureEnum.Gold:
                    return GoldUnit;
                case TreasureEnum.Item:
                    return ItemUnit;
            }
            return string.Empty;
        }

        public static string TreasureName(TreasureEnum treasureType, int itemType)
        {
            switch (treasureType)
            {
                case TreasureEnum.Gem: 
                    return CostTypeGem;
                case TreasureEnum.Gold:
                    return CostTypeGold;
                case TreasureEnum.Item:
                    // An item id missing from ItemStorage falls back to the generic ticket label;
                    // types other than Gem, Gold and Item get an empty name.
                    var itemData = ItemStorage.Instance.GetDataById(itemType);
                    if (itemData.IsEmpty)
                    {
                        return CostTypeItem;
                    }
                    return itemData.Get().name;
            }
            return string.Empty;
        }
    }
}
