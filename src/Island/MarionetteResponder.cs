/*
 * Handles clicks on a marionette's collider: Init stores the marionette id, and each pointer click
 * passes that id to ClickMarionette on the island scene's current child.
 */
using Belretec.CharacterBody;
using Belretec.Common;
using System;
using UnityEngine;
using Belretec.Card;
using Random = UnityEngine.Random;

namespace Belretec.Island {
  public class MarionetteResponder : IslandEventResponder {
    private long marionetteId;

    protected override void DoStart() {
      this.singleTouchEventTrigger = this.gameObject.AddComponent<IslandEventTrigger>();
    }

    public void Init(long marionetteId) {
      this.marionetteId = marionetteId;
    }

    protected override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
      IslandSceneRoot.Instance.CurrentChild.ClickMarionette(this.marionetteId);
    }
  }

}
