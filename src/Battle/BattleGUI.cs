/*
 * Acts as the battle screen's hub. It holds references to the battle UI widgets so that other code
 * can reach them, and it wraps a few UI sequences that end in a callback or return an animation
 * block. Init has to be called to supply the Singletons before Singletons or PauseEnd are used.
 * Resolution depends on Awake having cached the CanvasScaler.
 */
using System;
using SequentialAnimationCollection = AnimationBlockLibrary.SequentialAnimationCollection;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Multi;
using Belretec.Battle.Introduction;

namespace Belretec.Battle
{
    public class BattleGUI : MonoBehaviour
    {
        private const string BaseFrameSlideAnimName = "BaseFrameSlide";
        private const string BaseFrameEndAnimName = "BaseFrameEnd";

        [SerializeField] private Singletons singletons;

        public PlayerGUI selfGUI;
        public PlayerGUI opponentGui;
        public CaptainOrderingGUI captainOrdering;
        public BattleTimer battleTimer;
        public ResignButton resignButton;
        public TurnCounter turnCounter;
        public OperationNotificator operationNotificator;
        public ChangeTurn changeTurn;
        public DangerWarning dangerWarning;
        public ComboEffect comboCount;
        public CaptainKilledPopinMaster captainKilledPopin;
        public DoNotTouch doNotTouch;
        public DecideButton decideButton;
        public PassiveSkillActivateController passiveSkill;
        public BattleIntroduction introduction;
        public GameObject pauseScreen;
        public Text debugText;
        public TimeMeasure timeMeasure;
        public BattleMessage battleMessage;
        public Canvas overEffectCanvas;
        public Canvas topCanvas;
        [SerializeField]
        AnimatorHelper animator;
        CanvasScaler scaler;

        public Singletons Singletons { get { return singletons; } }
        /// <summary>
        /// Reports the CanvasScaler's reference resolution, not the device screen size.
        /// CaptainEventResponder uses its height to size the detail area.
        /// </summary>
        public Vector2 Resolution { get { return scaler.referenceResolution; } }

        void Awake()
        {
            scaler = GetComponent<CanvasScaler>();
        }

        /// <summary>
        /// Shows the turn-change widget and plays the turn-count sequence. It hides the widget
        /// again before handing control back through callback, so the caller resumes only after the
        /// banner is gone.
        /// </summary>
        public void ChangeTurn(int turnCount, System.Action callback)
        {
            changeTurn.Show();
            changeTurn.PerformChangeTurn(turnCount, () =>
            {
                changeTurn.Hide();
                callback.SafeCall();
            });
        }

        public void AllTurnEnd(System.Action callback)
        {
            changeTurn.Show();
            changeTurn.PerformAllTurnEnd(() =>
            {
                changeTurn.Hide();
                callback.SafeCall();
            });
        }

        public void DangerWarning(System.Action callback)
        {
            dangerWarning.DangerAnim().Execute(callback);
        }

        /// <summary>
        /// Stores the shared Singletons and initialises the passive-skill, combo and captain-killed
        /// widgets. Of these, only passiveSkill receives the Singletons.
        /// </summary>
        public void Init(Singletons singletons)
        {
            this.singletons = singletons;
            passiveSkill.Init(singletons);
            comboCount.Init();
            captainKilledPopin.Init();
        }

        /// <summary>
        /// Builds a sequential block in three steps. It fires the slide trigger, then waits until
        /// the animator enters the BaseFrameEnd state, with a one-time listener completing that
        /// step. It then waits one more frame before the block finishes.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock BaseFrameSlide()
        {
            var coll = new SequentialAnimationCollection();
            coll.Add(animator.PlayAnimationWithTrigger(BaseFrameSlideAnimName));
            coll.Add((Action callback) =>
            {
                animator.AddStateEnterOneTimeListener(BaseFrameEndAnimName, callback);
            });
            coll.Add(this.WaitForNextFrame());
            return coll;
        }

        /// <summary>
        /// Ends the pause only when the controller is a ControllerWithHuman. With any other
        /// controller type the call does nothing.
        /// </summary>
        public void PauseEnd()
        {
            var ctrl = singletons.controller as ControllerWithHuman;
            if (ctrl != null)
            {
                ctrl.PauseEnd();
            }
        }
    }
}
