/*
 * Movement tuning for a marionette. It maps each moving pattern to its animation pose and derives
 * per-frame speeds from fixed per-second rates.
 */
using Belretec.Card;
using Belretec.CharacterBody;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island.Marionettes {
  [Serializable]
  public class MarionetteParameters : MarionetteParts {

    public Dictionary<MovingPattern, CaptainUnitBody.Pose> Poses = new Dictionary<MovingPattern, CaptainUnitBody.Pose> {
      { MovingPattern.Walk, CaptainUnitBody.Pose.WalkOnIsland },
      { MovingPattern.Run, CaptainUnitBody.Pose.RunOnIsland},
      { MovingPattern.Jump, CaptainUnitBody.Pose.JumpOnIsland},
    };

    public MarionetteParameters(Marionette marionette) :base(marionette){}
    
    public float TurningSpeedAngleDegreePerSecond { get { return 256; } }

    /// <summary>
    /// Scales by Time.deltaTime, so it is only meaningful within a frame update: 256 at a deltaTime
    /// of 1/60 is about 4.27 degrees.
    /// </summary>
    public float TurningSpeedAngleDegreePerFrame { get { return this.TurningSpeedAngleDegreePerSecond * Time.deltaTime; } }

    /// <summary>
    /// Twice the walking speed, which gives 2 units per second.
    /// </summary>
    public float RunningSpeedPerSecond { get { return this.WalkingSpeedPerSecond * 2; } }

    public float RunningSpeedPerFrame { get { return this.RunningSpeedPerSecond * Time.deltaTime; } }

    public float WalkingSpeedPerSecond { get { return 1f; } }

    public float WalkingSpeedPerFrame { get { return this.WalkingSpeedPerSecond * Time.deltaTime; } }
  }


}
