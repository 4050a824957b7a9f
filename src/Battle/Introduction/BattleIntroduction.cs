/*
 * Builds and plays the pre-battle introduction. Init returns one parallel block that fills in both
 * name plates and both captain rows. Show slides the panel in, and CaptainFlash fires both sides'
 * portrait flashes without waiting. Fight chains the fight animation with the caller's turn-change
 * block and then removes this object. Init must be called before CaptainFlash, because each
 * captain row fills its colour map during that call.
 */
using AnimationBlockLibrary;
using Belretec.Common;
using Belretec.Common.UI.UserName;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.Enum;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Introduction
{
    public class BattleIntroduction : MonoBehaviour
    {
        [SerializeField]
        private BattleIntroductionCaptains playerCaptains;

        [SerializeField]
        private BattleIntroductionCaptains opponentCaptains;


        [SerializeField]
        private AnimatorHelper animator;

        [SerializeField]
        private RectTransform playerNameParent;

        [SerializeField]
        private UserNameAndLeague playNamePrefab;


        [SerializeField]
        private RectTransform opponentNameParent;

        [SerializeField]
        private UserNameAndLeague opponentNamePrefab;

        static readonly string SlideAnimationName = "Slide";
        static readonly string IntroFinishAnimName = "IntroFinish";
        static readonly string FightAnimationName = "Fight";

        public AnimationBlock Init(IEnumerable<BattleCaptainInfo> playerCaptainInfos, IEnumerable<BattleCaptainInfo> opponentCaptainInfos, string playerName, string opponentName, int? selfRate, int? opponentRate)
        {
            var anim = new ParallelAnimationCollection();
            anim.Add(
                    () => InitPlayers(playerName, opponentName, selfRate, opponentRate));
            anim.Add(
                    playerCaptains.Init(playerCaptainInfos));
            anim.Add(
                    opponentCaptains.Init(opponentCaptainInfos));

            return anim;
        }

        void InitPlayers(string selfName, string opponentName, int? selfRate, int? opponentRate)
        {

            var playerNameAndLeague = Instantiate(playNamePrefab);
            playerNameAndLeague.SetPivotRight();
            // Passing false keeps the prefab's local position, scale and rotation relative to the
            // new parent instead of preserving its world placement.
            playerNameAndLeague.transform.SetParent(playerNameParent, false);
            playerNameAndLeague.Init(selfName, false, selfRate);
            var opponentNameAndLeague = Instantiate(opponentNamePrefab);
            opponentNameAndLeague.SetPivotLeft();
            opponentNameAndLeague.transform.SetParent(opponentNameParent, false);
            opponentNameAndLeague.Init(opponentName, false, opponentRate);
        }

        public AnimationBlock Show()
        {
            return animator.PlayAnimationWithTrigger(SlideAnimationName);
        }

        public void CaptainFlash()
        {
            var anim = new ParallelAnimationCollection();
            anim.Add(playerCaptains.FlashAllCaptainsAnimation());
            anim.Add(opponentCaptains.FlashAllCaptainsAnimation());
            // Runs at once with a null callback, so the caller cannot wait for the flashes to
            // finish.
            anim.Execute(null);
        }

        public AnimationBlock Fight(AnimationBlock changeTurnAnim)
        {
            var seq = new SequentialAnimationCollection();
            // The first step completes on the animator's next animation event; the listener is
            // registered before the trigger is set.
            seq.Add((callback) =>
                    {
                        animator.AddAnimationEventOneTimeListener(callback);
                        animator.animator.SetTrigger(FightAnimationName);
                    });
            // After that event, the turn-change block and the wait for the Fight state to exit run
            // side by side. The whole block completes only when both are done, and the object is
            // removed only after the state exits.
            var par = new ParallelAnimationCollection();
            seq.Add(par);
            par.Add(changeTurnAnim);
            var exitSeq = new SequentialAnimationCollection();
            par.Add(exitSeq);
            exitSeq.Add((callback) =>
                    {
                        animator.AddStateExitOneTimeListener(FightAnimationName, callback);
                    });
            exitSeq.Add(()=> this.RemoveFromOwner());

            return seq;
        }
    }
}
