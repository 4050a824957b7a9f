using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Card.UI.Evolution
{
    /// <see cref="OwnedCardScrollStorekeeper{TScrollView,TScrollItem}" />
    public class EvolutionScrollStorekeeper : OwnedCardScrollStorekeeper<EvolutionScrollView, EvolutionScrollItem>
    {
    }
}
