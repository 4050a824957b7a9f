/*
 * Scroll item type for the showcase product list; it adds no members to ScrollItem.
 */
using Belretec.Common.UI.SavingScroll;
using UnityEngine;

namespace Belretec.Shop.UI.Parts
{
    public class ShowcaseProductScrollItem : ScrollItem
    {
    }
}
