/*
 * Empty CardButtonBuilder subclass, used as the type argument of CloseButtonResponder.
 */
using UnityEngine;

namespace Belretec.Card.UI.CloseButton
{
    public class CloseButtonBuilder : CardButtonBuilder
    {
    }
}
