using Belretec.Common.Enum;

namespace Belretec.Shop.UI.Parts
{
    /// <summary>
    /// Told by ShowcaseCategoryButtons when a showcase category is selected.
    /// </summary>
    public interface IShowcaseCategoryButtonClick
    {
        void OnClickCategory(ShopShowCaseType categoryId);
    }
}
