/*
 * Empty subclass of CardScrollView that gives the encyclopedia its own view type.
 */
using UnityEngine;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaScrollView : CardScrollView
    {
    }
}
