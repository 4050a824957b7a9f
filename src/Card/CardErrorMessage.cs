/*
 * Builds English error texts for failed card-related lookups. Each method is static and joins a
 * fixed prefix with the given id, so callers need no instance. Because long concatenation keeps
 * the sign, a negative id appears as written.
 */
namespace Belretec.Card
{
    /// <summary>
    /// カード系のエラーメッセージ
    /// </summary>
    public class CardErrorMessage
    {
        /// <summary>
        /// For example, CannotFindCardData(42) returns "cannot find card data: card id 42".
        /// </summary>
        public static string CannotFindCardData(long cardId)
        {
            return "cannot find card data: card id " + cardId;
        }

        public static string CannotFindHeroData(long heroId)
        {
            return "cannot find hero data: hero id " + heroId;
        }

        public static string CannotFindSchoolData(long schoolId)
        {
            return "cannot find school data: school id " + schoolId;
        }

        public static string CannotFindMainSkillData(long mainSkillId)
        {
            return "cannot find main skill data: main skill id " + mainSkillId;
        }

        public static string CannotFindPassiveSkillData(long passiveSkillId)
        {
            return "cannot find passive skill data: passive skill id " + passiveSkillId;
        }

        public static string CannotFindWeaponData(long weaponId)
        {
            return "cannot find weapon data: weapon id " + weaponId;
        }

        public static string CannotFindRarityData(long rarityId)
        {
            return "cannot find rarity data: rarity id " + rarityId;
        }

        public static string CannotFindOwnedCardInfo(long ownedCardId)
        {
            return "cannot find owned card info: owned card id " + ownedCardId;
        }

        public static string CannotFindColorData(long colorId)
        {
            return "cannot find color data: color id " + colorId;
        }

        public static string CannotFindSortKeyData(long sortKeyId)
        {
            return "cannot find sort key data: card id " + sortKeyId;
        }

        public static string CannotFindDeckInfo(long deckId)
        {
            return "cannot find deck info: deck id " + deckId;
        }

        /// <summary>
        /// The only method that takes no id. It always returns the same fixed text.
        /// </summary>
        public static string CompositeOnBadCondition()
        {
            return "composition requirement is not satisfied";
        }

    }
}
