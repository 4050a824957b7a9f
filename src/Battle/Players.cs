/*
 * Holds both sides of a battle and their left/right placement on screen. Setup has two steps:
 * InitSelfPlayer, then InitOpponentPlayerAndFinish. The second sets LeftPlayer and RightPlayer,
 * which AllCaptains and AllAliveCaptains read, so those properties work only after it. Both steps
 * gather the animation blocks produced during initialisation into one sequence and pass it to
 * executionCallback instead of playing it. Every captain property builds a new list on each read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Belretec.Battle {
    public class Players : MonoBehaviour, LogicalClone.ILogicalCloneInitableGeneric, LogicalClone.ILogicalCloneInitable<Players>
    {
        [SerializeField] Singletons singletons;
        public Singletons Singletons { get { return singletons; } }

        /// <summary>
        /// Initialised from AllCaptains in InitOpponentPlayerAndFinish.
        /// </summary>
        public CaptainOrdering captainOrdering;

        [SerializeField] private Player selfPlayer, opponentPlayer;
        public Player SelfPlayer { get { return selfPlayer; } }
        public Player OpponentPlayer { get { return opponentPlayer; } }
        /// <summary>
        /// Null until SetLeftRight runs; the left/right captain properties dereference these.
        /// </summary>
        public Player LeftPlayer { get; protected set; }
        public Player RightPlayer { get; protected set; }
        /// <summary>
        /// Any argument that is not SelfPlayer, even one that is not part of this battle, maps to
        /// SelfPlayer.
        /// </summary>
        public Player Other(Player player) {
            return player == SelfPlayer ? OpponentPlayer : SelfPlayer;
        }

        /// <summary>
        /// 自分が見て左側にいる
        /// </summary>
        public bool SelfIsLeft { get { return SelfPlayer == LeftPlayer; } }

        public void InitSelfPlayer(Singletons singletons, Player.PlayerInitInfo selfInitInfo, Action<AnimationBlockLibrary.AnimationBlock> executionCallback) {
            this.singletons = singletons;
            // anims0 runs the initialisation steps; anim collects the blocks they produce for the
            // caller to play.
            var anims0 = new AnimationBlockLibrary.SequentialAnimationCollection();
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anims0.Add((callback) => {
                // Player.Init reports its block through this callback. Adding the block and then
                // calling callback advances anims0, so executionCallback receives anim only after
                // the block is in it.
                SelfPlayer.Init(singletons, selfInitInfo, (ab) => { anim.Add(ab); callback(); });
            });
            anims0.Execute(() => {
                executionCallback(anim);
            });
        }

        public void InitOpponentPlayerAndFinish (bool selfIsLeft, Player.PlayerInitInfo opponentInitInfo, Action<AnimationBlockLibrary.AnimationBlock> executionCallback)
        {
            // Must run first, because the later steps read AllCaptains.
            SetLeftRight(selfIsLeft);
            var anims0 = new AnimationBlockLibrary.SequentialAnimationCollection();
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            // プレイヤー情報の設定
            anims0.Add((callback) => {
                OpponentPlayer.Init(singletons, opponentInitInfo, (ab) => { anim.Add(ab); callback(); });
            });

            // The camera setup is queued into anim, not run now, so it executes when the caller
            // plays anim, after the opponent's block.
            anims0.Add(() => {
                anim.Add(() => {
                    var all = AllCaptains;
                    this.Singletons.cutInCamera.InitCamera(all); // 必要な情報が揃ったので、カメラも準備に入る (画像の用意とか)
                    SelfPlayer.gui.skillCutIn.InitCutInCamera(Singletons); // 必要な情報が揃ったので、カメラも準備に入る (画像の用意とか)
                });
            });


            anims0.Add(() => {
                // The ordering is computed during setup; only the GUI update is deferred into
                // anim, using the captains captured here.
                captainOrdering.Init(singletons, AllCaptains);
                var captains = captainOrdering.GetCurrentOrdering();
                anim.Add((callback) => {
                    Singletons.battleGUI.captainOrdering.Init(captains);
                    Singletons.battleGUI.captainOrdering.HideAll(callback);
                });
            });
            anims0.Execute(() => {
                executionCallback(anim);
            });
        }

        public void SetLeftRight(bool selfIsLeft) {
            if (selfIsLeft) {
                LeftPlayer = SelfPlayer;
                RightPlayer = OpponentPlayer;
            } else {
                LeftPlayer = OpponentPlayer;
                RightPlayer = SelfPlayer;
            }
        }

        /// <summary>
        /// Left captains come first, then right. For example, 3 and 3 captains give a list of 6
        /// with the left player's at indices 0 to 2.
        /// </summary>
        public ICollection<Captain> AllCaptains {
            get {
                var list = new List<Captain>(LeftPlayer.camp.GetAllCaptains());
                foreach (var cap in RightPlayer.camp.GetAllCaptains()) {
                    list.Add(cap);
                }
                return list;
            }
        }

        public IList<Captain> AllCaptainsSelfFirst {
            get {
                var list = new List<Captain>(SelfPlayer.camp.GetAllCaptains());
                foreach (var cap in OpponentPlayer.camp.GetAllCaptains()) {
                    list.Add(cap);
                }
                return list;
            }
        }

        public IEnumerable<Captain> AllAliveCaptains {
            get {
                var list = new List<Captain>(LeftPlayer.camp.GetAllAliveCaptains());
                foreach (var cap in RightPlayer.camp.GetAllAliveCaptains()) {
                    list.Add(cap);
                }
                return list;
            }
        }

        public IEnumerable<Captain> AllAliveCaptainsSelfFirst {
            get {
                var list = new List<Captain>(selfPlayer.camp.GetAllAliveCaptains());
                foreach (var cap in OpponentPlayer.camp.GetAllAliveCaptains()) {
                    list.Add(cap);
                }
                return list;
            }
        }
        /// <summary>
        /// Self and opponent are cloned into this object's own players. LeftPlayer and RightPlayer
        /// still refer to the source's players until UpdateLogicalCloneReferences remaps them.
        /// </summary>
        public void LogicalCloneInit(Players source, LogicalClone.LogicalCloneManager cm) {
            cm.RegisterObject(source, this);

            captainOrdering.LogicalCloneInit(source.captainOrdering, cm);
            LeftPlayer = source.LeftPlayer;
            RightPlayer = source.RightPlayer;
            selfPlayer.LogicalCloneInit(source.selfPlayer, cm);
            opponentPlayer.LogicalCloneInit(source.opponentPlayer, cm);
        }

        public void UpdateLogicalCloneReferences(LogicalClone.LogicalCloneManager cm) {
            Player player;
            // GetNew gives null when no clone is registered for that player; the old reference is
            // then kept.
            player = cm.GetNew<Player>(LeftPlayer);
            if (player != null) {
                LeftPlayer = player;
            }
            player = cm.GetNew<Player>(RightPlayer);
            if (player != null) {
                RightPlayer = player;
            }
        }
    }
}
