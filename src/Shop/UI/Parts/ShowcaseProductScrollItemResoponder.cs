/*
 * Scroll responder type for showcase product items; it adds no members to ScrollItemResponder.
 */
using Belretec.Common.UI.SavingScroll;
using UnityEngine;

namespace Belretec.Shop.UI.Parts
{
    public class ShowcaseProductScrollItemResoponder : ScrollItemResponder<ShowcaseProductScrollItem>
    {
    }
}
