using System.Collections.Generic;
using System.Reflection;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Game.Tests.Card;
using UnityEngine;
using UnityEngine.SceneManagement;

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
            singletons.statusEffectContainer.transform.parent = singletons.transform;
            singletons.unitContainer = new GameObject("Units");

            player = NewPlayer("self");
        }

        private Player NewPlayer(string name)
        {
            var newPlayer = new GameObject(name).AddComponent<Player>();
            newPlayer.transform.parent = singletons.transform;
            newPlayer.camp = newPlayer.gameObject.AddComponent<Camp>();
            newPlayer.camp.player = newPlayer;
            newPlayer.Init(singletons, new Player.PlayerInitInfo(name, null, null, new BattleCaptainInfo[0], null), anim => { });
            return newPlayer;
        }

        /// <summary>
        /// A captain on a unit of its own with a sword, with the given health and mean attack
        /// damage; the visual part of the unit's Init is not played.
        /// </summary>
        public Captain AddCaptain(UnitColor color, int health, int attack)
        {
            return AddCaptain(player, color, health, attack);
        }

        private Captain AddCaptain(Player owner, UnitColor color, int health, int attack)
        {
            var captain = new GameObject("Captain" + color).AddComponent<Captain>();
            captain.InitReferences(owner, color);
            var unit = new GameObject("CaptainUnit" + color).AddComponent<CaptainUnit>();
            unit.weapon = new GameObject("Sword").AddComponent<Sword>();
            unit.weapon.captainUnit = unit;
            unit.weapon.transform.parent = unit.transform;
            captain.SetUnit(unit);
            unit.Init(singletons, null, captain);
            captain.InitStats(health, attack, default(WeaponDamageCalculator), 0);
            owner.camp.AddCaptain(captain);
            return captain;
        }

        /// <summary>
        /// The board of a battle seeded so, before its first turn: the self player on the left with
        /// a red and a blue captain of CardMaster's cards, the opponent the same on the right, the
        /// squares of Field.InitLogical, the captains deployed at their formation as
        /// Controller.Begin places them and every other square filled with soldiers of the seed's
        /// colours (Field.FillAllEmptySquares). A single player controller holds the singletons.
        /// </summary>
        public static BattleScene Board(int seed)
        {
            CardMaster.SetPlayer();
            var battle = new BattleScene();
            var singletons = battle.singletons;
            var opponent = battle.NewPlayer("opponent");

            var players = singletons.gameObject.AddComponent<Players>();
            SetSerialized(players, "selfPlayer", battle.player);
            SetSerialized(players, "opponentPlayer", opponent);
            players.SetLeftRight(true);
            players.captainOrdering = singletons.gameObject.AddComponent<CaptainOrdering>();
            singletons.players = players;
            singletons.networkController = singletons.gameObject.AddComponent<NetworkController>();
            singletons.battleParameters = singletons.gameObject.AddComponent<BattleParameters>();
            singletons.random = singletons.gameObject.AddComponent<BattleRandom>();
            singletons.random.Init(seed);
            singletons.unitSpawner = singletons.gameObject.AddComponent<UnitSpawner>();
            singletons.poolHandler = singletons.gameObject.AddComponent<PoolHandler>();
            singletons.field = new GameObject("Field").AddComponent<Field>();
            singletons.field.squareContainer = new GameObject("Squares");
            singletons.controller = singletons.gameObject.AddComponent<SingleplayerController>();
            SetSerialized<Controller>(singletons.controller, "singletons", singletons);
            MakeFactories();

            var formation = new Dictionary<UnitColor, Square.SquareLoc> { { UnitColor.Red, new Square.SquareLoc(1, 1) }, { UnitColor.Blue, new Square.SquareLoc(4, 0) } };
            foreach (var side in new[] { battle.player, opponent })
            {
                side.camp.Formation = BattleFormation.Create(formation);
                foreach (var color in formation.Keys)
                {
                    battle.AddCaptain(side, color, 1000, 100).CardData = CardStorage.Instance.GetDataById(CardMaster.Hero).Value;
                }
            }

            players.captainOrdering.Init(singletons, players.AllCaptains);
            var field = singletons.field;
            field.InitLogical(singletons);
            field.InitSquares(() => { });
            foreach (var side in new[] { battle.player, opponent })
            {
                foreach (var placement in formation)
                {
                    var location = side == players.LeftPlayer ? placement.Value : field.MirrorLocation(placement.Value);
                    side.camp.GetCaptain(placement.Key).Deploy(field.GetNormalSquare(location));
                }
            }
            field.FillAllEmptySquares();
            return battle;
        }

        /// <summary>The factories the battle scene loads, with a square and a soldier to copy.</summary>
        private static void MakeFactories()
        {
            var scene = EngineScenes.Open(ScenePath.Battle);
            if (Factories.Instance != null)
            {
                return;
            }
            var factories = new GameObject("Factories");
            SceneManager.MoveGameObjectToScene(factories, scene);
            var factory = factories.AddComponent<Factory>();
            factory.squarePrefab = new GameObject("Square").AddComponent<Square>();
            factory.soldierPrefab = new GameObject("Soldier").AddComponent<Soldier>();
            factories.AddComponent<Factories>().factory = factory;
        }

        /// <summary>A field the scene file fills.</summary>
        private static void SetSerialized<T>(T component, string field, object value)
        {
            typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
        }
    }
}
