using Belretec.Battle;
using Belretec.Battle.LogicalClone;
using Belretec.Common.Enum;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests.Battle
{
    public class LogicalCloneTests
    {
        [Fact]
        public void TheClonedPlayerAndCaptainPointAtTheCloneAndLeaveTheSourceAlone()
        {
            // AIBrainRunner has LogicalCloner copy the battle, and the AI plays its moves on
            // the copy; every copied object must point at the other copies, not at the battle.
            var source = new BattleScene();
            var sourceCaptain = source.AddCaptain(UnitColor.Red, 1000, 200);
            var cm = new LogicalCloneManager();

            // As LogicalCloner does: the players are copied with the singletons' hierarchy, the
            // units are made anew.
            var cloneSingletons = new GameObject("CloneSingletons").AddComponent<Singletons>();
            cm.RegisterObject(source.singletons, cloneSingletons);
            var clonePlayer = Object.Instantiate(source.player.gameObject).GetComponent<Player>();
            var cloneCaptain = clonePlayer.GetComponentInChildren<Captain>();
            var cloneUnit = new GameObject("CloneUnit").AddComponent<CaptainUnit>();

            clonePlayer.LogicalCloneInit(source.player, cm);
            cloneUnit.LogicalCloneInit(sourceCaptain.Unit, cm);
            cm.UpdateAllReferences();

            Assert.Same(cloneSingletons, clonePlayer.Singletons);
            Assert.Same(clonePlayer, cloneCaptain.Owner);
            Assert.Same(cloneUnit, cloneCaptain.Unit);
            Assert.Same(cloneCaptain, cloneUnit.captain);
            Assert.Same(cloneCaptain, clonePlayer.camp.GetCaptain(UnitColor.Red));
            Assert.Equal(sourceCaptain.Health, cloneCaptain.Health);

            Assert.Same(source.singletons, source.player.Singletons);
            Assert.Same(source.player, sourceCaptain.Owner);
            Assert.Same(sourceCaptain, source.player.camp.GetCaptain(UnitColor.Red));
        }
    }
}
