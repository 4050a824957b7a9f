/*
 * Runs a battle introduction scene for checking passive skills. On Start it chains three steps in
 * order: player and GUI setup, the before-battle passive skill animation, and the introduction's
 * Fight block. Both sides are built from the same captain picks, so the two players mirror each
 * other. Player setup runs its logic first and its animation afterwards. Each player's Init hands
 * back an animation block, and those blocks only play once both Init calls have reported back.
 */
using Belretec.Battle.Introduction;
using UnityEngine;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Belretec.Battle;

namespace Belretec.Battle.Introduction
{
    public class PassiveSkillActivationDebug : MonoBehaviour
    {
        [SerializeField] private Singletons singletons;
        public  BattleGUI      battleGUI;
        public  PassiveSkillActivateController controller;
        public  BattleIntroduction introduction;
        public  StartCaptainPick captainPick;
        public  GameObject     unitContainer;

        public Singletons Singletons {
            get { return this.singletons; }
        }
        void Start()
        {
            // The steps run one after another. Fight is called here while the chain is being
            // built, but the block it returns only runs after the passive skills finish.
            AnimationBlockLibrary.SequentialAnimationCollection anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            anim.Add(Init());
            anim.Add(ShowPassiveSkills());
            anim.Add(introduction.Fight(AnimationBlockLibrary.AnimationBlock.EmptyAnimation));
            anim.Execute();
        }
        /// <summary>
        /// TriggerAll sits inside the lambda, so passive skills are gathered when this block runs.
        /// That is after InitPlayers has set up the captains, not when Start builds the chain.
        /// Captains are passed self first.
        /// </summary>
        AnimationBlockLibrary.AnimationBlock ShowPassiveSkills()
        {
            return new AnimationBlockLibrary.SingleAnimation(
                cb => controller.PassiveSkillAnim(Singletons.players.AllCaptainsSelfFirst,
                                                  BeforeBattleTriggeredPassiveSkill.TriggerAll(Singletons)).Execute(cb)
            );
        }
        AnimationBlockLibrary.AnimationBlock Init()
        {
            AnimationBlockLibrary.SequentialAnimationCollection init = new AnimationBlockLibrary.SequentialAnimationCollection();
            init.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                // This is the first step in the chain, before InitPlayers uses RightPlayer and
                // LeftPlayer.
                Singletons.players.SetLeftRight(false);
            }));
            init.Add(new AnimationBlockLibrary.SingleAnimation(cb => {
                InitPlayers().Execute(cb);
            }));
            init.Add(() => {
                battleGUI.Init(Singletons);
            });
            init.Add(battleGUI.BaseFrameSlide());
            return init;
        }
        AnimationBlockLibrary.AnimationBlock InitPlayers()
        {
            // Both lists get one entry per picked card, built the same way, so left and right
            // start with identical captains. The third argument is 0 for every entry.
            var playerCaptainInfos = new System.Collections.Generic.List<BattleCaptainInfo>();
            var opponentCaptainInfos = new System.Collections.Generic.List<BattleCaptainInfo>();
            foreach(var kv in captainPick.GetCardIDs()) {
                playerCaptainInfos. Add(new BattleCaptainInfo(kv.Value, kv.Key, 0));
                opponentCaptainInfos.Add(new BattleCaptainInfo(kv.Value, kv.Key, 0));
            }
            var playerInitLogic = new AnimationBlockLibrary.ParallelAnimationCollection();
            var playerInitAnim = new AnimationBlockLibrary.ParallelAnimationCollection();
            // Each Init reports back with an animation block. The block is stored rather than
            // played, and cb then lets the parallel collection count this side as done.
            playerInitLogic.Add(cb => {
                Singletons.players.RightPlayer.Init(singletons, new Player.PlayerInitInfo("", null, battleGUI.selfGUI, playerCaptainInfos, null), 
                ab => { playerInitAnim.Add(ab); cb(); });
            });
            playerInitLogic.Add(cb => {
                Singletons.players.LeftPlayer.Init(singletons, new Player.PlayerInitInfo("", null, battleGUI.opponentGui, opponentCaptainInfos, null),
                ab => { playerInitAnim.Add(ab); cb(); });
            });
            // The collected animation plays only after both Init callbacks have fired, with both
            // players' blocks running in parallel. cb then ends the step.
            return new AnimationBlockLibrary.SingleAnimation(cb => playerInitLogic.Execute(() => playerInitAnim.Execute(cb)));
        }
        /// <summary>
        /// Looks up passive skill data by id in the storage singleton and unwraps the result with
        /// Get.
        /// </summary>
        PassiveSkillData Skill(int skillId)
        {
            return PassiveSkillStorage.Instance.GetDataById(skillId).Get();
        }
        void Update()
        {
        }
    }
}
