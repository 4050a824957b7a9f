/*
 * Holds the marionette tuning values. These are a pose-playback table, factories that create a
 * demeanor per tile attribute and the chest collider dimensions. Everything is static except
 * blankWeaponMaterial, which belongs to the scene's singleton instance.
 */
using Belretec.Common;
using Belretec.CharacterBody;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Belretec.Island.Marionettes {

  public class MarionetteConstants : IslandSingletonMonoBehaviour<MarionetteConstants> {

    public const CaptainUnitBody.Pose DefaultPose = CaptainUnitBody.Pose.IdleOnIsland;

    public const float RequisiteDistance = 1.0f;

    /// <summary>
    /// Applied as a uniform localScale to each instantiated captain body, so collider sizes defined
    /// on the body shrink by the same factor.
    /// </summary>
    public const float CaptainScale = 0.1875f;

    public const float MinimumInvisibleTimeSeconds = 1.0f;

    /// <summary>
    /// Facing counts as reached once the wrapped yaw difference is below this many degrees.
    /// </summary>
    public const float ToleranceAngleDegree = 1.0f;

    /// <summary>
    /// Squared because it is compared with sqrMagnitude. 0.03125 units squared is 0.0009765625.
    /// </summary>
    public const float TolerancePositionSquareDifference = 0.03125f * 0.03125f;

    public const float MinimumIdlingTimeSeconds = 0.50f;

    public const float MinimumRunningTimeSecondsByRunningAccident = 1.0f;

    /// <summary>
    /// A percentage on a 0–100 scale.
    /// </summary>
    public const int RunningAccidentProbabilityPercent = 50;

    public const float NecessarySecondsForRunningAccidentInertia = 0.75f;

    /// <summary>
    /// Tells how each pose plays. Loop poses hold until replaced, no-loop poses run once, and
    /// JumpOnIsland is aerial between normalized times 0.3 and 0.7, the same window
    /// MarionettePose.AerialPoses uses for "Jump on island". A pose missing here has no entry, so a
    /// Dictionary indexer lookup would throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<CaptainUnitBody.Pose, PoseParameter> PoseParameters =
        new Dictionary<CaptainUnitBody.Pose, PoseParameter>() {
          { CaptainUnitBody.Pose.Gaze,                     PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.IdleOnIsland,             PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.StandOnOneLeg,            PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.LookAround,               PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.PrayAsStand,              PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.PrayAsStandLoop,          PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.PrayAsStandEnd,           PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.PrayAsFallOnOneKnee,      PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.PrayAsFallOnOneKneeLoop,  PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.PrayAsFallOnOneKneeEnd,   PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.PrayAsFallOnBothKnees,    PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.PrayAsFallOnBothKneesLoop,PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.PrayAsFallOnBothKneesEnd, PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.RunOnIsland,              PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.Stumble,                  PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.Stagger,                  PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.WalkOnIsland,             PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.WaveHandLeft,             PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.WaveHandRight,            PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.WaveHandBig,              PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.ArmsFolded,               PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.JumpOnIsland,             PoseParameter.AerialPose(0.3f, 0.7f) },
          { CaptainUnitBody.Pose.Slip,                     PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.SlipLying,                PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.SlipRise,                 PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.Tumble,                   PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.TumbleLying,              PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.TumbleRise,               PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.SurpriseJump,             PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.SurpriseLittle,           PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.SurpriseVery,             PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.FallToBottom,             PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.WaitForFalling,           PoseParameter.LoopPose() },
          { CaptainUnitBody.Pose.FallToGround,             PoseParameter.NoLoopPose() },
          { CaptainUnitBody.Pose.Attack,                   PoseParameter.NoLoopPose() },
    };
    

    /// <summary>
    /// A factory, not an instance, so each invocation yields a new Appeal and no demeanor state is
    /// shared between marionettes.
    /// </summary>
    public static readonly Func<IMarionetteDemeanor> DefaultAttributeDemeanor = () => new Appeal();

    /// <summary>
    /// Maps a tile attribute to a factory. Each lookup followed by an invocation creates a new
    /// demeanor object.
    /// </summary>
    public static readonly Dictionary<TileNodeAttribute, Func<IMarionetteDemeanor>> AttributeDemeanorPairs
        = new Dictionary<TileNodeAttribute, Func<IMarionetteDemeanor>> {
          { TileNodeAttribute.L,       () => new LookAround() },
          { TileNodeAttribute.ALT_RY,  () => new Training() },
          { TileNodeAttribute.ALT_LTR, () => new RitualOnTemple() },
    };

    /// <summary>
    /// A box in the chest bone's local units. It is scaled with the body, so its world size also
    /// shrinks by CaptainScale.
    /// </summary>
    public static readonly Vector3 ColliderSize = new Vector3(5.0f, 7.0f, 5.0f);

    public static readonly Vector3 ColliderCenter = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Unlike the static members, this is an instance field, so it is read through the singleton
    /// instance.
    /// </summary>
    public Material blankWeaponMaterial;

  }
}
