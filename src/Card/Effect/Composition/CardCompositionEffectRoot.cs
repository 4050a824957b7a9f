/*
 * Drives the composition effect scene. Start initializes the effect with BackScene as its finish
 * action, then plays it once loading is done. Init binds the hall colour changer to the objects
 * named Hall and InnerPlate, reads the cards from the scene argument, and passes the old target
 * and consumed cards to the animator controller. When the animation finishes, BackScene swaps
 * scenes with StartNormally as the callback. The flare sound plays when the loading screen closes
 * and stops on disable.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Effect;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.SceneTransition;
using Belretec.Network.API.Models;
using UnityEngine;
using Elrezo;
using Belretec.Common.Sounds;
using Belretec.Constants;

namespace Belretec.Card.Effect.Composition
{
    public class CardCompositionEffectRoot : EffectRoot<CardCompositionAnimatorController>
    {
        private const string HallName = "Hall";
        private const string InnerPlateName = "InnerPlate";

        [SerializeField]
        private HallColorChanger hallColorChanger;
        [SerializeField]
        private SoundInfo flareSound;

        private OwnedCardInfo oldTarget;
        private OwnedCardInfo newTarget;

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
            // GameObject.Find returns null when no active object has that name, so both objects
            // must exist or GetComponent throws.
            hallColorChanger.Init(GameObject.Find(HallName).GetComponent<MeshRenderer>(), GameObject.Find(InnerPlateName).GetComponent<MeshRenderer>());

            List<OwnedCardInfo> consumes = new List<OwnedCardInfo>();
            LoadSceneArgument(out oldTarget, out newTarget, out consumes);

            // The handler removes itself after one call, so a restart through StartNormally does
            // not leave earlier handlers that call onFinish again.
            System.Action h = null;
            h = () => 
            {
                onFinish.SafeCall();
                animatorController.onFinish -= h;
            };
            animatorController.onFinish += h;
            animatorController.Init(oldTarget, consumes);
        }

        protected override void PlayBGM(System.Action callback)
        {
            BGMConst.Summon.Play();
            // The callback runs right after the BGM starts; nothing here waits for the music.
            callback.SafeCall();
        }

        private void LoadSceneArgument(out OwnedCardInfo oldTarget, out OwnedCardInfo newTarget, out List<OwnedCardInfo> consumes)
        {
            // These are fallback values, used when no argument is set or one of its fields is
            // null. The default consumed list holds the same oldTarget instance five times.
            oldTarget = new OwnedCardInfo(0, 101, 50, 0, false, 0);
            newTarget = new OwnedCardInfo(0, 101, 1000, 0, false, 0);
            consumes = new List<OwnedCardInfo>();
            for (int i = 0; i < 5; ++i)
            {
                consumes.Add(oldTarget);
            }

            Option<CardCompositionEffectArgument> editArg = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetCurrentSceneArg<CardCompositionEffectArgument>();
            // Each field overrides its default only when it is non-null, so a caller may set just
            // some of them.
            if (editArg.IsDefined)
            {
                CardCompositionEffectArgument arg = editArg.Get();
                if (arg.oldTarget != null)
                {
                    oldTarget = arg.oldTarget;
                }
                if (arg.newTarget != null)
                {
                    newTarget = arg.newTarget;
                }
                if (arg.consumes != null)
                {
                    consumes = arg.consumes;
                }
            }
        }

        private void BackScene()
        {
            // Reuses the manager's current loading screen if there is one; otherwise a new one is
            // opened.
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
            flareSound.Play();
        }

        private void OnDisable()
        {
            flareSound.Stop();
        }
    }
}
