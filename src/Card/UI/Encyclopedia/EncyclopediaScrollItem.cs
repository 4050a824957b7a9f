/*
 * Encyclopedia scroll item that adds no members to CardScrollItem.
 */
using Belretec.Common;
using Belretec.Common.UI.SavingScroll;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaScrollItem : CardScrollItem
    {
    }
}
