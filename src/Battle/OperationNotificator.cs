/*
 * Plays an operation-begin or operation-end banner and then runs a callback. Each method shows
 * only its own root, triggers the named animation, and hides that root again before invoking the
 * callback when the animation block finishes.
 */
using Belretec.Common;
using System;
using UnityEngine;

namespace Belretec.Battle {
  public class OperationNotificator : MonoBehaviour {
    [SerializeField] protected AnimatorHelper animator;
    [SerializeField] protected GameObject operationBeginRoot;
    [SerializeField] protected GameObject operationEndRoot;

    static readonly string OperationBeginAnimName = "OperationBegin";
    static readonly string OperationEndAnimName = "OperationEnd";

    public void PerformOperationBegin(Action callback) {
      operationBeginRoot.SetActive(true);
      operationEndRoot.SetActive(false);

      // The root is hidden before the callback runs, so the callback already sees the banner gone.
      animator.PlayAnimationWithTrigger(OperationBeginAnimName).Execute(() => {
        operationBeginRoot.SetActive(false);
        callback.SafeCall();
      });
    }

    /// <summary>
    /// Mirrors PerformOperationBegin for the end banner; starting it while the begin banner plays
    /// switches the roots at once.
    /// </summary>
    public void PerformOperationStop(Action callback) {
      operationBeginRoot.SetActive(false);
      operationEndRoot.SetActive(true);

      animator.PlayAnimationWithTrigger(OperationEndAnimName).Execute(() => {
        operationEndRoot.SetActive(false);
        callback.SafeCall();
      });
    }
  }
}
