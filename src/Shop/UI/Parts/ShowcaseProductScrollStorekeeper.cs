using Belretec.Common.UI.SavingScroll;
using UnityEngine;

namespace Belretec.Shop.UI.Parts
{
    /// <summary>
    /// ショーケース商品リストスクロールビューの管理者。
    /// </summary>
    public class ShowcaseProductScrollStorekeeper : ScrollStorekeeper<ShowcaseProductScrollView, ShowcaseProductScrollItem>
    {
    }
}
