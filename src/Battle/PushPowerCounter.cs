/*
 * Shows a tug-of-war counter that compares the player's and the opponent's push totals.
 * SetSelfNumber and SetOpponentNumber store each new total at once and return animation blocks
 * that update the text, the icon containers and the flag. Judge plays the outcome from the
 * difference between the totals, and Show and Hide wrap the appear and disappear animations. A
 * front marker slides along x by that difference: Update eases it every frame and UpdateSmallFront
 * snaps it. Reset clears both totals and snaps the front back to x = 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;


namespace Belretec.Battle {
  public class PushPowerCounter : MonoBehaviour {
    [SerializeField] AnimatorHelper animator;
    [SerializeField] Text selfNumber;
    [SerializeField] AnimatorHelper selfNumberAnimator;
    [SerializeField] Text opponentNumber;
    [SerializeField] AnimatorHelper opponentNumberAnimator;
    [SerializeField] AnimatorHelper flagAnimator;
    [SerializeField] PushPowerIconContainerSet selfContainer;
  	[SerializeField] PushPowerIconContainerSet opponentContainer;
    [SerializeField] Transform front;
    [SerializeField] float frontRange;
    [SerializeField] float frontMax;

    int selfValue;
    int opponentValue;

    /// <summary>
    /// Animator parameter and state hashes are computed once, so later calls avoid string lookups.
    /// </summary>
    static readonly int AppearID = Animator.StringToHash("appear");
    static readonly int DisappearID = Animator.StringToHash("disappear");
    static readonly int SelfMinusOpponentID = Animator.StringToHash("selfMinusOpponent");
    static readonly int JudgeID = Animator.StringToHash("judge");
    static readonly int WaitID = Animator.StringToHash("Wait");
    static readonly int DoneID = Animator.StringToHash("Done");
    static readonly int CountID = Animator.StringToHash("count");
    static readonly int SelfCountUpID = Animator.StringToHash("selfCountup");
    static readonly int OpponentCountUpID = Animator.StringToHash("opponentCountup");

    #region ライトボールの移動先
    /// <summary>
    /// Both light-ball destinations return the same front transform, so balls from either side fly
    /// to wherever the front currently is.
    /// </summary>
    public Transform SelfLightballDestination() {
      return front;
    }

    public Transform OpponentLightballDestination() {
      return front;
    }
    #endregion

    /// <summary>
    /// The block completes when the animator enters the Wait state after the appear trigger.
    /// </summary>
    public AnimationBlockLibrary.AnimationBlock Show() {
      return new AnimationBlockLibrary.SingleAnimation((callback) => {
        gameObject.SetActive(true);
        animator.animator.SetTrigger(AppearID);
        animator.AddStateEnterOneTimeListener(WaitID, callback);
      });
    }

    /// <summary>
    /// The main animator and both containers disappear in parallel, and the object is deactivated
    /// only after all three have finished.
    /// </summary>
    public AnimationBlockLibrary.AnimationBlock Hide() {
      var allAnimations = new AnimationBlockLibrary.SequentialAnimationCollection();
      var disappearAnimation = new AnimationBlockLibrary.ParallelAnimationCollection();
      allAnimations.Add(disappearAnimation);
      allAnimations.Add(() => {
        gameObject.SetActive(false);
      });

      disappearAnimation.Add((callback) => {
        // An inactive object's animator does not update and would never reach Done, so the
        // callback is called directly to keep the sequence from stalling.
        if (gameObject.activeInHierarchy) {
          animator.animator.SetTrigger(DisappearID);
          animator.AddStateEnterOneTimeListener(DoneID, callback);
        } else {
          callback();
        }
      });
      disappearAnimation.Add(selfContainer.Disappear());
      disappearAnimation.Add(opponentContainer.Disappear());

      return allAnimations;
    }

    public AnimationBlockLibrary.AnimationBlock Judge() {
      var judgeAnimation = new AnimationBlockLibrary.ParallelAnimationCollection();

      Action<Action> judgeAction = (Action callback) => {
        // The difference is read when the block executes, not when Judge is called, so totals set
        // in between are included.
        var selfMinusOpponent = selfValue - opponentValue;

        // A tie finishes at once without triggering any animation.
        if (selfMinusOpponent == 0) {
          callback();
        } else {
          animator.animator.SetInteger(SelfMinusOpponentID, selfMinusOpponent);
          animator.animator.SetTrigger(JudgeID);
          // containerへの指示
          selfContainer.Judge(selfMinusOpponent).Execute();
          opponentContainer.Judge(- selfMinusOpponent).Execute();
          // flagへの指示
          flagAnimator.animator.SetInteger(SelfMinusOpponentID, selfMinusOpponent);
          flagAnimator.animator.SetTrigger(JudgeID);
          // Completion waits only for the flag to reach Done; the main animator and the containers
          // are not awaited.
          flagAnimator.AddStateEnterOneTimeListener(DoneID, callback);
        }
      };

      judgeAnimation.Add(judgeAction);
      return judgeAnimation;
    }

    public void Reset() {
      selfValue = opponentValue = 0;
      selfContainer.Reset();
      opponentContainer.Reset();
      selfNumber.text = "0";
      opponentNumber.text = "0";
      UpdateSmallFront();
    }

    public AnimationBlockLibrary.AnimationBlock SetSelfNumber(int number) {
      // Only increases are animated; an equal or smaller number leaves selfValue unchanged and
      // returns the empty block.
      if (number <= selfValue) {
        return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
      }

      var animation = new AnimationBlockLibrary.ParallelAnimationCollection();
      // The total is stored before the animation runs, so Update starts moving the front right
      // away.
      selfValue = number;
      animation.Add(() => {
        selfNumber.text = selfValue.ToString();
        selfNumberAnimator.animator.SetTrigger(CountID);
      });
      animation.Add(selfContainer.SetCount(selfValue));
      animation.Add(() => {
        flagAnimator.animator.SetTrigger(SelfCountUpID);
      });

      return animation;
    }

    public AnimationBlockLibrary.AnimationBlock SetOpponentNumber(int number) {
      if (number <= opponentValue) {
        return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
      }

      var animation = new AnimationBlockLibrary.ParallelAnimationCollection();
      opponentValue = number;
      animation.Add(() => {
        opponentNumber.text = opponentValue.ToString();
        opponentNumberAnimator.animator.SetTrigger(CountID);
      });
      animation.Add(opponentContainer.SetCount(opponentValue));
      animation.Add(() => {
        flagAnimator.animator.SetTrigger(OpponentCountUpID);
      });

      return animation;
    }

    private void Update() {
      var nSelfMinusOpponent = selfValue - opponentValue;
      // With frontRange 10 and frontMax 30, self 2 against opponent 5 gives -(-3) * 10 = 30, which
      // is within the limit. A self lead of 5 gives -50, which is clamped to -30, so a self lead
      // pushes the front toward negative x.
      var moveValue = Mathf.Clamp(-nSelfMinusOpponent * frontRange, -frontMax, frontMax);
      var currentValue = front.localPosition.x;
      // Lerp with t = deltaTime * 5 covers about 8% of the remaining distance per frame at 60 fps,
      // so the front eases in rather than jumping.
      front.SetLocalPosX(Mathf.Lerp(currentValue, moveValue, Time.deltaTime * 5f));
    }

    /// <summary>
    /// Applies the same target as Update instantly, with no easing.
    /// </summary>
    public void UpdateSmallFront() {
      var nSelfMinusOpponent = selfValue - opponentValue;
      var moveValue = Mathf.Clamp(-nSelfMinusOpponent * frontRange, -frontMax, frontMax);
      front.SetLocalPosX(moveValue);
    }
  }
}
