/*
 * Maps each card-defined result motion (win, lose, draw, level-up, clap) to the captain body pose
 * that plays it, using five static lookup tables shared across the result scene. A motion missing
 * from its table has no pose, and an indexer lookup with such a key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Belretec.CharacterBody;

namespace Belretec.Battle
{
    /// <summary>
    /// ResultSceneで扱うキャプテンモーションと表情の紐付けを管理するクラス.
    /// </summary>
    public static class BattleResultMotionSetting
    {
        /// <summary>
        /// Each win motion maps to the Begin entry of its pose. readonly fixes only the reference,
        /// so entries can still be added or removed at runtime.
        /// </summary>
        public static readonly Dictionary<Card.WinMotion, CaptainUnitBody.Pose> winPoseDict = new Dictionary<Card.WinMotion, CaptainUnitBody.Pose>
        {
            {Card.WinMotion.FistBump, CaptainUnitBody.Pose.FistBumpBegin},
            {Card.WinMotion.Boast, CaptainUnitBody.Pose.BoastBegin},
            {Card.WinMotion.Spin, CaptainUnitBody.Pose.SpinBegin},
            {Card.WinMotion.Dust, CaptainUnitBody.Pose.DustBegin},
            {Card.WinMotion.Bow, CaptainUnitBody.Pose.BowBegin},
        };

        /// <summary>
        /// Frustrate maps to FrustratedBegin, the one pair whose names differ, so keep this pairing
        /// if either enum is renamed.
        /// </summary>
        public static readonly Dictionary<Card.LoseMotion, CaptainUnitBody.Pose> losePoseDict = new Dictionary<Card.LoseMotion, CaptainUnitBody.Pose>
        {
            {Card.LoseMotion.Cry, CaptainUnitBody.Pose.CryBegin},
            {Card.LoseMotion.Frustrate, CaptainUnitBody.Pose.FrustratedBegin},
            {Card.LoseMotion.Sulk, CaptainUnitBody.Pose.SulkBegin},
            {Card.LoseMotion.Depressed, CaptainUnitBody.Pose.DepressedBegin},
        };

        /// <summary>
        /// Draw has a single motion, and it maps to the plain Idle pose instead of a Begin pose.
        /// </summary>
        public static readonly Dictionary<Card.DrawMotion, CaptainUnitBody.Pose> drawPoseDict = new Dictionary<Card.DrawMotion, CaptainUnitBody.Pose>
        {
            {Card.DrawMotion.Idle, CaptainUnitBody.Pose.Idle},
        };

        /// <summary>
        /// Level-up motions come in numbered pairs, and each maps to its own numbered Begin pose.
        /// </summary>
        public static readonly Dictionary<Card.LevelUpMotion, CaptainUnitBody.Pose> levelUpPoseDict = new Dictionary<Card.LevelUpMotion, CaptainUnitBody.Pose>
        {
            {Card.LevelUpMotion.Banzai1, CaptainUnitBody.Pose.Banzai1Begin},
            {Card.LevelUpMotion.Banzai2, CaptainUnitBody.Pose.Banzai2Begin},
            {Card.LevelUpMotion.DoubleJump1, CaptainUnitBody.Pose.DoubleJump1Begin},
            {Card.LevelUpMotion.DoubleJump2, CaptainUnitBody.Pose.DoubleJump2Begin}
        };

        /// <summary>
        /// Clap motions map straight to the Applause poses, which have no Begin suffix.
        /// </summary>
        public static readonly Dictionary<Card.ClapMotion, CaptainUnitBody.Pose> clapPoseDict = new Dictionary<Card.ClapMotion, CaptainUnitBody.Pose>
        {
            {Card.ClapMotion.Applause1, CaptainUnitBody.Pose.Applause1},
            {Card.ClapMotion.Applause2, CaptainUnitBody.Pose.Applause2}
        };
    }
}
