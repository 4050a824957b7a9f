using Belretec.Common.Enum;

namespace Belretec.Operation.UI
{
    /// <summary>
    /// A news category tab registered with NewsScrollView; told of every category change.
    /// </summary>
    public interface NewsCategorySelector
    {
        void OnCategoryChanged(NewsCategory newCategory);
    }
}
