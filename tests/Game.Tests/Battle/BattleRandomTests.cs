using Belretec.Battle;
using Belretec.Battle.LogicalClone;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    public class BattleRandomTests
    {
        private static BattleRandom NewRandom(int seed)
        {
            var random = new GameObject("Random").AddComponent<BattleRandom>();
            random.Init(seed);
            return random;
        }

        [Fact]
        public void BothSidesDrawTheSameFromTheSeedOfThePairing()
        {
            // Both clients seed their BattleRandom with the seed the pairing gives, and
            // the operations they exchange are checked against states built from its draws.
            var self = NewRandom(20261213);
            var opponent = NewRandom(20261213);

            for (int i = 0; i < 50; i++)
                Assert.Equal(self.Range(0, 5), opponent.Range(0, 5));
            Assert.Equal(self.Next(), opponent.Next());
            Assert.Equal(self.NextFloat(), opponent.NextFloat());

            // A backup (Singletons.RestoreBackup) goes on from where the source stands.
            var backup = new GameObject("Backup").AddComponent<BattleRandom>();
            backup.CloneRandom(self);
            Assert.Equal(self.Range(0f, 1f), backup.Range(0f, 1f));
            Assert.Equal(self.Range(0, 1000), backup.Range(0, 1000));
        }

        [Fact]
        public void TheAIsCloneDrawsWithoutMovingTheBattlesSequence()
        {
            // The AI plays on a logical clone; its draws must leave the battle's own draws,
            // which the other side reproduces, as they were.
            var battle = NewRandom(99);
            var twin = NewRandom(99);
            var clone = new GameObject("Clone").AddComponent<BattleRandom>();
            var cm = new LogicalCloneManager();

            clone.LogicalCloneInit(battle, cm);
            cm.UpdateAllReferences();
            for (int i = 0; i < 20; i++)
                clone.Range(0, 100);

            for (int i = 0; i < 20; i++)
                Assert.Equal(twin.Range(0, 100), battle.Range(0, 100));
        }

        [Fact]
        public void AReversedRangeGivesZero()
        {
            var random = NewRandom(7);
            Assert.Equal(0, random.Range(5, 1));
            Assert.Equal(0f, random.Range(5f, 1f));
        }
    }
}
