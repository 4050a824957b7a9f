/*
 * Builds the marionette's visible captain body in two stages. LoadCaptainUnitBody returns an
 * enumerator that the caller must run as a coroutine; it stores the loaded body and then signals
 * onFinishLoading. InstantiateBody must follow. It clones that body, parents and scales the clone
 * under the marionette, adds a click collider, hides the weapon, configures the animator and hands
 * the clone to the receiver given at construction.
 */
using Belretec.CharacterBody;
using Belretec.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Elrezo;
using Belretec.Card;

namespace Belretec.Island.Marionettes {
  [Serializable]
  public class MarionetteBody : MarionetteParts {

    private Action<CaptainUnitBody> resistEventReceiver;
    private long cardId;
    private long weaponId;
    private CaptainUnitBody originalBody;
    private CaptainUnitBody instantiatedBody;

    public MarionetteBody(Marionette marionette, Action<CaptainUnitBody> resistEventReceiver) : base(marionette) {
      this.resistEventReceiver = resistEventReceiver;
    }

    /// <summary>
    /// Stays true after instantiation, when originalBody is cleared, because instantiatedBody is
    /// then set.
    /// </summary>
    public bool IsLoaded { get { return this.originalBody != null || this.instantiatedBody != null; } }

    public bool IsInstantiated { get { return this.instantiatedBody != null; } }

    public CaptainUnitBody InstantiatedBody { get { return this.instantiatedBody; } }

    public IEnumerator LoadCaptainUnitBody(long cardId, long weaponId, Action onFinishLoading) {
      this.cardId = cardId;
      this.weaponId = weaponId;
      // Nothing loads until the caller runs the returned enumerator; the callback fires once it
      // completes.
      return CaptainUnitBody.LoadUnitBodyCR(cardId, body => {
        this.originalBody = body;
        onFinishLoading.SafeCall();
      });
    }

    public void InstantiateBody() {
      if (!this.IsLoaded) {
        Debug.LogError("has not loaded captain unit body: " + this.cardId);
        return;
      }

      if (this.IsInstantiated) {
        Debug.LogWarning("has already instantiated: " + this.cardId);
        return;
      }

      this.instantiatedBody = UnityEngine.Object.Instantiate(this.originalBody);
      this.instantiatedBody.Init((int)this.weaponId);
      // Zeroing the position before a SetParent that keeps local values leaves the clone at the
      // marionette's local origin. It is then scaled uniformly by CaptainScale.
      this.SetCaptainUnitBodyTransform(this.instantiatedBody, this.Marionette.transform);
      // The responder on the chest receives the marionette's id, so a click resolves to this
      // marionette.
      this.SetCaptainUnitBodyCollider(this.instantiatedBody, this.MA.MarionetteId);
      this.instantiatedBody.VanishWeapon();
      this.SetAnimatorConfig(this.instantiatedBody);
      this.resistEventReceiver.Invoke(this.instantiatedBody);
      // The loaded source body is released; a second call returns early on the IsInstantiated
      // check.
      this.originalBody = null;
    }

    private void SetCaptainUnitBodyTransform(CaptainUnitBody body, Transform parent) {
      body.transform.transform.position = Vector3.zero;
      body.transform.SetParent(parent, false);
      body.transform.localScale = Vector3.one * MarionetteConstants.CaptainScale;
    }

    private void SetCaptainUnitBodyCollider(CaptainUnitBody body, long ownedCardId) {
      var chestGameObject = body.chest.gameObject;
      var boxCollider = chestGameObject.AddComponent<BoxCollider>();
      boxCollider.size = MarionetteConstants.ColliderSize;
      boxCollider.center = MarionetteConstants.ColliderCenter;

      var marionetteResponder = chestGameObject.AddComponent<MarionetteResponder>();
      marionetteResponder.Init(ownedCardId);
    }

    private void SetAnimatorConfig(CaptainUnitBody body) {
      var animator = body.GetComponent<Animator>();
      if (animator == null) {
        Debug.LogError("cannot find animator: " + this.cardId);
        return;
      }
      // With root motion off, the animations do not move the transform, so position stays under
      // code control. AlwaysAnimate keeps the animator updating while off screen.
      animator.applyRootMotion = false;
      animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
    }
  }

}
