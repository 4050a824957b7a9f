/*
 * PoseParameter labels how a pose plays: ground loop, ground no-loop, or aerial with a normalized
 * time window. MarionetteEvents turns numbered animation events into effects.
 */
using Belretec.CharacterBody;
using Belretec.Common;
using Elrezo;
using UnityEngine;
using System;
using UnityEngine.Assertions;

namespace Belretec.Island.Marionettes {
  public class PoseParameter {
    private PoseParameter(PoseType type) {
      this.Type = type;
    }

    private PoseParameter(float startNormalizedTime, float endNormalizedTime) {
      this.Type = PoseType.Aerial;
      this.StartNormalizedTime = startNormalizedTime;
      this.EndNormalizedTime = endNormalizedTime;
    }

    public PoseType Type { get; protected set; }
    public float StartNormalizedTime { get; protected set; }
    public float EndNormalizedTime { get; protected set; }

    /// <summary>
    /// The loop and no-loop parameters are shared instances. The constructors are private and the
    /// setters protected, so those instances can only be changed from within PoseParameter or a
    /// subclass.
    /// </summary>
    private static PoseParameter loopPose = new PoseParameter(PoseType.GroundLoop);

    public static PoseParameter LoopPose() {
      return loopPose;
    }

    private static PoseParameter noLoopPose = new PoseParameter(PoseType.GroundNoLoop);

    public static PoseParameter NoLoopPose() {
      return noLoopPose;
    }

    /// <summary>
    /// Each call builds a new aerial parameter, since its window varies.
    /// </summary>
    public static PoseParameter AerialPose(float startNormalizedTime, float endNormalizedTime) {
      return new PoseParameter(startNormalizedTime, endNormalizedTime);
    }

  }

  public static class MarionetteEvents
  {

    public static void DoEvent(IMarionetteAccessor ma, int eventNumer) {
      switch (eventNumer) {
        // Event 11001 loads and plays the landing sound effect at 0.1; any other number does
        // nothing.
        case 11001:
          IslandSoundRoot.Instance.PlaySELoadASync(IslandConstants.LandingSE, 0.1f);
          break;
      }
    }
  }
}
