using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Card.UI.Composition
{
    /// <summary>
    /// The composition screen's states, as the root and the select manager name them: no solvent
    /// chosen yet, or a solvent chosen and its materials being picked on the bench.
    /// </summary>
    public static class CompositionRootState
    {
        public const int NoSet = 1;
        public const int Editing = 2;
    }

    /// <summary>
    /// A state of the composition screen.
    /// </summary>
    public abstract class CompositionChildRoot : CardUIPrefabChildRoot
    {
        /// <summary>
        /// Called when the root enters this state.
        /// </summary>
        public virtual void OnStateChange()
        {
        }

        /// <summary>
        /// Called when the screen's animator moves to another state.
        /// </summary>
        public virtual void OnAnimationStateChanged(AnimatorStateInfo animatorState)
        {
        }
    }

    /// <summary>
    /// No solvent chosen: the material selector is closed.
    /// </summary>
    public class CompositionNormalState : CompositionChildRoot
    {
        public override void OnStateChange()
        {
            CompositionRoot.Instance.compositionAnimator.SetBool(CompositionRoot.AnimatorKeyBenchSelect, false);
        }
    }

    /// <summary>
    /// A solvent chosen: the material selector is open, and back lets go of the solvent.
    /// </summary>
    public class CompositionBenchSelectState : CompositionChildRoot
    {
        public override void OnStateChange()
        {
            CompositionRoot.Instance.compositionAnimator.SetBool(CompositionRoot.AnimatorKeyBenchSelect, true);
        }

        public override void ClickBackButton()
        {
            CompositionRoot.Instance.selectionManager.SetSolvent(null);
        }
    }
}
