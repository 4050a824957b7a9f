/*
 * One gem slot on a league plate; LeaguePlate sets its Add or Remove state while building, and
 * GetAnimation turns that state into a triggered animation.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.User
{
	public class LeaguePlateGem : MonoBehaviour
	{
		private static readonly string AddAnimationName = "Add";
		private static readonly string RemoveAnimationName = "Remove";

		[SerializeField] private Image gem;
		[SerializeField] private Image gemBase;
		[SerializeField] private AnimatorHelper animator;

		private LeaguePlateGemState state;
		
		public LeaguePlateGemState State
		{
			set { state = value; }
		}
    
		public void SetEnabled(bool isEnabled) => gem.gameObject.SetActive(isEnabled);

		public AnimationBlockLibrary.AnimationBlock GetAnimation()
		{
			if (state == LeaguePlateGemState.Add)
			{
				return Animation(
					AddAnimationName,
					() => SetEnabled(true));
			}
			else if (state == LeaguePlateGemState.Remove)
			{
				return Animation(RemoveAnimationName);
			}

			// Gems in any other state get an empty animation.
			return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
		}

		private AnimationBlockLibrary.AnimationBlock Animation(string animationName, System.Action action = null)
		{
			var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
			seq.Add(animator.PlayAnimationWithTrigger(animationName));
			// The listener is registered when GetAnimation is called, not when the sequence runs;
			// for Add it shows the gem as the animator enters that state.
			animator.AddStateEnterOneTimeListener(animationName, () => action.SafeCall());
			return seq;
		}
	}
}
