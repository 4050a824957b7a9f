/*
 * Controls the marionette's yaw by rotating its transform about the world up axis. SetAngle and
 * SetRandomAngle snap at once. The TurnGradually overloads turn by at most one frame's turning
 * speed per call, so a caller must call them every frame until the facing settles. The float
 * overload invokes onFinish only on a call that finds the facing already within tolerance, which
 * is one call after the last rotating step. The landing-spot overload turns toward that spot's
 * world point and passes no callback.
 */
using Belretec.Common;
using System;
using UnityEngine;

namespace Belretec.Island.Marionettes {
  [Serializable]
  public class MarionetteAngle : MarionetteParts {

    public MarionetteAngle(Marionette marionette) : base(marionette) { }

    private float ToleranceAngleDegree { get { return MarionetteConstants.ToleranceAngleDegree; } }

    private float TurningSpeedAngleDegreePerFrame {
      get { return this.MA.Parameters.TurningSpeedAngleDegreePerFrame; }
    }

    public void SetAngle(float angleDegree) {
      this.Marionette.transform.rotation = Quaternion.Euler(0, angleDegree, 0);
    }

    public void SetRandomAngle() {
      this.SetAngle(UnityEngine.Random.Range(0f, 360f));
    }

    public void TurnToPlayerGradually(Action onFinish = null) {
      var cameraAngle = OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.CameraRotation.eulerAngles;
      this.TurnGradually(cameraAngle.y + 180, onFinish);
    }

    public void TurnGradually(float idealDirectionDegree, Action onFinish = null) {
      var currentDirectionDegree = this.Marionette.transform.rotation.eulerAngles.y;
      // Normalizes the target into [0, 360): -90 % 360 is -90, which becomes 270.
      var normDegreeIdealDirection = idealDirectionDegree % 360;
      if (normDegreeIdealDirection < 0)
        normDegreeIdealDirection += 360;

      var toleranceAngleDegree = this.ToleranceAngleDegree;
      // Wraps the signed difference into [-180, 180] so the turn takes the shorter way: target 10
      // with current 350 gives -340, which becomes +20.
      var differenceAngleDegree = (normDegreeIdealDirection - currentDirectionDegree) % 360;
      if (differenceAngleDegree < -180)
        differenceAngleDegree += 360;
      else if (differenceAngleDegree > 180)
        differenceAngleDegree -= 360;

      float turningAngle;
      if (Mathf.Abs(differenceAngleDegree) < toleranceAngleDegree) {
        onFinish.SafeCall();
        return;
      } else if (Mathf.Abs(differenceAngleDegree) < TurningSpeedAngleDegreePerFrame) {
        turningAngle = differenceAngleDegree;
      } else {
        // Clamps the step to one frame's speed: at 256 degrees per second and a deltaTime of 0.02,
        // each call turns 5.12 degrees toward the target.
        turningAngle = differenceAngleDegree > 0 ? TurningSpeedAngleDegreePerFrame : -TurningSpeedAngleDegreePerFrame;
      }

      this.Marionette.transform.Rotate(Vector3.up, turningAngle);
    }

    public void TurnGradually(LandingSpot destinationSpot) {
      var nextTargetPositionOrNothing = destinationSpot.GetWorldPointOfLandingSpot();
      if (!nextTargetPositionOrNothing.HasValue)
        return;

      var nextTargetPosition = nextTargetPositionOrNothing.Value;
      var currentPositionDifference = nextTargetPosition - this.MA.RealPosition.CurrentWorldPosition;
      // If the spot is within the position tolerance, the direction would be nearly undefined, so
      // no turn is made.
      if (currentPositionDifference.sqrMagnitude < MarionetteConstants.TolerancePositionSquareDifference)
        return;

      // Atan2(x, z) measures the yaw from +z toward +x, which matches Unity's rotation about Y. A
      // difference of (1, 0, 0) gives 90 degrees.
      var radFormat = Mathf.Atan2(currentPositionDifference.x, currentPositionDifference.z);
      var angleFormat = radFormat / Mathf.PI * 180;
      this.TurnGradually(angleFormat);
    }
  }


}
