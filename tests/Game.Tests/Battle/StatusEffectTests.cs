using Belretec.Battle;
using Belretec.Battle.StatusEffects;
using System.Collections.Generic;
using System.Reflection;
using Belretec.Common.Enum;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    // The logic of a status effect takes place when its animation is built; the animations are
    // the visual part and are not played here.
    public class StatusEffectTests
    {
        /// <summary>
        /// A status effect as its prefab would give it: its calculator, and the sorting order
        /// that keeps each kind of effect apart.
        /// </summary>
        private static T NewEffect<T>(int percentPoint, int sortingOrder = 0) where T : StatusEffectGeneric
        {
            var effect = new GameObject(typeof(T).Name).AddComponent<T>();
            typeof(StatusEffectGeneric).GetField("sortingOrder", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(effect, sortingOrder);
            var calculator = new ValueChangeCalculator { percentPoint = percentPoint };
            switch ((StatusEffectGeneric)effect)
            {
                case DamageChangeStatusEffect damage: damage.valueChangeCalculator = calculator; break;
                case CaptainReceivedDamageChangeStatusEffect received: received.valueChangeCalculator = calculator; break;
                case MaxHealthChangeStatusEffect maxHealth: maxHealth.valueChangeCalculator = calculator; break;
            }
            return effect;
        }

        [Fact]
        public void ADamageBuffRaisesTheCaptainsDamageUntilItsTurnsRunOut()
        {
            // A skill (AddStatusEffectOneCaptain) gives a captain a status effect for some
            // turns; MainLoop ticks it every turn and the captain's damage reads it.
            var scene = new BattleScene();
            var captain = scene.AddCaptain(UnitColor.Red, 1000, 200);
            var buff = NewEffect<DamageChangeStatusEffect>(30);
            buff.Init(scene.player, captain, 2);

            buff.AddStatus(captain);

            Assert.True(buff.IsAttached);
            Assert.Equal(260, captain.CalculateDamage(200, true));
            Assert.Contains(buff, scene.singletons.statusEffectContainer.GetAllAffectedBy(captain));

            buff.Tick();
            Assert.Equal(260, captain.CalculateDamage(200, true));

            buff.Tick();
            Assert.False(buff.IsAttached);
            Assert.Equal(200, captain.CalculateDamage(200, true));
            Assert.Empty(scene.singletons.statusEffectContainer.AllStatusEffects);
        }

        [Fact]
        public void OfTwoEffectsOfOneOrderOnlyTheSuperiorStays()
        {
            var scene = new BattleScene();
            var captain = scene.AddCaptain(UnitColor.Red, 1000, 200);
            var first = NewEffect<DamageChangeStatusEffect>(30);
            first.Init(scene.player, captain, 2);
            first.AddStatus(captain);

            // Not superior (an equal one neither): the newcomer is dropped.
            var equal = NewEffect<DamageChangeStatusEffect>(50);
            equal.Init(scene.player, captain, 2);
            equal.AddStatus(captain);
            Assert.False(equal.IsAttached);
            Assert.Equal(260, captain.CalculateDamage(200, true));

            // Superior (more turns left): it takes the place of the first.
            var longer = NewEffect<DamageChangeStatusEffect>(50);
            longer.Init(scene.player, captain, 3);
            longer.AddStatus(captain);
            Assert.True(longer.IsAttached);
            Assert.False(first.IsAttached);
            Assert.Equal(300, captain.CalculateDamage(200, true));
        }

        [Fact]
        public void ReceivedDamageAndMaxHealthChangesApplyToTheMarkedCaptain()
        {
            var scene = new BattleScene();
            var guarded = scene.AddCaptain(UnitColor.Red, 1000, 200);
            var other = scene.AddCaptain(UnitColor.Blue, 1000, 200);

            var guard = NewEffect<CaptainReceivedDamageChangeStatusEffect>(-50);
            guard.Init(scene.player, guarded, 2);
            guard.AddStatus(guarded);
            var health = NewEffect<MaxHealthChangeStatusEffect>(20, sortingOrder: 1);
            health.Init(scene.player, guarded, 2);
            health.AddStatus(guarded);

            guarded.Unit.Attacked(100).method();
            other.Unit.Attacked(100).method();

            Assert.Equal(1200, guarded.CalculateMaxHealth());
            Assert.Equal(950, guarded.Health);
            Assert.Equal(900, other.Health);
            Assert.Equal(1000, other.CalculateMaxHealth());
        }

        [Fact]
        public void TheHealthGaugesDividersSpreadAroundItByTheirFractions()
        {
            // The captain's health gauge is marked at fractions of its fill; a quarter and a half
            // of the gauge lie a quarter of a turn apart.
            var manager = new GameObject("HpGauge").AddComponent<HpDividerManager>();
            var spot = new GameObject("DividerSpot").transform;
            typeof(HpDividerManager).GetField("dividerPrefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, new GameObject("Divider"));
            typeof(HpDividerManager).GetField("dividerSpot", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, spot);

            manager.SetDividerFractions(new List<float> { 0.25f, 0.5f }, new CaptainGUI.GaugeMinMax());

            Assert.Equal(90f, Vector3.Angle(spot.GetChild(0).rotation * Vector3.up, spot.GetChild(1).rotation * Vector3.up), 1);
        }
    }
}
