/*
 * Reports the deck-editor plane as open when the animator's base layer is in either the normal or
 * favorite open state.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Home;
    using UnityEngine;

    public class DeckEditorPlaneUISwitch : PlaneUISwitch
    {
        private const string OpenStateName = "Open";
        private const string OpenFavoriteStateName = "OpenFavorite";

        public override bool IsOpenedState()
        {
            // Layer 0 is the animator's base layer; any other layer is ignored.
            AnimatorStateInfo currentAnimatorStateInfo = this.Animator.GetCurrentAnimatorStateInfo(0);
            return (currentAnimatorStateInfo.IsName("Open") || currentAnimatorStateInfo.IsName("OpenFavorite"));
        }
    }
}
