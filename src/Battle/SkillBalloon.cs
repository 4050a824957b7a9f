/*
 * Opens a skill balloon through animator bools, and the block finishes when the animation raises
 * an event.
 */
using UnityEngine;
using Belretec.Common;

namespace Belretec.Battle {
  public class SkillBalloon : MonoBehaviour {
    private const string IsNormalSkillName = "IsNormalSkill";
    private const string EnableName = "Enable";

    public AnimatorHelper animatorHelper;

    public AnimationBlockLibrary.AnimationBlock OpenBallon(bool isNormalSkill) {
      return new AnimationBlockLibrary.SingleAnimation((callback) => {
        // The one-time listener is registered first. When the event fires it clears Enable, so a
        // later call can set it true again, and then completes the block.
        animatorHelper.AddAnimationEventOneTimeListener(() => {
          animatorHelper.animator.SetBool(EnableName, false);
          callback();
        });

        animatorHelper.animator.SetBool(IsNormalSkillName, isNormalSkill);
        animatorHelper.animator.SetBool(EnableName, true);
      });
    }
  }
}
