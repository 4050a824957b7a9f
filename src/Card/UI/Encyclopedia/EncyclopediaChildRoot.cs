/*
 * Empty base class for encyclopedia state components, such as EncyclopediaNormalState.
 */
using Belretec.Common.UI;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaChildRoot : CardUIPrefabChildRoot
    {
    }
}
