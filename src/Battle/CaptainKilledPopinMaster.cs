/*
 * Plays the killed popin for one side. Init must run first so that each popin has its owner label
 * and explanation template. Play fills the chosen popin, sets the animator's IsLast flag when
 * numberLeft is 0, fires the self or opponent trigger, and calls back on the next animation event.
 */
using AnimationBlockLibrary;
using Belretec.Common;
using Belretec.Common.Enum;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle {
    public class CaptainKilledPopinMaster : MonoBehaviour {
        private static readonly string SelfAnimName = "KilledSelf";
        private static readonly string OpponentAnimName = "KilledOpponent";

        public AnimatorHelper animator;

        /// <summary>
        /// selfPopin is a prefab actually
        /// </summary>
        public CaptainKilledPopin selfPopin;

        /// <summary>
        /// opponentPopin is a prefab actually
        /// </summary>
        public CaptainKilledPopin opponentPopin;

        public void Init() {
            this.selfPopin.Init(true);
            this.opponentPopin.Init(false);
        }

        public void Play(bool self, Captain captain, int numberLeft, System.Action callback) {
            string animationName;
            CaptainKilledPopin popin;

            if (self) {
                animationName = SelfAnimName;
                popin = this.selfPopin;
            }
            else {
                animationName = OpponentAnimName;
                popin = this.opponentPopin;
            }

            popin.SetCaptain(captain);
            popin.SetExplanation(numberLeft);
            // With numberLeft 0 the flag is true; any other count sets it false.
            this.animator.animator.SetBool("IsLast", numberLeft == 0);
            this.animator.animator.SetTrigger(animationName);
            // anim add event
            this.animator.AddAnimationEventOneTimeListener(callback);
        }
    }
}
