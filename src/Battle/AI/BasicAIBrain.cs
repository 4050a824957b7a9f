/*
 * Runs a four-stage AI decision over a cloned battle scene: a captain aim for each alive own
 * captain color, then a target square per color, then a set of operation aims, then a filled
 * PlayerOperation handed to a callback. DecideOperation stores the clone, calls each stage's Init
 * once on the first call, and drives MakeMoveAsync as a Unity coroutine, so stages that return
 * IEnumerator can spread their work across frames. Stages share state through the brain, reading
 * Owner, units and soldiers from whichever SceneClone was passed last, and through dictionaries
 * keyed by unit color that earlier stages fill and later ones read. Owner depends on the side set
 * by SetOwner.
 */
using Belretec.Battle.LogicalClone;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public class BasicAIBrain : IAIBrain
    {
        // 行動の順番は CaptainAimSelector -> CaptainPositionSelector -> OperationAimSelector -> OperationMaker
        private ICaptainAimSelector captainAimSelector;
        private ICaptainPositionSelector captainPositionSelector;
        private IOperationAimSelector operationAimSelector;
        private IOperationMaker operationMaker;

        /// <summary>
        /// Selects which side Owner resolves to; until SetOwner is called it is false, so Owner
        /// resolves to the left player's OtherPlayer.
        /// </summary>
        private bool ownerIsLeft;
        /// <summary>
        /// Set after the first DecideOperation so the stages are initialized once per brain, even
        /// when later calls pass a different SceneClone.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// Only stores the stages; their Init is deferred until DecideOperation has set SceneClone.
        /// </summary>
        public BasicAIBrain(ICaptainAimSelector captainAimSelector, ICaptainPositionSelector captainPositionSelector, IOperationAimSelector operationAimSelector, IOperationMaker operationMaker)
        {
            this.captainAimSelector = captainAimSelector;
            this.captainPositionSelector = captainPositionSelector;
            this.operationAimSelector = operationAimSelector;
            this.operationMaker = operationMaker;
        }

        /// <summary>
        /// Returns null until a scene clone is set; otherwise it takes LeftPlayer from the clone's
        /// controller singletons and returns it or its OtherPlayer depending on ownerIsLeft.
        /// </summary>
        public Player Owner
        {
            get
            {
                if (SceneClone == null)
                {
                    return null;
                }
                var leftPlayer = SceneClone.controller.Singletons.players.LeftPlayer;
                return ownerIsLeft ? leftPlayer : leftPlayer.OtherPlayer;
            }
        }

        public LogicalCloner.SceneClone SceneClone
        {
            get;
            protected set;
        }

        /// <summary>
        /// Unlike Owner, this and the accessors below dereference SceneClone without a null check,
        /// so they throw before DecideOperation has set a clone.
        /// </summary>
        public Singletons Singletons
        {
            get
            {
                return SceneClone.singletons;
            }
        }

        public Field Field
        {
            get
            {
                return SceneClone.field;
            }
        }

        public List<CaptainUnit> CaptainUnits
        {
            get
            {
                return SceneClone.captainUnits;
            }
        }

        /// <summary>
        /// The Enumerable properties are lazy: each enumeration re-reads Owner and the current
        /// clone's list. The List and Dictionary variants take a snapshot at the moment of the
        /// call.
        /// </summary>
        public IEnumerable<CaptainUnit> SelfCaptainUnitsEnumerable
        {
            get
            {
                return CaptainUnits.Where((cu) => cu.Owner == Owner);
            }
        }

        public IEnumerable<CaptainUnit> SelfAliveCaptainUnitsEnumerable
        {
            get
            {
                return SelfCaptainUnitsEnumerable.Where(cu => !cu.captain.IsDead);
            }
        }

        public List<CaptainUnit> SelfCaptainUnits
        {
            get
            {
                return SelfCaptainUnitsEnumerable.ToList();
            }
        }

        public List<CaptainUnit> SelfAliveCaptainUnits
        {
            get
            {
                return SelfAliveCaptainUnitsEnumerable.ToList();
            }
        }

        /// <summary>
        /// One entry per color of alive own captains; ToDictionary throws if two of them share a
        /// color, and a color with no alive captain has no key.
        /// </summary>
        public Dictionary<Common.Enum.UnitColor, CaptainUnit> SelfAliveCaptainUnitPerColor
        {
            get
            {
                return SelfAliveCaptainUnitsEnumerable.ToDictionary(cu => cu.Color);
            }
        }

        public IEnumerable<CaptainUnit> OpponentCaptainUnitsEnumerable
        {
            get
            {
                return CaptainUnits.Where((cu) => cu.Owner != Owner);
            }
        }

        public IEnumerable<CaptainUnit> OpponentAliveCaptainUnitsEnumerable
        {
            get
            {
                return OpponentCaptainUnitsEnumerable.Where(cu => !cu.captain.IsDead);
            }
        }

        public List<CaptainUnit> OpponentCaptainUnits
        {
            get
            {
                return OpponentCaptainUnitsEnumerable.ToList();
            }
        }

        public List<CaptainUnit> OpponentAliveCaptainUnits
        {
            get
            {
                return OpponentAliveCaptainUnitsEnumerable.ToList();
            }
        }

        public Dictionary<Common.Enum.UnitColor, CaptainUnit> OpponentAliveCaptainUnitPerColor
        {
            get
            {
                return OpponentAliveCaptainUnitsEnumerable.ToDictionary(cu => cu.Color);
            }
        }

        public List<Soldier> AllSoldiers
        {
            get
            {
                return SceneClone.soldiers;
            }
        }

        /// <summary>
        /// Drops soldiers standing on spawn squares; every Soldier property below builds on this,
        /// so only AllSoldiers still contains soldiers in spawn.
        /// </summary>
        public IEnumerable<Soldier> SoldiersEnumerable
        {
            get
            {
                return AllSoldiers.Where(soldier => !soldier.Square.IsSpawnSquare);
            }
        }

        public List<Soldier> Soldiers
        {
            get
            {
                return SoldiersEnumerable.ToList();
            }
        }

        public IEnumerable<Soldier> SelfSoldiersEnumerable
        {
            get
            {
                return SoldiersEnumerable.Where(soldier => soldier.Owner == Owner);
            }
        }

        public List<Soldier> SelfSoldiers
        {
            get
            {
                return SelfSoldiersEnumerable.ToList();
            }
        }

        /// <summary>
        /// Groups by color with ToLookup, then turns each group into its own list; a color with no
        /// soldiers on the field has no key rather than an empty list.
        /// </summary>
        public Dictionary<Common.Enum.UnitColor, List<Soldier>> SelfSoldiersPerColor
        {
            get
            {
                return SelfSoldiersEnumerable.ToLookup(soldier => soldier.Color).ToDictionary(group => group.Key, group => group.ToList());
            }
        }

        public IEnumerable<Soldier> OpponentSoldiersEnumerable
        {
            get
            {
                return SoldiersEnumerable.Where(soldier => soldier.Owner != Owner);
            }
        }

        public List<Soldier> OpponentSoldiers
        {
            get
            {
                return OpponentSoldiersEnumerable.ToList();
            }
        }

        public Dictionary<Common.Enum.UnitColor, List<Soldier>> OpponentSoldiersPerColor
        {
            get
            {
                return OpponentSoldiersEnumerable.ToLookup(soldier => soldier.Color).ToDictionary(group => group.Key, group => group.ToList());
            }
        }

        /// <summary>
        /// Must be set before DecideOperation for Owner, and every Self/Opponent filter built on
        /// it, to pick the intended side.
        /// </summary>
        public void SetOwner(bool ownerIsLeft)
        {
            this.ownerIsLeft = ownerIsLeft;
        }

        /// <summary>
        /// Meant to be run as a coroutine; the decision arrives through callback, not as a return
        /// value.
        /// </summary>
        public IEnumerator DecideOperation(LogicalCloner.SceneClone sceneClone, Action<PlayerOperation> callback)
        {
            SceneClone = sceneClone;

            if (!isInitialized)
            {
                Init();

                isInitialized = true;
            }

            // Yielding the nested IEnumerator makes this coroutine wait until the whole pipeline
            // has finished.
            yield return MakeMoveAsync(callback);
        }

        public void Init()
        {
            captainAimSelector.Init(this);
            captainPositionSelector.Init(this);
            operationAimSelector.Init(this);
            operationMaker.Init(this);
        }

        /// <summary>
        /// Each stage reads what earlier ones produced: captainAims is filled by the first stage
        /// and read by the second and third, captainPositions is filled by the second. Operation
        /// aims are returned directly rather than yielded, so that stage runs within a single
        /// frame.
        /// </summary>
        private IEnumerator MakeMoveAsync(Action<PlayerOperation> callback)
        {
            Debug.Log("Calculating...");
            // Real time since startup is used so each measured span includes the frames waited
            // inside the yielded stages.
            var startTime = Time.realtimeSinceStartup;

            // captain
            var captainAims = new Dictionary<Common.Enum.UnitColor, CaptainAim>();
            yield return captainAimSelector.SelectCaptainAim(this, captainAims);
            Debug.Log("Calculated captain aims");

            var calcCaptainAimTime = Time.realtimeSinceStartup;

            // captain position
            var captainPositions = new Dictionary<Common.Enum.UnitColor, Square.SquareLoc>();
            yield return captainPositionSelector.SelectCaptainPositions(this, captainAims, captainPositions);

            Debug.Log("Calculated captain positions");

            var calcCaptainPositionTime = Time.realtimeSinceStartup;

            // operation
            var operationAims = operationAimSelector.SelectOperationAims(this, captainAims, captainPositions);

            Debug.Log("Calcilated operation aims");

            var calcOperationAimTime = Time.realtimeSinceStartup;

            var operations = new PlayerOperation();
            yield return operationMaker.MakeOperation(this, captainPositions, operationAims, operations);

            Debug.Log("Complete calculating!");

            // This stamp is taken before the frame wait below, so that extra frame is left out of
            // the logged durations.
            var makeOperationTime = Time.realtimeSinceStartup;
            yield return null;
            Debug.Log("captain aim: {0:0.000}s / captain position: {1:0.000}s / operation aim: {2:0.000}s / operation: {3:0.000}s / total: {4:0.000}s".Fmt(
                calcCaptainAimTime - startTime,
                calcCaptainPositionTime - calcCaptainAimTime,
                calcOperationAimTime - calcCaptainPositionTime,
                makeOperationTime - calcOperationAimTime,
                makeOperationTime - startTime
            ));

            // Reached only after every stage has completed; operations is the PlayerOperation the
            // operation maker filled.
            callback.SafeCall(operations);
        }

        /// <summary>
        /// Per-color decision from the first stage: whether the captain attacks or defends, and
        /// whether it should unleash its skill.
        /// </summary>
        public class CaptainAim
        {
            public CaptainAimType captainAimType;
            public bool isUnleashSkill;
        }

        public enum CaptainAimType
        {
            Attack,
            Defend,
        }

        public interface ICaptainAimSelector
        {
            void Init(BasicAIBrain brain);
            IEnumerator SelectCaptainAim(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, CaptainAim> ret);
        }

        public interface ICaptainPositionSelector
        {
            void Init(BasicAIBrain brain);
            IEnumerator SelectCaptainPositions(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, CaptainAim> captainAims, Dictionary<Common.Enum.UnitColor, Square.SquareLoc> ret);
        }

        public interface IOperationAimSelector
        {
            void Init(BasicAIBrain brain);
            IEnumerable<OperationAim> SelectOperationAims(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, CaptainAim> captainAims, Dictionary<Common.Enum.UnitColor, Square.SquareLoc> captainPositions);
        }

        public interface IOperationMaker
        {
            void Init(BasicAIBrain brain);
            IEnumerator MakeOperation(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, Square.SquareLoc> captainPositions, IEnumerable<OperationAim> operationAims, PlayerOperation ret);
        }

        /// <summary>
        /// One step request for the operation maker: what kind of operation to perform and for
        /// which unit color.
        /// </summary>
        public struct OperationAim
        {
            public OperationType operationType;
            public Common.Enum.UnitColor color;
        }

        public enum OperationType
        {
            Attack,
            Move,
            FireSkill,
        }
    }
}
