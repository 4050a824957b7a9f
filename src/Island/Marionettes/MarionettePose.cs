/*
 * Serializes animator pose changes on the instantiated body. OrderPose marks a change in progress
 * and registers a listener for when the current animator state exits. Requests made in the
 * meantime go to a single reservation slot that the listener replays. Asking again for a
 * non-looping pose that is already current first switches to idle, so the animation restarts.
 * AerialRatio reports jump progress from the animator state, cached for each Time.time.
 */
using Belretec.CharacterBody;
using Belretec.Common;
using System;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.Marionettes {
  [Serializable]
  public class MarionettePose : MarionetteParts {

    private const CaptainUnitBody.Pose PoseToReset = CaptainUnitBody.Pose.IdleOnIsland;

    private Option<AerialRatio> aerialRatio = Option<AerialRatio>.None();
    private bool isPoseChanging;
    private bool isPoseReserved;
    private float? reservedSetTime;
    private CaptainUnitBody.Pose reservedPose;
    private Action reservedActionOnPoseFinish;
    private float judgedTimeAerial;
    public static readonly Dictionary<string, AerialPose> AerialPoses =
      new Dictionary<string, AerialPose> { { "Jump on island", new AerialPose(0.3f, 0.7f) } };

    public MarionettePose(Marionette marionette) : base(marionette) { }

    protected CaptainUnitBody Body { get { return MA.Body.InstantiatedBody; } }

    public float SetTime { get; private set; }

    /// <summary>
    /// Returns the request time at once, but the SetTime property is only updated to it when the
    /// state exit fires, so SetTime can lag.
    /// </summary>
    public float SetPose(CaptainUnitBody.Pose pose, Action onPoseFinish = null) {
      var setTime = Time.realtimeSinceStartup;
      this.SetPose(pose, onPoseFinish, setTime);
      return setTime;
    }

    private void SetPose(CaptainUnitBody.Pose pose, Action onPoseFinish, float? setTime) {
      // There is one reservation slot: a newer request replaces a pending one, and the replaced
      // callback is never called.
      if (this.isPoseChanging) {
        this.ReservePose(pose, onPoseFinish, setTime);
        return;
      }

      // For example, if Stumble is current, a request for Stumble reserves it and orders idle.
      // When that state exits, Stumble is replayed, and since the current pose is now idle it is
      // ordered directly.
      if (this.NeedToResetPose(pose)) {
        this.ReservePose(pose, onPoseFinish, setTime);
        // The idle step passes no setTime, so it leaves SetTime unchanged.
        this.OrderPose(PoseToReset, null, null);
      } else {
        this.OrderPose(pose, onPoseFinish, setTime);
      }
    }

    private void ReservePose(CaptainUnitBody.Pose pose, Action onPoseFinish, float? setTime) {
      this.isPoseReserved = true;
      this.reservedPose = pose;
      this.reservedActionOnPoseFinish = onPoseFinish;
      this.reservedSetTime = setTime;
    }

    private int GetCurrentAnimationStateHsh() {
      return this.Body.bodyAnimator.animator
        .GetCurrentAnimatorStateInfo(0).shortNameHash;
    }

    private void OrderPose(CaptainUnitBody.Pose pose, Action onPoseFinish, float? setTime) {
      this.Body.CurrentPose = pose;
      this.Body.UpdatePose();
      this.ResetGenericTrigger();
      this.isPoseChanging = true;

      // Keys on the state the animator reports now. Its exit ends the change and applies any
      // reserved pose through SetPose again.
      this.Body.bodyAnimator.AddStateExitOneTimeListener(GetCurrentAnimationStateHsh(), () => {
        if (setTime.HasValue)
          this.SetTime = setTime.Value;
        
        this.isPoseChanging = false;
        if (this.isPoseReserved) {
          this.isPoseReserved = false;
          this.SetPose(this.reservedPose, this.reservedActionOnPoseFinish, this.reservedSetTime);
        }
      });

      if (onPoseFinish != null) {
        // Waits for the pose to reach its final state before arming the finish listener, so
        // onPoseFinish refers to this pose's run.
        this.Body.AddPoseInFinalStateOneTimeListener(pose, () => {
          this.Body.AddPoseFinishOneTimeListener(onPoseFinish);
        });
      }
    }

    /// <summary>
    /// Looping is judged from the live animator state, not from the pose table.
    /// </summary>
    private bool NeedToResetPose(CaptainUnitBody.Pose pose) {
      if (this.Body.CurrentPose != pose)
        return false;

      var stateInfo = this.GetCurrentAnimatorStateInfo();
      if (stateInfo.loop)
        return false;

      return true;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo() {
      return this.Body.bodyAnimator.animator.GetCurrentAnimatorStateInfo(0);
    }

    public void SetGenericTrigger() {
      this.Body.FireGenericTrigger();
    }

    private void ResetGenericTrigger() {
      this.Body.ResetGenericTrigger();
    }

    public bool IsAerial { get { return this.AerialRatio.Map(r => r.IsAerial).GetOrElse(false); } }

    public Option<AerialRatio> AerialRatio {
      get {
        // Computed at most once per Time.time; later reads in the same frame get the stored value.
        if(this.judgedTimeAerial == Time.time) {
          return this.aerialRatio;
        } else {
          this.judgedTimeAerial = Time.time;
        } 
        var stateInfo = this.GetCurrentAnimatorStateInfo();
        // States are matched by name, so an entry key must equal the animator state's name.
        foreach (var pair in MarionettePose.AerialPoses) {
          if (!stateInfo.IsName(pair.Key))
            continue;

          var normalizedTime = stateInfo.normalizedTime;
          this.aerialRatio = Option<AerialRatio>.Some(pair.Value.GetAerialRatio(normalizedTime));

          return this.aerialRatio;
        }

        this.aerialRatio = Option<AerialRatio>.None();

        return this.aerialRatio;
      }
    }

    public class AerialPose {
      public AerialPose(float begin, float end) {
        this.NormalizedTimeBegin = begin;
        this.NormalizedTimeEnd = end;
      }

      public float NormalizedTimeBegin { get; private set; }

      public float NormalizedTimeEnd { get; private set; }
      
      public AerialRatio GetAerialRatio(float normalizedTime) {
        // Maps the window onto 0–1. With 0.3–0.7, a normalizedTime of 0.5 gives 0.5, 0.2 gives
        // -0.25 (before) and 0.8 gives 1.25 (after).
        var ratio = (normalizedTime - this.NormalizedTimeBegin) / (this.NormalizedTimeEnd - this.NormalizedTimeBegin);
        return new AerialRatio(ratio);
      }
    }
  }

  public class AerialRatio {
    public AerialRatio(float ratio) {
      this.Ratio = ratio;
    }

    public float Ratio { get; private set; }

    /// <summary>
    /// Inclusive at both ends: ratios of exactly 0 and 1 count as aerial.
    /// </summary>
    public bool IsAerial { get { return !this.IsBeforeAerial && !this.IsAfterAerial; } }

    public bool IsBeforeAerial { get { return this.Ratio < 0; } }

    public bool IsAfterAerial { get { return this.Ratio > 1; } }
  }
}
