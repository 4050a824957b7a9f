/*
 * Carries the category to preselect when the summon entrance screen opens, with -1 meaning none
 * was given.
 */
namespace Belretec.Summon
{
    /// <summary>画面の遷移引数。</summary>
    public class SummonEntranceArg
    {
        /// <summary>
        /// 最初に選択される、召喚カテゴリのID。
        /// </summary>
        public long gachaCategoryId;

        public SummonEntranceArg(long categoryId)
        {
            this.gachaCategoryId = categoryId;
        }

        public static readonly long UnspecifiedCategoryId = -1;
    }
}
