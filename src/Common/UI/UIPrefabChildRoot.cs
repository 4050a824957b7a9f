/*
 * Base for a state's child root. Back and close do nothing unless overridden, while home
 * transitions to the home UI for the scene this object is in.
 */
using Belretec.Home;
using UnityEngine;

namespace Belretec.Common.UI
{
    public class UIPrefabChildRoot : MonoBehaviour
    {
        public virtual void ClickBackButton()
        {
        }

        public virtual void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }

        public virtual void ClickCloseButton()
        {
        }
    }
}
