/*
 * Plane part for the loading mark. Hiding the plane shows the mark and starts its animation,
 * unless a scene transition is under way. Showing the plane always hides the mark and stops its
 * Animator. The raycast, prepare and destroy steps do nothing.
 */
using UnityEngine;

using Belretec.Common;

namespace Belretec.Home
{
  public class PlaneParentLoadingMark : IPlaneParentUIParts
  {
    private LoadingMark loadingMark;

    public void Init(PlaneParentUIExternalObjects objects)
    {
      this.loadingMark = objects.LoadingMark;
    }

    public bool IsInited
    {
      get
      {
        // Always reports true, even before Init has taken the mark.
        return true;
      }
    }

    public void DisableRaycastEvent()
    {

    }

    public void CheckHide(PlaneUIParameter parameter)
    {
      // While a scene transition is in progress, the mark is left as it is.
      if (!SceneTransitionManager.Instance.IsTransitioning)
      {
        this.loadingMark.MarkAnimator.enabled = true;
        this.loadingMark.Show();
      }
    }

    public void Prepare(PlaneUIParameter parameter)
    {

    }

    public bool IsPrepared { get { return true; } }

    public void CheckShow(PlaneUIParameter parameter)
    {
      // The Animator is stopped together with the hide, so the hidden mark does not keep
      // animating.
      this.loadingMark.MarkAnimator.enabled = false;
      this.loadingMark.Hide();
    }

    public void EnableRaycastEvent(PlaneUIParameter parameter)
    {

    }

    public void DestroyParts()
    {

    }
  }
}
