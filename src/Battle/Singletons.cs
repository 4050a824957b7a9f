/*
 * Holds a reference to each battle subsystem so components reach one another through a single hub.
 * In a logical clone, scene objects such as the controller, GUI and cameras are shared by
 * reference. Players, status effects, network, pool, random, spawner and parameters are cloned
 * into this hub's own instances. RestoreBackup adopts a backup's players and status container as
 * children, then copies the rest from the backup.
 */
using Belretec.Battle.LogicalClone;
using UnityEngine;

namespace Belretec.Battle
{
    public class Singletons : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<Singletons>
    {
        public Controller controller;
        public BattleResultController battleResultController;
        public Field field;
        public BattleGUI battleGUI;
        public BattleLights battleLights;
        public BattleCamera battleCamera;
        public GameObject unitContainer; // オブジェクトをまとめておく Hierarchy 整理用
                                         // ↓ 総合的に処理する部分
        public CutinCamera cutInCamera;
        public PushPowerCounter pushPowerCounter; // 押し合い件
        public Players players;
        public StatusEffectContainer statusEffectContainer;
        public NetworkController networkController; // サーバーとのやり取りを行う部分
        public PoolHandler poolHandler;
        public BattleRandom random;
        public UnitSpawner unitSpawner;
        public BattleParameters battleParameters;
        public MainLoop mainLoop;
        public BattleAnalyzer battleAnalyzer;
        public BattleValues battleValues;

        /// <summary>
        /// With single set, BattleValuesSingle is used; Init runs after the object is created so it
        /// can reach this hub.
        /// </summary>
        public void InitBattleValues(bool single)
        {
            if (single)
            {
                battleValues = new BattleValuesSingle();
            }
            else
            {
                battleValues = new BattleValues();
            }
            battleValues.Init(this);
        }

        public void EnableAnalyzer()
        {
            // Stays null until this is called.
            battleAnalyzer = new BattleAnalyzer(this);
        }

        public void LogicalCloneInit(Singletons source, LogicalCloneManager cm)
        {
            cm.RegisterObject(source, this);

            controller = source.controller;
            battleResultController = source.battleResultController;
            field = source.field;
            battleGUI = source.battleGUI;
            battleLights = source.battleLights;
            battleCamera = source.battleCamera;
            unitContainer = source.unitContainer;
            cutInCamera = source.cutInCamera;
            pushPowerCounter = source.pushPowerCounter;

            // Each cloned subsystem registers itself with cm, so later reference updates can
            // resolve it.
            players.LogicalCloneInit(source.players, cm);

            statusEffectContainer.LogicalCloneInit(source.statusEffectContainer, cm);
            networkController.LogicalCloneInit(source.networkController, cm);
            poolHandler.LogicalCloneInit(source.poolHandler, cm);

            random.LogicalCloneInit(source.random, cm);
            unitSpawner.LogicalCloneInit(source.unitSpawner, cm);

            battleParameters.LogicalCloneInit(source.battleParameters, cm);

            // Shared with the source by reference, not cloned.
            battleValues = source.battleValues;

        }
        /// <summary>
        /// Only controller and field are remapped; the other copied references keep pointing at the
        /// source's objects.
        /// </summary>
        public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            cm.UpdateThis(ref controller);
            cm.UpdateThis(ref field);
        }

        public void RestoreBackup(Singletons backup, LogicalCloneManager cm)
        {
            // The backup's players object replaces the current one and is reparented under this
            // hub.
            Destroy(players.gameObject);
            players = backup.players;
            players.transform.parent = transform;

            Destroy(statusEffectContainer.gameObject);
            statusEffectContainer = backup.statusEffectContainer;
            statusEffectContainer.transform.parent = transform;


            // Re-copies the remaining references and clone state from the backup; CloneRandom then
            // copies the random state.
            LogicalCloneInit(backup, cm);
            random.CloneRandom(backup.random);

        }
    }
}
