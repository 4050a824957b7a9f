/*
 * Represents one side of a battle and links it to the shared Singletons, its Camp of captains and
 * an optional GUI. Opponent, defeat and side are derived from these links. Init first builds a
 * setup sequence: GUI step, formation, then every captain created in parallel, each added to the
 * camp as its creation completes. Only when all of these finish is a collected animation handed to
 * the caller. LogicalCloneInit copies state from another Player, and UpdateLogicalCloneReferences
 * then remaps the singletons reference.
 */
using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle
{
    public class Player : MonoBehaviour, ILogicalCloneInitable<Player>
    {
        [SerializeField]
        Singletons singletons;
        public Singletons Singletons
        {
            get { return singletons; }
        }

        public Camp camp;
            
        public string PlayerName { get; protected set; }

        public PlayerGUI gui;

        public Player OtherPlayer
        {
            get { return Singletons.players.Other(this); }
        }
        public bool IsDefeated
        {
            // With a threshold of 2, the second dead captain makes this player lose.
            get { return (camp.CaptainsDeadCount >= Singletons.battleParameters.deadCaptainsForLose); }
        }

        public bool IsSelf
        {
            get { return (Singletons.players.SelfPlayer == this); }
        }
        public bool IsLeft
        {
            get { return (Singletons.players.LeftPlayer == this); }
        }

        public class PlayerInitInfo
        {
            public string playerName;
            public int? rate;
            public PlayerGUI gui;
            public IEnumerable<BattleCaptainInfo> captainInfos;
            public BattleFormation formation;

            public PlayerInitInfo(string playerName, int? rate, PlayerGUI gui, IEnumerable<BattleCaptainInfo> captainInfos, BattleFormation formation)
            {
                this.playerName = playerName;
                this.rate = rate;
                this.gui = gui;
                this.captainInfos = captainInfos;
                this.formation = formation;

            }
        }

        /// <summary>
        /// seq runs the setup steps now, while anim only collects blocks that the caller plays
        /// later through executionCallback.
        /// </summary>
        public void Init(Singletons singletons, PlayerInitInfo initInfo, Action<AnimationBlock> executionCallback)
        {
            var seq = new SequentialAnimationCollection();

            var anim = new SequentialAnimationCollection();

            this.singletons = singletons;
            PlayerName = initInfo.playerName;
            // This step only queues a block into anim, so gui is assigned and initialized when the
            // caller plays anim, not during setup. A null gui just leaves the field null.
            seq.Add(() => anim.Add(new SingleAnimation(() =>
            {
                gui = initInfo.gui;
                if (gui != null)
                {
                    gui.Init(this, initInfo.rate);
                }
            })));
            seq.Add(() => camp.Formation = initInfo.formation);
            // Creating captains is asynchronous, and this parallel collection makes seq wait until
            // every captain has reported back.
            var paralle = new ParallelAnimationCollection();
            seq.Add(paralle);
            var captainInitAnim = new ParallelAnimationCollection();
            // This runs after all captains are created, so captainInitAnim already holds each
            // captain's block when it joins anim.
            seq.Add(() => anim.Add(captainInitAnim));
            foreach (var captainInfo in initInfo.captainInfos)
            {
                // A local copy, so each lambda captures its own captain info.
                var ci = captainInfo;
                paralle.Add(((Action callback) =>
                {
                    var instance = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.Captain();

                    instance.Init(this, ci.cardId, ci.color, ci.exp, ab =>
                    {
                        // Captains join the camp as their creation completes, so the camp's order
                        // can differ from the input order if they finish out of order.
                        camp.AddCaptain(instance);
                        captainInitAnim.Add(ab);
                        // Signals the parallel collection that this captain is done; without the
                        // call, seq never reaches executionCallback.
                        callback();
                    });
                }));
            }

            seq.Execute(() => executionCallback(anim));
        }

        /// <summary>
        /// The gui is shared with the source by reference, while the camp is cloned through the
        /// same manager.
        /// </summary>
        public void LogicalCloneInit(Player source, LogicalCloneManager cm)
        {
            cm.RegisterObject(source, this);
            singletons = source.singletons;
            PlayerName = source.PlayerName;
            gui = source.gui;

            camp.LogicalCloneInit(source.camp, cm);
        }

        public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            cm.UpdateThis(ref singletons);
        }
    }
}
