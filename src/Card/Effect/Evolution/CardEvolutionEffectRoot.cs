/*
 * Drives the evolution effect scene. Start builds a CardEvolutionParameter from the scene argument
 * and initializes the animator controller with it, using BackScene as the finish action. It then
 * plays the effect once loading is done. When the animation finishes, BackScene swaps scenes with
 * StartNormally as the callback. The flare sound plays when the loading screen closes and stops on
 * disable, but only if the field is assigned.
 */
using Belretec.Common;
using Belretec.Common.Effect;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.SceneTransition;
using Elrezo;
using UnityEngine;
using Belretec.Common.Sounds;
using Belretec.Constants;

namespace Belretec.Card.Effect.Evolution
{
    public class CardEvolutionEffectRoot : EffectRoot<CardEvolutionAnimatorController>
    {
        private const string HallName = "Hall";
        private const string InnerPlateName = "InnerPlate";

        [SerializeField]
        private HallColorChanger hallColorChanger;
        [SerializeField]
        private SoundInfo flareSound;

        private void Start()
        {
            StartNormally();
        }

        private void StartNormally()
        {
            Init(BackScene);
            StartCoroutine(PlayAfterLoading());
        }

        protected void Init(System.Action onFinish)
        {
            base.Init();
            CardEvolutionParameter parameter = LoadSceneArgument();
            // The controller is initialized before the finish handler is attached. The handler
            // removes itself after its first call, so each restart adds just one.
            animatorController.Init(parameter);
            System.Action h = null;
            h = () => 
            {
                onFinish.SafeCall();
                animatorController.onFinish -= h;
            };
            animatorController.onFinish += h;
            // Both named objects must be active in a loaded scene, because GameObject.Find returns
            // null otherwise and GetComponent would throw.
            hallColorChanger.Init(GameObject.Find(HallName).GetComponent<MeshRenderer>(), GameObject.Find(InnerPlateName).GetComponent<MeshRenderer>());
        }

        protected override void PlayBGM(System.Action callback)
        {
            BGMConst.Summon.Play();
            callback.SafeCall();
        }

        private CardEvolutionParameter LoadSceneArgument()
        {
            // Fallback cards, used when there is no scene argument or one of its fields is null;
            // the tester passes nulls, so it gets these.
            var dummyInfo = new Network.API.Models.OwnedCardInfo(
                1,
                101,
                1000,
                40,
                false,
                0);

            var dummyInfo2 = new Network.API.Models.OwnedCardInfo(
                1,
                102,
                1000,
                40,
                false,
                0);
            Option<CardEvolutionEffectArgument> editArg = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetCurrentSceneArg<CardEvolutionEffectArgument>();
            // Each side is replaced independently, so an argument may set only the old card or
            // only the new one.
            if (editArg.IsDefined)
            {
                if (editArg.Get().oldTarget != null)
                {
                    dummyInfo = editArg.Get().oldTarget;
                }
                if (editArg.Get().newTarget != null)
                {
                    dummyInfo2 = editArg.Get().newTarget;
                }
            }
            return new CardEvolutionParameter(dummyInfo,dummyInfo2);
        }

        private void BackScene()
        {
            Debug.Log("animation finish");
            // Reuses the manager's loading screen when one is set; otherwise a new one is opened.
            LoadingScreen loadingScreen = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.LoadingScreen != null
                ? OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.LoadingScreen
                : NowLoadingFadeScreen.OpenNowLoadingScreen(false);
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinSwapScene(
                loadingScreen,
                null,
                ()=>StartNormally());
        }

        protected override void OnCloseLoading()
        {
            if (flareSound != null)
            {
                flareSound.Play();
            }
        }

        private void OnDisable()
        {
            if (flareSound != null)
            {
                flareSound.Stop();
            }
        }
    }
}
