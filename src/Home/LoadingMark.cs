/*
 * Loading-indicator part that exposes its Animator so the controller can pause the animation while
 * the mark is hidden.
 */
using UnityEngine;

namespace Belretec.Home
{
  public class LoadingMark : SimpleParts
  {
    [SerializeField]
    private Animator markAnimator;
    public Animator MarkAnimator
    {
      get { return markAnimator; }
    }
  }
}
