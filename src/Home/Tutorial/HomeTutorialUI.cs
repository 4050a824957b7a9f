/*
 * Canvas that hosts the home tutorials and plays one of three sequences: composition, evolution or
 * evolution result. Each InitAndPlay call starts an init coroutine that readies the talk root and
 * builds the animation, and it also starts PlayCR. PlayCR polls until initialization is done and
 * no scene transition is running, then executes the built animation.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.UICanvas;
using Belretec.Tutorial;
using UnityEngine;

namespace Belretec.Home.Tutorial
{
    public class HomeTutorialUI : UICanvasBehaviour
    {
        private static HomeTutorialUI instance;
        
        private const string PrefabPath = "Prefabs/Tutorial/HomeTutorialUI";

        [SerializeField] public HomeTutorialTalkRoot talkRoot;
        [SerializeField] public ModalPanel modal;
        [SerializeField] public Canvas topEffectCanvas;
        [SerializeField] public GameObject touchEffect;

        public bool IsInitialized { get; private set; }
        public AnimationBlockLibrary.AnimationBlock tutorialAnim = AnimationBlockLibrary.AnimationBlock.EmptyAnimation;

        /// <summary>
        /// Lazily opens the prefab on the Home canvas stack on first access. OnCanvasClose clears
        /// the cache so the next access opens a fresh one.
        /// </summary>
        public static HomeTutorialUI Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = CanvasStack.GetInstance(ScenePath.Home)
                        .OpenCanvasByFullPath<HomeTutorialUI>(PrefabPath);
                }
                return instance;
            }
        }

        public override void OnCanvasClose()
        {
            base.OnCanvasClose();
            instance = null;
        }

        /// <summary>
        /// IsInitialized is reset first so PlayCR cannot run the previous sequence before the new
        /// one is built.
        /// </summary>
        public void InitAndPlayComposition()
        {
            IsInitialized = false;
            StartCoroutine(InitComposition());
            PlayAfterInit();
        }

        public void InitAndPlayEvolution()
        {
            IsInitialized = false;
            StartCoroutine(InitEvolution());
            PlayAfterInit();
        }

        public void InitAndPlayEvolutionResult()
        {
            IsInitialized = false;
            StartCoroutine(InitEvolutionResult());
            PlayAfterInit();
        }

        /// <summary>
        /// The talk root is hidden and activated before its scenario loads. IsInitialized is set
        /// only after tutorialAnim is assigned, which is the condition PlayCR waits for.
        /// </summary>
        private IEnumerator InitComposition()
        {
            talkRoot.HideWithActive();
            yield return talkRoot.InitAsync(Scenario.TutorialComposition);
            var animBuilder = new HomeTutorialCompositionAnim(new HomeTutorialAnimUtility(talkRoot, modal, topEffectCanvas, touchEffect));
            tutorialAnim = animBuilder.CreateAnimation();
            IsInitialized = true;
        }

        private IEnumerator InitEvolution()
        {
            talkRoot.HideWithActive();
            yield return talkRoot.InitAsync(Scenario.TutorialEvolution);
            var animBuilder = new HomeTutorialEvolutionAnim(new HomeTutorialAnimUtility(talkRoot, modal, topEffectCanvas, touchEffect));
            tutorialAnim = animBuilder.CreateAnimation();
            IsInitialized = true;
        }

        private IEnumerator InitEvolutionResult()
        {
            talkRoot.HideWithActive();
            yield return talkRoot.InitAsync(Scenario.TutorialEvolutionResult);
            var animBuilder = new HomeTutorialEvolutionResultAnim(new HomeTutorialAnimUtility(talkRoot, modal, topEffectCanvas, touchEffect));
            tutorialAnim = animBuilder.CreateAnimation();
            IsInitialized = true;
        }

        private void PlayAfterInit()
        {
            StartCoroutine(PlayCR());
        }
        
        /// <summary>
        /// Polls once per frame: first for initialization, then for the end of any scene
        /// transition.
        /// </summary>
        private IEnumerator PlayCR()
        {
            while (!IsInitialized)
            {
                yield return null;
            }

            while (SceneTransitionManager.Instance.IsTransitioning)
            {
                yield return null;
            }

            tutorialAnim.Execute();
        }
    }
}
