/*
 * Provides full-screen loading canvases and their open and close sequences. The shared factory
 * returns the screen already held by SceneTransitionManager when its type matches exactly;
 * otherwise it instantiates a prefab, links any existing screen as the one to replace, and moves
 * the new screen into the IndependentSingletonMonoBehaviours scene. A screen is driven either by
 * DoLoading, which runs preload and opening in parallel, then the load action, postload and
 * closing before destroying itself, or by Open and Close, which register it with that scene's
 * CanvasStack. The fade subclasses compute FadeAlpha in their coroutines and copy it to the
 * CanvasGroup in Update only while IsAnimating, and the talk variant delays closing until its talk
 * has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Common.UI.SceneTransition
{
    [RequireComponent(typeof(CanvasGroup))]
    public class LoadingScreen : Belretec.Common.UI.UICanvas.UICanvasBehaviour
    {
        /// <summary>
        /// Set only by the open animations; once true, OpenIEnumerator returns at once and the fade
        /// subclasses skip their fade-in.
        /// </summary>
        protected bool isOpened = false;

        public virtual bool IsAnimating { get; protected set; }

        public static T CreateLoadingScreen<T>(string prefabPath) where T : LoadingScreen
        {
            return CreateLoadingScreen<T>(() => {
                return Resources.Load<T>(prefabPath);
            });
        }

        public static T CreateLoadingScreen<T>(T prefab) where T : LoadingScreen
        {
            return CreateLoadingScreen<T>(() => prefab);
        }

        /// <summary>
        /// GetType is compared exactly, so a subclass of T does not count as the same screen. A
        /// screen of another type only logs an error; a new screen is still built and records it as
        /// OldScreen so OpenIEnumerator can replace it.
        /// </summary>
        private static T CreateLoadingScreen<T>(Func<T> getPrefab) where T : LoadingScreen
        {
            // ローディング画面が表示中なら、原則それを使用する。クエストの再挑戦時など。
            var existingScreen = SceneTransitionManager.Instance.LoadingScreen;
            if (existingScreen != null)
            {
                if (existingScreen.GetType().Equals(typeof(T)))
                {
                    Debug.Log("Same loadingScreen already exists");
                    return existingScreen as T;
                }
                else
                {
                    Debug.LogError("Another loadingScreen of a different type exists!");
                }
            }

            // The prefab is only fetched when no matching screen exists, so Resources.Load is
            // skipped when one is reused.
            var prefab = getPrefab();
            if (prefab == null)
            {
                Debug.LogWarning("cannot load " + typeof(T).Name);
                return null;
            }
            var screen = GameObject.Instantiate(prefab);
            if (screen == null)
            {
                Debug.LogWarning("cannot instantiate");
                return null;
            }
            if (existingScreen != null)
            {
                screen.OldScreen = existingScreen;
            }
            // The screen lives in the same scene whose CanvasStack OpenIEnumerator and
            // CloseIEnumerator use.
            var scene = ScenePath.IndependentSingletonMonoBehaviours;
            SceneManager.MoveGameObjectToScene(screen.gameObject, scene.GetScene());
            return screen;
        }

        public virtual IEnumerator DoLoading(IEnumerator preloadAsync, Action load, IEnumerator postloadAsync)
        {
            gameObject.SetActive(true);

            // The load action runs only after both the preload and the opening animation have
            // finished.
            var parallelOperations = new List<IEnumerator>();
            parallelOperations.Add(preloadAsync);
            parallelOperations.Add(OpenLoadingScreenAnimation());//これが終わるのは十分条件
            yield return CoroutineRunner.Instance.SafeStartCoroutinesParallel(parallelOperations);

            load.SafeCall();

            yield return CoroutineRunner.Instance.SafeStartCoroutine(postloadAsync);
            yield return CoroutineRunner.Instance.SafeStartCoroutine(CloseLoadingScreenAnimation());
            // DoLoading never touches the CanvasStack and ends by destroying its own GameObject,
            // so the screen is not available afterwards.
            GameObject.Destroy(this.gameObject);
        }

        public Coroutine Open(Action callback = null)
        {
            // Activating first matters because Unity cannot start a coroutine on an inactive
            // GameObject.
            gameObject.SetActive(true);
            return StartCoroutine(OpenIEnumerator(callback));
        }

        public IEnumerator OpenIEnumerator(Action callback = null)
        {
            if(isOpened)
            {
                yield break;
            }

            
            var canvasStack = Belretec.Common.UI.UICanvas.CanvasStack.GetInstance(ScenePath.IndependentSingletonMonoBehaviours);

            // The old screen is removed only after the new opening animation ends, so it stays in
            // place underneath until then; it is destroyed when its IsPrefab is true and only
            // deactivated otherwise.
            if (OldScreen != null)
            {
                canvasStack.ReplaceCanvas(this.gameObject, OldScreen);
                yield return StartCoroutine(OpenLoadingScreenAnimation());
                if (OldScreen.IsPrefab)
                {
                    GameObject.Destroy(OldScreen.gameObject);
                }
                else
                {
                    OldScreen.gameObject.SetActive(false);
                }
            }
            else
            {
                canvasStack.OpenCanvas(this.gameObject);
                yield return StartCoroutine(OpenLoadingScreenAnimation());
            }

            callback.SafeCall();
        }

        public Coroutine Close(Action callback = null)
        {
            return StartCoroutine(CloseIEnumerator(callback));
        }

        public IEnumerator CloseIEnumerator(Action callback = null)
        {
            // The callback runs after the closing animation but before the canvas is taken off the
            // stack.
            yield return StartCoroutine(CloseLoadingScreenAnimation());
            callback.SafeCall();
            Belretec.Common.UI.UICanvas.CanvasStack.GetInstance(ScenePath.IndependentSingletonMonoBehaviours).CloseCanvas(this);
        }

        /// <summary>
        /// The base animations just wait one frame and set the flags; subclasses override them with
        /// real animations.
        /// </summary>
        protected virtual IEnumerator OpenLoadingScreenAnimation()
        {
            yield return null;
             
            IsAnimating = false;
            isOpened = true;
        }

        protected virtual IEnumerator CloseLoadingScreenAnimation()
        {
            yield return null;

            IsAnimating = false;
        }

        /// <summary>
        /// Set only by the factory, to the screen that was current when this one was created.
        /// </summary>
        private LoadingScreen OldScreen = null;
    }

    public static class LoadingScreenExtensions
    {
        public static Coroutine SafeClose(this LoadingScreen screen, Action callback = null)
        {
            // Unity's overloaded null check also catches a destroyed screen. For a missing or
            // inactive screen, a one-frame coroutine on CoroutineRunner still calls the callback,
            // so callers always get a Coroutine and their callback.
            if (screen == null || screen.gameObject.activeInHierarchy == false)
            {
                return CoroutineRunner.Instance.SafeStartCoroutine(BlankCallbackIEnumerator(callback));
            }
            else
            {
                return screen.Close(callback);
            }
        }

        public static IEnumerator SafeCloseIEnumerator(this LoadingScreen screen, Action callback = null)
        {
            // Unlike SafeClose, only null is checked here, not whether the screen is active.
            if (screen == null)
            {
                return BlankCallbackIEnumerator(callback);
            }
            else
            {
                return screen.CloseIEnumerator(callback);
            }
        }

        private static IEnumerator BlankCallbackIEnumerator(Action callback = null)
        {
            yield return null;
            callback.SafeCall();
        }
    }

    /// <summary>
    /// Fades its CanvasGroup in on open and out on close over fadeTime seconds.
    /// </summary>
    public class BattleLoadingFadeScreen : LoadingScreen
    {
        [SerializeField]
        protected CanvasGroup canvasGroup;

        [SerializeField]
        protected RectTransform backgroundTransform;

        [SerializeField]
        protected TilePatternBackground tilePatternBackgroundPrefab;

        [SerializeField]
        protected TransitionAPIObserver apiObserver;

        private static readonly string PrefabPath = "Prefabs/Common/BattleLoadingUI";

        [SerializeField]
        public float fadeTime = 0.1f;

        public float FadeAlpha { get; protected set; }
        protected bool IsDialogOpened
        {
            get { return apiObserver != null && apiObserver.IsDialogOpened; }
        }

        public BattleLoadingFadeScreen()
        {
            FadeAlpha = 0;
            IsAnimating = false;
        }

        /// <summary>
        /// The factory may return a screen that has already opened, in which case Open ends at once
        /// because isOpened is set.
        /// </summary>
        public static BattleLoadingFadeScreen OpenBattleLoadingScreen()
        {
            var screen = CreateBattleLoadingScreen();
            if (screen != null)
            {
                screen.Open();
            }
            return screen;
        }

        public static BattleLoadingFadeScreen CreateBattleLoadingScreen()
        {
            return CreateLoadingScreen<BattleLoadingFadeScreen>(PrefabPath);
        }
        

        private void Start()
        {
            var tilePatternBackground = CommonUIInstantiater.CardUIBackgroundUsingPrefab(tilePatternBackgroundPrefab, backgroundTransform);
        }

        protected override IEnumerator OpenLoadingScreenAnimation()
        {
            // A non-positive fadeTime skips the fade, which also keeps time / fadeTime from
            // dividing by zero; in that case isOpened stays false.
            if (IsAnimating || fadeTime <= 0f || isOpened == true)
            {
                yield break;
            }

            IsAnimating = true;
            var time = 0f;
            // With fadeTime 0.1 and frames of 0.025 s, FadeAlpha steps roughly 0, 0.25, 0.5, 0.75
            // and the loop ends near time 0.1, never reaching 1 inside it.
            while (time < fadeTime)
            {
                FadeAlpha = Mathf.Lerp(0f, 1f, time / fadeTime);
                time += Time.deltaTime;
                yield return null;
            }
            // Set directly because the loop's last FadeAlpha is below 1 and Update stops copying
            // once IsAnimating is false.
            canvasGroup.alpha = 1f;
            IsAnimating = false;
            isOpened = true;
        }

        protected override IEnumerator CloseLoadingScreenAnimation()
        {
            if (IsAnimating || fadeTime <= 0f)
            {
                yield break;
            }

            IsAnimating = true;
            var time = 0f;
            // While a dialog is open the timer is reset and alpha held at 1, so the fade-out
            // restarts from full once the dialog closes.
            while (time < fadeTime || IsDialogOpened)
            {
                if (IsDialogOpened)
                {
                    time = 0f;
                    FadeAlpha = 1f;
                }
                else
                {
                    FadeAlpha = Mathf.Lerp(1f, 0f, time / fadeTime);
                    time += Time.deltaTime;
                }
                yield return null;
            }
            canvasGroup.alpha = 0f;
            IsAnimating = false;
        }

        /// <summary>
        /// Copies FadeAlpha to the CanvasGroup only during a fade; the final values are written by
        /// the coroutines themselves.
        /// </summary>
        protected virtual void Update()
        {
            if (IsAnimating == false)
            {
                return;
            }
            canvasGroup.alpha = FadeAlpha;
        }
    }

    /// <summary>
    /// Same fade behaviour as BattleLoadingFadeScreen, with a choice between a tips prefab and a
    /// simple prefab.
    /// </summary>
    public class NowLoadingFadeScreen : LoadingScreen
    {
        [SerializeField]
        protected CanvasGroup canvasGroup;

        [SerializeField]
        protected RectTransform backgroundTransform;

        [SerializeField]
        protected TilePatternBackground tilePatternBackgroundPrefab;

        [SerializeField]
        protected TransitionAPIObserver apiObserver;

        private static readonly string PrefabPath = "Prefabs/Common/NowLoadingUI";
        private static readonly string SimplePrefabPath = "Prefabs/Common/SimpleNowLoadingUI";

        [SerializeField]
        public float fadeTime = 0.1f;

        public float FadeAlpha { get; protected set; }
        protected bool IsDialogOpened
        {
            get { return apiObserver != null && apiObserver.IsDialogOpened; }
        }

        public NowLoadingFadeScreen()
        {
            FadeAlpha = 0;
            IsAnimating = false;
        }

        public static NowLoadingFadeScreen OpenNowLoadingScreen(bool tips = true)
        {
            var screen = CreateNowLoadingScreen(tips);
            if (screen != null)
            {
                screen.Open();
            }
            return screen;
        }

        public static NowLoadingFadeScreen CreateNowLoadingScreen(bool tips = true)
        {
            // Logs the time since startup in milliseconds with three decimals.
            Debug.LogWarning("### Before Create Now Loading Screen: " + (Time.realtimeSinceStartup * 1000f).ToString("n3"));
            NowLoadingFadeScreen result;
            
             
            // The ResidentPrefabs prefabs are used once that instance exists and its
            // LeagueIconPrefab is set; tips picks NowLoadingFadeScreenPrefab, otherwise
            // SimpleNowLoadingFadeScreenPrefab.
            if (ResidentPrefabs.Instance !=null && ResidentPrefabs.Instance.LeagueIconPrefab != null)
            {
                var nowLoadingUI = tips ? ResidentPrefabs.Instance .NowLoadingFadeScreenPrefab: ResidentPrefabs.Instance.SimpleNowLoadingFadeScreenPrefab;
                result = CreateLoadingScreen<NowLoadingFadeScreen>(nowLoadingUI);

                Debug.LogWarning("### After Create Now Loading Screen: " + (Time.realtimeSinceStartup * 1000f).ToString("n3"));
                return result;
            }

            //ResidentPrefabsがロードされる前にGuild.Create()が呼ばれた場合、ロードされていないPrefabにアクセスしてしまうためここでロード
            Debug.LogWarning("load and build now loading ui. cannot find now loading ui");
            // The fallback loads from Resources with the same tips choice, e.g. tips false loads
            // SimplePrefabPath.
            result = CreateLoadingScreen<NowLoadingFadeScreen>(tips ? PrefabPath : SimplePrefabPath);
            return result;
        }

        private void Start()
        {
            Debug.LogWarning("### Begin Start: " + this.GetType().Name + " - " + (Time.realtimeSinceStartup * 1000f).ToString("n3"));
            var tilePatternBackground = CommonUIInstantiater.CardUIBackgroundUsingPrefab(tilePatternBackgroundPrefab, backgroundTransform);
            Debug.LogWarning("### End Start: " + this.GetType().Name + " - " + (Time.realtimeSinceStartup * 1000f).ToString("n3"));
        }

        protected override IEnumerator OpenLoadingScreenAnimation()
        {
            // Same fade-in rules as the battle screen: skipped while animating, with a
            // non-positive fadeTime or once opened.
            if (IsAnimating || fadeTime <= 0f || isOpened == true)
            {
                yield break;
            }

            IsAnimating = true;
            var time = 0f;
            while (time < fadeTime)
            {
                FadeAlpha = Mathf.Lerp(0f, 1f, time / fadeTime);
                time += Time.deltaTime;
                yield return null;
            }
            canvasGroup.alpha = 1f;
            IsAnimating = false;
            isOpened = true;
        }

        protected override IEnumerator CloseLoadingScreenAnimation()
        {
            if (IsAnimating || fadeTime <= 0f)
            {
                yield break;
            }

            IsAnimating = true;
            var time = 0f;
            // The fade-out holds at full alpha and restarts its timer for as long as a dialog is
            // open.
            while (time < fadeTime || IsDialogOpened)
            {
                if (IsDialogOpened)
                {
                    time = 0f;
                    FadeAlpha = 1f;
                }
                else
                {
                    FadeAlpha = Mathf.Lerp(1f, 0f, time / fadeTime);
                    time += Time.deltaTime;
                }
                yield return null;
            }
            canvasGroup.alpha = 0f;
            IsAnimating = false;
        }

        protected virtual void Update()
        {
            if (IsAnimating == false)
            {
                return;
            }
            canvasGroup.alpha = FadeAlpha;
        }
    }

    /// <summary>
    /// Adds a talk that starts after the fade-in and must finish before the fade-out, plus a tips
    /// view shown when the talk's callback fires.
    /// </summary>
    public class NowLoadingFadeScreenWithTalk : NowLoadingFadeScreen
    {
        private static readonly string PrefabPath = "Prefabs/Common/NowLoadingUIWithTalk";
        private static readonly string PrefabPathForQuest = "Prefabs/Common/QuestLoadingUIWithTalk";

        [SerializeField]
        private NowLoadingTalkRoot talkRoot;

        [SerializeField]
        private GraphicTipsViewInstantiater tipsInstantiater;

        /// <summary>
        /// Set by Init and handed to talkRoot.Init when the opening animation ends, so Init has to
        /// come before Open.
        /// </summary>
        private long scenarioId;
        private System.Action onInited;

        public NowLoadingFadeScreenWithTalk()
        {
        }

        public static NowLoadingFadeScreenWithTalk OpenNowLoadingScreenWithTalk(long scenarioId, System.Action onInited)
        {
            var screen = NowLoadingFadeScreenWithTalk.CreateNowLoadingScreenWithTalk();
            if (screen != null)
            {
                screen.Init(scenarioId, onInited);
                screen.Open();
                screen.preloadTips();
            }

            return screen;
        }

        public static NowLoadingFadeScreenWithTalk CreateNowLoadingScreenWithTalk()
        {
            var screen = CreateLoadingScreen<NowLoadingFadeScreenWithTalk>(PrefabPath);
            if (screen != null)
            {
                screen.preloadTips();
            }

            return screen;
        }
        public static NowLoadingFadeScreenWithTalk CreateQuestLoadingScreenWithTalk()
        {
            var screen = CreateLoadingScreen<NowLoadingFadeScreenWithTalk>(PrefabPathForQuest);
            if (screen != null)
            {
                screen.preloadTips();
            }

            return screen;
        }

        /// <summary>
        /// Loads the tips view and hides it so it stays invisible and ignores input until the talk
        /// shows it.
        /// </summary>
        private void preloadTips()
        {
            tipsInstantiater.Load();
            HideTipsView();
        }

        public void Init(long scenarioId, System.Action onInited)
        {
            this.scenarioId = scenarioId;
            this.onInited = onInited;
        }

        public void SkipTalk()
        {
            if (talkRoot.IsTalking == true)
            {
                talkRoot.OnClickSkip();
            }
        }

        protected override IEnumerator OpenLoadingScreenAnimation()
        {
            // Running the base fade as a nested enumerator means the talk starts only after the
            // fade-in; the last argument shows the tips view.
            yield return base.OpenLoadingScreenAnimation();

            talkRoot.Init(scenarioId, onInited, () =>
            {
                ShowTipsView();
            });
        }

        protected override IEnumerator CloseLoadingScreenAnimation()
        {
            // Closing waits until the talk has been set up and is no longer talking, so the
            // fade-out never cuts into it.
            while (talkRoot.IsInited == false || talkRoot.IsTalking == true)
            {
                yield return null;
            }

            yield return base.CloseLoadingScreenAnimation();
        }

        private void HideTipsView()
        {
            // The view may not exist yet, in which case nothing changes.
            if (tipsInstantiater.View == null)
            {
                return;
            }

            tipsInstantiater.View.canvasGroup.alpha = 0;
            tipsInstantiater.View.canvasGroup.blocksRaycasts = false;
            tipsInstantiater.View.canvasGroup.interactable = false;

        }

        private void ShowTipsView()
        {
            if (tipsInstantiater.View == null)
            {
                return;
            }

            tipsInstantiater.View.canvasGroup.alpha = 1;
            tipsInstantiater.View.canvasGroup.blocksRaycasts = true;
            tipsInstantiater.View.canvasGroup.interactable = true;

            tipsInstantiater.View.OnChangePage(0);
        }
    }
}
