/*
 * Computes the squared world distance between two landing spots, or null when either spot has no
 * world point. The second spot is only resolved once the first one has one.
 */
using Belretec.Card;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Island.Marionettes;
using Belretec.Mission;
using Elrezo;
using UnityEngine;

namespace Belretec.Island {
  public class MarionetteUtility {

    public static float? ComputeSquareDistance(LandingSpot spot1, LandingSpot spot2) {
      var worldPosition1OrNothing = spot1.GetWorldPointOfLandingSpot();
      if (!worldPosition1OrNothing.HasValue) {
        return null;
      }

      var worldPosition2OrNothing = spot2.GetWorldPointOfLandingSpot();
      if (!worldPosition2OrNothing.HasValue) {
        return null;
      }

      return (worldPosition1OrNothing.Value - worldPosition2OrNothing.Value).sqrMagnitude;
    }
  }

}
