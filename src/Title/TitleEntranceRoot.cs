/*
 * Runs the title screen's tap-to-start. A tap on the event trigger plays a sound effect and, if a
 * sign-in happened before, waits for the GooglePlayGamesWrapper sign-in. It then steps the
 * TitleSceneRoot facade until the facade completes or aborts. The tapEnabled flag and the
 * tap-to-start marker change together, so taps are ignored while an entry runs, and an abort turns
 * them back on for another try. Init must run before any tap is accepted.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.UICanvas;
using Belretec.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Elrezo;

namespace Belretec.Title
{
    public class TitleEntranceRoot : UICanvasBehaviour
    {
        private static readonly string PrefabPath = "Prefabs/Title/TitleEntranceUI";

        [SerializeField]
        SingleTouchEventTrigger eventTrigger;
        [SerializeField]
        Transform tapToStart;
        [SerializeField]
        ManagedAudioSource touchToStartSE;
        bool tapEnabled;

        public static TitleEntranceRoot Open(Scene scene)
        {
            return SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByFullPath<TitleEntranceRoot>(PrefabPath);
        }

        public static TitleEntranceRoot OpenByPrefab(Scene scene, GameObject originalPrefab)
        {
            return SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasPrefab<TitleEntranceRoot>(originalPrefab);
        }

        public void Init()
        {
            TapEnabled(true);
            eventTrigger.PointerClick.AddListener(OnPointerClick);
        }

        public void TapEnabled(bool enabled)
        {
            tapEnabled = enabled;
            tapToStart.gameObject.SetActive(enabled);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!tapEnabled)
            {
                return;
            }
            // Turning taps off first keeps repeated clicks from starting a second Entry coroutine.
            TapEnabled(false);
            StartCoroutine(Entry());
        }

        IEnumerator Entry()
        {
            var isAborted = false;
            touchToStartSE.Play();
            // ログイン済みならサインインを試みる
            if (GooglePlayGamesWrapper.IsSignedInBefore())
            {
                var authFinished = false;
                GooglePlayGamesWrapper.SignIn((ret) =>
                {
                    authFinished = true;
                });
                // The loop waits for the sign-in callback whatever its result, because ret is not
                // checked.
                while (!authFinished)
                {
                    yield return null;
                }
            }
            // Each DoNext step is awaited in turn. Its abort callback sets isAborted, which ends
            // the loop, and turns taps back on so the player can start over.
            while (!OneSceneSingletonMonoBehaviour<TitleSceneRoot>.Instance.Facade.IsCompleted && !isAborted)
            {
                yield return OneSceneSingletonMonoBehaviour<TitleSceneRoot>.Instance.Facade.DoNext(() =>
                {
                    isAborted = true;
                    Reset();
                }
               );
            }
        }

        void Reset()
        {
            TapEnabled(true);
        }

        override public bool OnSystemBack()
        {
            return false;
        }
    }
}
