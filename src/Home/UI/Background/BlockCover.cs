/*
 * Full-screen cover that blocks input through a GraphicCast. Taps reach it through a single-touch
 * trigger and run whatever click action was last set.
 */
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.UI.Extensions;
using System;

namespace Belretec.Home.UI.Background
{
  public class BlockCover : MonoBehaviour
  {
    [SerializeField]
    private GraphicCast colliderComponent;

    [SerializeField]
    private SingleTouchEventTrigger eventTrigger;
    private Action pointerClickAction;

    void Start()
    {
      // The listener is added in Start, so taps before Start do not reach the action.
      eventTrigger.PointerClick.AddListener(this.OnPointerClick);
    }

    public void SetEnabled(bool enabled)
    {
      // Toggles only the GraphicCast component. The GameObject and the trigger stay active.
      this.colliderComponent.enabled = enabled;
    }

    private void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
      pointerClickAction.SafeCall();
    }

    public void SetPointerClickAction(Action pointerClickAction)
    {
      // Setting the action replaces the previous one; passing null clears it.
      this.pointerClickAction = pointerClickAction;
    }
  }
}
