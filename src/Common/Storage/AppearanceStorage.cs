/*
 * Singleton cache of AppearanceData rows with BaseStorage's default loading and id ordering.
 */
namespace Belretec.Common.Storage
{
    public class AppearanceStorage : BaseStorage<AppearanceStorage, AppearanceData>
    {
    }
}
