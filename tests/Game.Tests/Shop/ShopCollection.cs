using Xunit;

namespace Game.Tests.Shop
{
    /// <summary>The caches these tests set are process-wide, so the tests run one at a time.</summary>
    [CollectionDefinition("Shop caches", DisableParallelization = true)]
    public class ShopCacheCollection
    {
    }
}
