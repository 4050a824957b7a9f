using UnityEngine;
using Belretec.Common.UI.Input;

namespace Belretec.MyPage {
    /// <summary>
    /// A marker subclass with no behavior of its own.
    /// </summary>
    public class SelectButton : ButtonEventTrigger {
    }
}
