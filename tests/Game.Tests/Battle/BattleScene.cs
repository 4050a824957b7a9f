using Belretec.Battle;
using Belretec.Common.Enum;
using UnityEngine;

namespace Game.Tests.Battle
{
    /// <summary>
    /// The logical part of a battle that BattleStarter builds before any visual: the singletons
    /// with their status effect container, one player and captains with their units.
    /// </summary>
    internal class BattleScene
    {
        public readonly Singletons singletons;
        public readonly Player player;

        public BattleScene()
        {
            singletons = new GameObject("Singletons").AddComponent<Singletons>();
            singletons.statusEffectContainer = new GameObject("StatusEffects").AddComponent<StatusEffectContainer>();
            singletons.unitContainer = new GameObject("Units");

            player = new GameObject("Player").AddComponent<Player>();
            player.camp = player.gameObject.AddComponent<Camp>();
            player.camp.player = player;
            player.Init(singletons, new Player.PlayerInitInfo("self", null, null, new BattleCaptainInfo[0], null), anim => { });
        }

        /// <summary>
        /// A captain on a unit of its own with a sword, with the given health and mean attack
        /// damage; the visual part of the unit's Init is not played.
        /// </summary>
        public Captain AddCaptain(UnitColor color, int health, int attack)
        {
            var captain = new GameObject("Captain" + color).AddComponent<Captain>();
            captain.InitReferences(player, color);
            var unit = new GameObject("CaptainUnit" + color).AddComponent<CaptainUnit>();
            unit.weapon = new GameObject("Sword").AddComponent<Sword>();
            unit.weapon.captainUnit = unit;
            unit.weapon.transform.parent = unit.transform;
            captain.SetUnit(unit);
            unit.Init(singletons, null, captain);
            captain.InitStats(health, attack, default(WeaponDamageCalculator), 0);
            player.camp.AddCaptain(captain);
            return captain;
        }
    }
}
