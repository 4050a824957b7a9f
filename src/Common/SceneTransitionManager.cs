/*
 * Keeps track of which scenes are loaded and which one is active, and moves between them by
 * loading scenes additively and unloading the ones no longer needed. Push, pop and replace calls
 * choose a target SceneInfo, pick a loading screen, and hand off to LoadScene. LoadSceneCR waits
 * for that screen to finish animating, runs the before-load hooks, loads the scene, activates it
 * if it is CurrentScene, unloads the other scenes, and then calls back so the scene's
 * ISceneStarter is run. Twin mode keeps two scenes loaded at once and swaps which one is current,
 * pausing and restarting them instead of reloading. IsTransitioning blocks new push or pop calls
 * until CompleteAndCloseLoading closes the loading screen.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Elrezo;
using Belretec.Battle;
using Belretec.Common.UI;
using Belretec.Common.UI.SceneTransition;
using Belretec.Common.UI.TapEffect;
using Belretec.Network.API;
using Belretec.Settings;
using Belretec.Title;

namespace Belretec.Common
{
    public class SceneTransitionManager : IndependentSingletonMonoBehaviour<SceneTransitionManager>, IAutoCreate
    {
        /// <summary>
        /// Per-scene load status kept in LoadInfo. Loading states are cleared to Loaded by
        /// LoadSceneCR or to NotLoaded by UnloadScene, and LoadingCanceled marks a load whose
        /// result will be unloaded as soon as its async load finishes.
        /// </summary>
        public enum LoadState
        {
            Loaded,
            NotLoaded,
            LoadingReplace,
            LoadingTwin,
            LoadingCanceled,
        }

        /// <summary>
        /// Chooses which loading state LoadScene records, and so which set of scenes LoadSceneCR
        /// unloads once the load completes.
        /// </summary>
        private enum LoadType
        {
            LoadReplace,
            LoadTwin,
        }

        /// <summary>
        /// Settings applied to a scene each time it becomes active: a preferred frame rate, whether
        /// the touch effect is shown, and, in the generic subclass, which API observer type the
        /// scene needs.
        /// </summary>
        public abstract class SceneSetting
        {
            protected const int defaultFrameRate = 30;

            public readonly int frameRate;
            public readonly bool touchEffectVisible;

            public SceneSetting(int frameRate = defaultFrameRate, bool touchEffectVisible = true)
            {
                this.frameRate = frameRate;
                this.touchEffectVisible = touchEffectVisible;
            }

            public abstract void Apply(SceneInfo scene);

            /// <summary>
            /// Title and Battle have their own settings; any other ScenePath falls back to
            /// DefaultSceneSetting through Get.
            /// </summary>
            static readonly Dictionary<ScenePath, SceneSetting> settingDictionary = new Dictionary<ScenePath, SceneSetting>
            {
                {
                    ScenePath.Title,
                    new SceneSetting<TitleAPIObserver>(30, true)
                },
                {
                    ScenePath.Battle,
                    new SceneSetting<BattleAPIObserver>(60, false)
                },
            };

            /// <summary>
            /// Builds a new instance on every read, so scenes not in the dictionary never share one
            /// default object.
            /// </summary>
            static SceneSetting DefaultSceneSetting
            {
                get { return new SceneSetting<BasicAPIObserver>(defaultFrameRate, true); }
            }

            /// <summary>
            /// Example: Get(ScenePath.Battle) returns the 60 fps entry with the touch effect off,
            /// and an unlisted path returns a fresh 30 fps entry with the touch effect on.
            /// </summary>
            public static SceneSetting Get(ScenePath scenePath)
            {
                SceneSetting setting;
                return settingDictionary.TryGetValue(scenePath, out setting) ? setting : DefaultSceneSetting;
            }

        }

        /// <summary>
        /// T fixes the observer type the scene must have, so a single Apply can create the right
        /// observer and register it with the error handler.
        /// </summary>
        public class SceneSetting<T> : SceneSetting where T : APIObserver, IAPIErrorHandler
        {
            public SceneSetting(int frameRate = defaultFrameRate, bool touchEffectVisible = true)
                : base(frameRate, touchEffectVisible)
            {
            }

            public override void Apply(SceneInfo scene)
            {
                // The user's LocalSetting wins over the scene value. Only BattleOnly60 uses this
                // setting's frameRate, so with it Battle runs at 60 and Title at 30, while
                // Always30 and Always60 ignore the scene.
                switch (LocalSetting.FrameRate)
                {
                    case FrameRate.Always30:
                        Application.targetFrameRate = 30;
                        break;
                    case FrameRate.BattleOnly60:
                        Application.targetFrameRate = frameRate;
                        break;
                    case FrameRate.Always60:
                        Application.targetFrameRate = 60;
                        break;
                }

                // An observer made on an earlier activation is kept in SceneInfo and reused, so
                // returning to a scene does not create a second one.
                var observer = scene.apiObserver as T;
                if (observer == null)
                {
                    if (scene.apiObserver != null)
                    {
                        Debug.LogError($"Already set SceneInfo apiObserver is not type {typeof(T).Name}!");
                    }
                    // When the stored observer has the wrong type, it is logged and then replaced
                    // by a new T. The new observer is moved into the scene being activated so that
                    // it is unloaded together with that scene.
                    observer = APIObserver.Create<T>();
                    scene.apiObserver = observer;
                    SceneManager.MoveGameObjectToScene(scene.apiObserver.gameObject, scene.GetScene());
                }

                // Runs on every activation, so the handler for the active scene's observer is
                // registered again even when the observer is reused.
                ErrorHandlingController.Instance.RegisterSceneErrorHandler(observer);
                TouchEffectCanvas.Instance.SetEnabled(touchEffectVisible);
            }
        }

        /// <summary>
        /// Set only by Init; push, pop, force and swap calls log an error and do nothing while it
        /// is false.
        /// </summary>
        bool isInited = false;

        /// <summary>
        /// Lifecycle events take a SceneEventArgs carrying the ScenePath. BeforeSceneLoad handlers
        /// may call RegisterBeforeSceneLoadEvent to delay the load until their coroutines end.
        /// </summary>
        public event EventHandler<SceneEventArgs> BeforeSceneLoad;

        public event EventHandler<SceneEventArgs> AfterSceneLoad;

        public event EventHandler<SceneEventArgs> BeforeSceneUnload;

        public event EventHandler<SceneEventArgs> AfterSceneActivate;

        public event EventHandler<SceneEventArgs> BeforeSceneDeactivate;

        /// <summary>
        /// Set to true by every transition method. Within this class only CompleteAndCloseLoadingCR
        /// sets it back to false, so callers must close the loading screen before PushScene or
        /// PopScene will run again.
        /// </summary>
        public bool IsTransitioning { get; protected set; }

        public bool IsLoadingScreenAnimating { get { return LoadingScreen != null && LoadingScreen.IsAnimating; } }

        /// <summary>
        /// Scenes left by PushScene, most recent on top. Only PopScene and PopSceneWithSavedData
        /// take from it, and ClearStack drops it.
        /// </summary>
        protected Stack<SceneInfo> sceneStack = new Stack<SceneInfo>();

        public SceneInfo CurrentScene { get; protected set; }

        public SceneInfo ActiveScene { get; protected set; }

        /// <summary>
        /// Reads the data stored on CurrentScene by the PushScene that left it; GetSavedData gives
        /// a typed view of it.
        /// </summary>
        public object SavedData { get { return CurrentScene.savedData; } }

        public object CurrentSceneArg { get; protected set; }

        public LoadingScreen LoadingScreen { get; protected set; }

        /// <summary>
        /// Records firstScene as the current, active and loaded scene without loading it, so it
        /// expects that scene to be open in Unity already. Calls after the first one only log a
        /// warning.
        /// </summary>
        public void Init(ScenePath firstScene)
        {
            if (isInited)
            {
                Debug.LogWarning($"SceneTransitionManager is already inited!");
                return;
            }
            Debug.Log($"Init SceneTransitionManager with {firstScene.sceneName}");
            CurrentScene = GetSceneInfo(firstScene);
            ActiveScene = CurrentScene;
            // Marking it Loaded lets the first replace load unload this scene, and lets
            // EnterTwinMode accept it.
            GetLoadInfo(CurrentScene).loadState = LoadState.Loaded;
            isInited = true;
        }

        public void ClearStack()
        {
            sceneStack.Clear();
        }

        /// <summary>
        /// The outgoing scene is stacked with savedData and its SceneInfo is kept, but its Unity
        /// scene is not unloaded here: LoadSceneCR unloads it after the new scene has loaded,
        /// because the load is a replace load.
        /// </summary>
        public void PushScene(ScenePath scenePath, LoadingScreen loadingScreen, object sceneArg = null, object savedData = null, Action callback = null)
        {
            if (!isInited)
            {
                Debug.LogError($"SceneTransitionManager has not been initialized!");
                return;
            }
            if (IsTransitioning)
            {
                Debug.LogError("already loading other scene");
                return;
            }
            ExitTwinMode();
            IsTransitioning = true;
            // savedData goes on the outgoing scene, not the new one, so PopSceneWithSavedData can
            // later pass it back as that scene's argument.
            CurrentScene.savedData = savedData;
            sceneStack.Push(CurrentScene);
            CurrentScene = GetSceneInfo(scenePath);
            CurrentSceneArg = sceneArg;
            // A given loading screen always replaces the stored one; with null, an open screen is
            // reused, and a fade screen is opened only when none is held.
            if (loadingScreen != null)
            {
                LoadingScreen = loadingScreen;
            }
            else if (LoadingScreen == null)
            {
                LoadingScreen = NowLoadingFadeScreen.OpenNowLoadingScreen(true);
            }
            // The starter runs only after LoadSceneCR has activated the new scene and unloaded the
            // others, and the caller's callback comes after the starter.
            LoadScene(CurrentScene, LoadType.LoadReplace, () =>
            {
                ApplySceneStarter(CurrentScene);
                callback.SafeCall();
            });
        }

        /// <summary>
        /// Returns to the scene below the top of the stack with a new sceneArg. An empty stack only
        /// logs a warning, and the savedData stored on the popped scene is not cleared.
        /// </summary>
        public void PopScene(LoadingScreen loadingScreen, object sceneArg = null, Action callback = null)
        {
            if (!isInited)
            {
                Debug.LogError($"SceneTransitionManager has not been initialized!");
                return;
            }

            if (IsTransitioning)
            {
                Debug.LogError("already loading other scene");
                return;
            }

            if (sceneStack.Count == 0)
            {
                Debug.LogWarning("Scene stack is empty");
                return;
            }
            ExitTwinMode();
            IsTransitioning = true;
            CurrentScene = sceneStack.Pop();
            CurrentSceneArg = sceneArg;
            if (loadingScreen != null)
            {
                LoadingScreen = loadingScreen;
            }
            else if (LoadingScreen == null)
            {
                LoadingScreen = NowLoadingFadeScreen.OpenNowLoadingScreen(true);
            }
            LoadScene(CurrentScene, LoadType.LoadReplace, () =>
            {
                ApplySceneStarter(CurrentScene);
                callback.SafeCall();
            });
        }

        /// <summary>
        /// Same as PopScene except that the argument is the savedData stored when that scene was
        /// pushed; an empty stack logs an error here instead of a warning.
        /// </summary>
        public void PopSceneWithSavedData(LoadingScreen loadingScreen, Action callback = null)
        {
            if (!isInited)
            {
                Debug.LogError($"SceneTransitionManager has not been initialized!");
                return;
            }

            if (IsTransitioning)
            {
                Debug.LogError("already loading other scene");
                return;
            }

            if (sceneStack.Count == 0)
            {
                Debug.LogError("Scene stack is empty");
                return;
            }
            ExitTwinMode();
            IsTransitioning = true;
            CurrentScene = sceneStack.Pop();
            CurrentSceneArg = CurrentScene.savedData;
            if (loadingScreen != null)
            {
                LoadingScreen = loadingScreen;
            }
            else if (LoadingScreen == null)
            {
                LoadingScreen = NowLoadingFadeScreen.OpenNowLoadingScreen(true);
            }
            LoadScene(CurrentScene, LoadType.LoadReplace, () =>
            {
                ApplySceneStarter(CurrentScene);
                callback.SafeCall();
            });
        }

        /// <summary>
        /// Unlike push and pop, this does not check IsTransitioning, and it leaves the stack
        /// unchanged. It unloads the active scene first and then loads the target.
        /// </summary>
        public void ForceReplaceScene(ScenePath scenePath, LoadingScreen loadingScreen = null, object sceneArg = null, Action callback = null)
        {
            if (!isInited)
            {
                Debug.LogError($"SceneTransitionManager has not been initialized!");
                return;
            }
            // Replacing a scene with itself is sent to ForceReloadActiveScene, because LoadScene
            // refuses a scene whose state is already Loaded.
            if (GetSceneInfo(scenePath) == ActiveScene)
            {
                Debug.Log($"ForceReplaceScene target scene {scenePath.sceneName} is the same as current scene, reloading.");
                ForceReloadActiveScene(loadingScreen, sceneArg, callback);
                return;
            }
            IsTransitioning = true;
            if (loadingScreen != null)
            {
                LoadingScreen = loadingScreen;
            }
            else if (LoadingScreen == null)
            {
                LoadingScreen = NowLoadingFadeScreen.OpenNowLoadingScreen(true);
            }
            // The scene change is put off until the loading screen stops animating, so the old
            // scene stays visible under the screen while it opens.
            WaitWhileLoadingScreenIsAnimating(() =>
            {
                ExitTwinMode();
                CurrentScene = GetSceneInfo(scenePath);
                CurrentSceneArg = sceneArg;
                // UnloadScene clears ActiveScene, so when the new scene loads ActivateScene has no
                // previous scene and raises no BeforeSceneDeactivate event.
                UnloadScene(ActiveScene);
                LoadScene(CurrentScene, LoadType.LoadReplace, () =>
                {
                    ApplySceneStarter(CurrentScene);
                    callback.SafeCall();
                });
            });
        }

        /// <summary>
        /// Unloads the active scene and loads it again. The unload sets its state to NotLoaded,
        /// which lets LoadScene accept it, and clears ActiveScene, which lets ActivateScene run for
        /// the same SceneInfo.
        /// </summary>
        public void ForceReloadActiveScene(LoadingScreen loadingScreen = null, object sceneArg = null, Action callback = null)
        {
            if (!isInited)
            {
                Debug.LogError($"SceneTransitionManager has not been initialized!");
                return;
            }
            if (ActiveScene == null)
            {
                Debug.LogError($"Cannot ForceReloadActiveScene, because ActiveScene is null!");
                return;
            }
            IsTransitioning = true;
            if (loadingScreen != null)
            {
                LoadingScreen = loadingScreen;
            }
            else if (LoadingScreen == null)
            {
                LoadingScreen = NowLoadingFadeScreen.OpenNowLoadingScreen(true);
            }
            WaitWhileLoadingScreenIsAnimating(() =>
            {
                ExitTwinMode();
                CurrentScene = ActiveScene;
                CurrentSceneArg = sceneArg;
                // The state returns to NotLoaded at once, so any stored apiObserver reference in
                // the SceneInfo survives while the Unity scene holding it is unloaded.
                UnloadScene(CurrentScene);
                LoadScene(CurrentScene, LoadType.LoadReplace, () =>
                {
                    ApplySceneStarter(CurrentScene);
                    callback.SafeCall();
                });
            });
        }

        public Option<T> GetCurrentSceneArg<T>() where T : class
        {
            return GetSceneArg<T>(CurrentScene.scenePath);
        }

        /// <summary>
        /// Outside twin mode only the current scene has an argument. In twin mode each twin keeps
        /// its own, for example GetSceneArg&lt;T&gt;(second twin's path) returns
        /// twinSecondSceneArg. A path that matches neither gives None.
        /// </summary>
        public Option<T> GetSceneArg<T>(ScenePath scenePath) where T : class
        {
            if (!InTwinMode)
            {
                if (CurrentScene.scenePath == scenePath)
                {
                    return GetSceneArg<T>(CurrentSceneArg);
                }
                return Option.None<T>();
            }
            if (twinFirstScene.scenePath == scenePath)
            {
                return GetSceneArg<T>(twinFirstSceneArg);
            }
            if (twinSecondScene.scenePath == scenePath)
            {
                return GetSceneArg<T>(twinSecondSceneArg);
            }
            return Option.None<T>();
        }

        /// <summary>
        /// Yields None both for a null argument and for one that is not a T.
        /// </summary>
        Option<T> GetSceneArg<T>(object sceneArg) where T : class
        {
            var arg = sceneArg as T;
            return arg == null ? Option<T>.None() : Option<T>.Some(arg);
        }

        /// <summary>
        /// Same cast rule as the argument lookup, applied to CurrentScene.savedData.
        /// </summary>
        public Option<T> GetSavedData<T>() where T : class
        {
            var data = SavedData as T;
            return data == null ? Option<T>.None() : Option<T>.Some(data);
        }

        /// <summary>
        /// Runs callback in the same call when no loading screen is animating, and otherwise polls
        /// once per frame in a coroutine, so callers must not rely on it having run when this
        /// returns.
        /// </summary>
        public void WaitWhileLoadingScreenIsAnimating(Action callback)
        {
            if (IsLoadingScreenAnimating)
            {
                StartCoroutine(WaitWhileLoadingScreenIsAnimatingCR(callback));
            }
            else
            {
                callback.SafeCall();
            }
        }

        private IEnumerator WaitWhileLoadingScreenIsAnimatingCR(Action callback)
        {
            while (IsLoadingScreenAnimating)
            {
                yield return null;
            }
            callback.SafeCall();
        }

        /// <summary>
        /// Ends a transition: the coroutine waits for the loading screen to close, then sets
        /// IsTransitioning to false and runs callback.
        /// </summary>
        public Coroutine CompleteAndCloseLoading(Action callback = null)
        {
            Debug.Log($"CompleteAndCloseLoading");
            return StartCoroutine(CompleteAndCloseLoadingCR(callback));
        }
        public IEnumerator CompleteAndCloseLoadingCR(Action callback = null)
        {
            Debug.Log($"CompleteAndCloseLoadingCR {Time.realtimeSinceStartup * 1000f}");
            yield return LoadingScreen.SafeClose();
            Debug.Log($"CompleteAndCloseLoadingCR done");
            IsTransitioning = false;
            callback.SafeCall();
        }

        /// <summary>
        /// Holds coroutines that are already running, registered by others; the next scene load
        /// waits for each of them to finish before it starts.
        /// </summary>
        Queue<Coroutine> beforeSceneLoadEventCoroutines = new Queue<Coroutine>();

        public void RegisterBeforeSceneLoadEvent(Coroutine routine)
        {
            beforeSceneLoadEventCoroutines.Enqueue(routine);
        }

        /// <summary>
        /// The event is raised first, so coroutines registered by its handlers are waited on too.
        /// The queue is checked again before each wait, which also catches coroutines added while
        /// waiting, and it is empty when this ends.
        /// </summary>
        private IEnumerator DoBeforeSceneLoadEvent(ScenePath scene)
        {
            if (BeforeSceneLoad != null)
            {
                BeforeSceneLoad(this, new SceneEventArgs(scene));
            }
            while (beforeSceneLoadEventCoroutines.Count > 0)
            {
                yield return beforeSceneLoadEventCoroutines.Dequeue();
            }
        }

        /// <summary>
        /// One SceneInfo per ScenePath, compared with ScenePathEqualityComparer. Because each
        /// SceneInfo is reused, the == checks on SceneInfo elsewhere compare scenes by identity.
        /// </summary>
        Dictionary<ScenePath, SceneInfo> sceneInfos = new Dictionary<ScenePath, SceneInfo>(new ScenePathEqualityComparer());

        private SceneInfo GetSceneInfo(ScenePath scenePath)
        {
            SceneInfo sceneInfo;
            if (!sceneInfos.TryGetValue(scenePath, out sceneInfo))
            {
                sceneInfo = new SceneInfo(scenePath);
                sceneInfos.Add(scenePath, sceneInfo);
            }
            return sceneInfo;
        }

        /// <summary>
        /// Keyed by the SceneInfo object itself, which is unique per path through GetSceneInfo, and
        /// filled lazily with NotLoaded entries.
        /// </summary>
        Dictionary<SceneInfo, LoadInfo> loadInfos = new Dictionary<SceneInfo, LoadInfo>();

        private LoadInfo GetLoadInfo(SceneInfo sceneInfo)
        {
            LoadInfo loadInfo;
            if (!loadInfos.TryGetValue(sceneInfo, out loadInfo))
            {
                loadInfo = new LoadInfo();
                loadInfos.Add(sceneInfo, loadInfo);
            }
            return loadInfo;
        }

        /// <summary>
        /// Marks scene as loading with the given type and stores its completion callback, cancels
        /// any other scene still loading, then starts LoadSceneCR. If scene was already loading,
        /// its state and callback are overwritten and a second coroutine starts.
        /// </summary>
        private void LoadScene(SceneInfo scene, LoadType loadType, Action callback = null)
        {
            if (GetLoadInfo(scene).loadState == LoadState.Loaded)
            {
                Debug.LogError($"{scene.scenePath.sceneName} is already Loaded!");
                return;
            }
            Debug.Log($"Loading scene {scene.scenePath.sceneName} as {loadType}.");
            // Only scenes ever passed through GetSceneInfo are checked, so only scenes handled by
            // this manager can be canceled.
            foreach (var otherScene in sceneInfos.Values)
            {
                if (otherScene == scene)
                {
                    var oldLoadState = GetLoadInfo(otherScene).loadState;
                    var newLoadState = loadType == LoadType.LoadReplace ? LoadState.LoadingReplace : LoadState.LoadingTwin;
                    GetLoadInfo(otherScene).loadState = newLoadState;
                    GetLoadInfo(otherScene).callback = callback;
                    if (oldLoadState != LoadState.NotLoaded)
                    {
                        Debug.Log($"{otherScene.scenePath.sceneName} was already {oldLoadState}, changed to {newLoadState}.");
                    }
                    continue;
                }
                // Only one managed load is allowed at a time: a canceled load keeps running but is
                // unloaded when it finishes, and its callback has already been cleared.
                if (GetLoadInfo(otherScene).loadState == LoadState.LoadingReplace || GetLoadInfo(otherScene).loadState == LoadState.LoadingTwin)
                {
                    CancelLoadScene(otherScene);
                }
            }
            ErrorHandlingController.Instance.ClearDialogTask();
            StartCoroutine(LoadSceneCR(scene));
        }

        /// <summary>
        /// The load state is read again after each wait because CancelLoadScene or LoadScene may
        /// change it while the coroutine is suspended.
        /// </summary>
        private IEnumerator LoadSceneCR(SceneInfo scene)
        {
            var loadInfo = GetLoadInfo(scene);
            // A load canceled before this runs does nothing, and its callback, cleared by
            // CancelLoadScene, never runs.
            if (loadInfo.loadState != LoadState.LoadingCanceled)
            {
                while (IsLoadingScreenAnimating)
                {
                    yield return null;
                }
                ProcessingIndicatorController.Instance.Clear();
                // The before-load hooks run after the loading screen has finished animating and
                // before the async load starts.
                yield return StartCoroutine(DoBeforeSceneLoadEvent(scene.scenePath));
                AsyncOperation load = SceneManager.LoadSceneAsync(scene.scenePath.sceneName, LoadSceneMode.Additive);
                while (!load.isDone)
                {
                    yield return null;
                }
                // The scene loaded anyway, so it is unloaded here; its loadInfo ends up NotLoaded.
                if (loadInfo.loadState == LoadState.LoadingCanceled)
                {
                    UnloadScene(scene);
                    yield break;
                }
                if (AfterSceneLoad != null)
                {
                    AfterSceneLoad(this, new SceneEventArgs(scene.scenePath));
                }
                // An AfterSceneLoad handler may unload the scene. The coroutine then stops without
                // marking it Loaded or running its callback.
                if (!scene.IsSceneLoaded)
                {
                    Debug.LogError($"Scene {scene.scenePath.sceneName} was unloaded in the middle of Load!");
                    yield break;
                }
                // A twin-prepare load is not activated, because CurrentScene is still the first
                // twin; TwinSwapScene makes it current later.
                if (scene == CurrentScene)
                {
                    ActivateScene(scene);
                }
                // A replace load unloads every scene that is loaded or loading except
                // CurrentScene. A canceled one still marked LoadingCanceled is left to its own
                // coroutine, which unloads it once its async load finishes.
                if (loadInfo.loadState == LoadState.LoadingReplace)
                {
                    foreach (var otherScene in sceneInfos.Values)
                    {
                        if (GetLoadInfo(otherScene).loadState == LoadState.NotLoaded || GetLoadInfo(otherScene).loadState == LoadState.LoadingCanceled)
                        {
                            continue;
                        }
                        if (otherScene != CurrentScene)
                        {
                            UnloadScene(otherScene);
                            continue;
                        }
                    }
                }
                else if(loadInfo.loadState == LoadState.LoadingTwin)
                {
                    // A twin load keeps both twin scenes and unloads the rest, so at most two
                    // managed scenes stay loaded; a canceled one is left to its own coroutine.
                    foreach (var otherScene in sceneInfos.Values)
                    {
                        if (GetLoadInfo(otherScene).loadState == LoadState.NotLoaded || GetLoadInfo(otherScene).loadState == LoadState.LoadingCanceled)
                        {
                            continue;
                        }
                        if (otherScene != twinFirstScene && otherScene != twinSecondScene)
                        {
                            UnloadScene(otherScene);
                        }
                    }
                }
                // The callback is read from loadInfo only now, so TwinSwapScene can replace it
                // while the load is still in progress.
                loadInfo.loadState = LoadState.Loaded;
                loadInfo.callback.SafeCall();
            }
        }

        /// <summary>
        /// Ignores null and the scene that is already active. Otherwise the old scene gets
        /// BeforeSceneDeactivate, then Unity's active scene is switched, the SceneSetting is
        /// applied, and AfterSceneActivate fires.
        /// </summary>
        private void ActivateScene(SceneInfo scene)
        {
            if (scene == null)
            {
                Debug.Log($"Cannot ActivateScene, because it is null.");
                return;
            }
            if (scene == ActiveScene)
            {
                Debug.Log($"Cannot ActivateScene {scene.scenePath.sceneName} because it is already the ActiveScene.");
                return;
            }
            DeactivateScene(ActiveScene);
            Debug.Log($"Activate scene {scene.scenePath.sceneName}.");
            ActiveScene = scene;
            SceneManager.SetActiveScene(scene.GetScene());
            ApplySceneSettings(scene);
            if (AfterSceneActivate != null)
            {
                AfterSceneActivate(this, new SceneEventArgs(scene.scenePath));
            }
        }

        /// <summary>
        /// Does not change ActiveScene; it only raises BeforeSceneDeactivate, and ActivateScene
        /// overwrites ActiveScene right after.
        /// </summary>
        private void DeactivateScene(SceneInfo scene)
        {
            if (scene == null)
            {
                Debug.Log($"Cannot DeactivateScene, because it is null.");
                return;
            }
            Debug.Log($"Deactivate scene {scene.scenePath.sceneName}.");
            if (BeforeSceneDeactivate != null)
            {
                BeforeSceneDeactivate(this, new SceneEventArgs(scene.scenePath));
            }
        }

        /// <summary>
        /// Only works on LoadingReplace or LoadingTwin; other states log an error. The load keeps
        /// running and LoadSceneCR unloads the result, and the callback is cleared so the caller is
        /// never told it finished.
        /// </summary>
        public void CancelLoadScene(SceneInfo scene)
        {
            if (scene == null)
            {
                Debug.Log($"Cannot CancelLoadScene, because it is null.");
                return;
            }
            var loadInfo = GetLoadInfo(scene);
            if (loadInfo.loadState != LoadState.LoadingReplace && loadInfo.loadState != LoadState.LoadingTwin)
            {
                Debug.LogError($"Cannot CancelLoad of {scene.scenePath.sceneName}, because it is {loadInfo.loadState}!");
                return;
            }
            Debug.Log($"CancelLoad scene {scene.scenePath.sceneName}.");
            loadInfo.loadState = LoadState.LoadingCanceled;
            loadInfo.callback = null;
        }

        /// <summary>
        /// BeforeSceneUnload fires while the scene is still loaded. The state becomes NotLoaded
        /// straight after the Unity unload call, and ActiveScene is cleared when it was this scene.
        /// </summary>
        private void UnloadScene(SceneInfo scene)
        {
            if (scene == null)
            {
                Debug.Log($"Cannot UnloadScene, because it is null.");
                return;
            }
            Debug.Log($"Unload scene {scene.scenePath.sceneName}.");
            if (BeforeSceneUnload != null)
            {
                BeforeSceneUnload(this, new SceneEventArgs(scene.scenePath));
            }
            SceneManager.UnloadScene(scene.scenePath.sceneName);
            // NotLoaded lets a later LoadScene of the same SceneInfo go ahead.
            GetLoadInfo(scene).loadState = LoadState.NotLoaded;
            if (ActiveScene == scene)
            {
                ActiveScene = null;
            }
        }

        /// <summary>
        /// Loaded scenes are unloaded and the rest are sent to CancelLoadScene, which logs an error
        /// for a scene that is NotLoaded or already canceled.
        /// </summary>
        public void CancelOrUnloadScene(SceneInfo scene)
        {
            if (scene == null)
            {
                Debug.Log($"Cannot CancelOrUnloadScene, because it is null.");
                return;
            }
            if (GetLoadInfo(scene).loadState == LoadState.Loaded)
            {
                UnloadScene(scene);
            }
            else
            {
                CancelLoadScene(scene);
            }
        }

        /// <summary>
        /// Called on each activation, so frame rate, observer and touch effect follow the active
        /// scene.
        /// </summary>
        private void ApplySceneSettings(SceneInfo scene)
        {
            var setting = SceneSetting.Get(scene.scenePath);
            setting.Apply(scene);
        }

        public void ApplyCurrentSceneSettings()
        {
            ApplySceneSettings(CurrentScene);
        }

        /// <summary>
        /// Searches every GameObject returned by FindObjectsOfType and calls StartScene on the
        /// first ISceneStarter whose Scene matches; with none, nothing happens.
        /// </summary>
        void ApplySceneStarter(SceneInfo scene)
        {
            Debug.Log($"ApplySceneStarter to {scene.scenePath.sceneName}");
            var objs = FindObjectsOfType<GameObject>();
            var starterOpt = objs.SelectMany(obj => obj.GetComponents<ISceneStarter>())
                .FirstOpt(starter => starter.Scene == scene.GetScene());
            starterOpt.Foreach(starter => starter.StartScene());
        }

        /// <summary>
        /// Uses the same search as ApplySceneStarter but picks an ISceneRestarter and hands it
        /// onRestart, which is passed through from TwinSwapScene.
        /// </summary>
        void ApplyScenePause(SceneInfo scene, Action onRestart)
        {
            Debug.Log($"ApplyScenePause to {scene.scenePath.sceneName}");
            var objs = FindObjectsOfType<GameObject>();
            objs.SelectMany(obj => obj.GetComponents<ISceneRestarter>())
                .FirstOpt(restarter => restarter.Scene == scene.GetScene())
                .Foreach(restarter => restarter.PauseScene(onRestart));
        }

        /// <summary>
        /// Restarts a twin scene that has been started before, instead of running its starter
        /// again.
        /// </summary>
        void ApplySceneRestart(SceneInfo scene)
        {
            Debug.Log($"ApplySceneRestart to {scene.scenePath.sceneName}");
            var objs = FindObjectsOfType<GameObject>();
            var restarterOpt = objs.SelectMany(obj => obj.GetComponents<ISceneRestarter>())
                .FirstOpt(restarter => restarter.Scene == scene.GetScene());
            restarterOpt.Foreach(restarter => restarter.RestartScene());
        }

        /// <summary>
        /// Twin state: the first twin is the scene current when twin mode began, and the second is
        /// the one loaded next to it. Each keeps its own argument so that swapping back restores
        /// it.
        /// </summary>
        SceneInfo twinFirstScene;
        SceneInfo twinSecondScene;
        object twinFirstSceneArg;
        object twinSecondSceneArg;
        /// <summary>
        /// Makes the first swap into the second twin run its starter and any later swap into it run
        /// its restarter; TwinPrepareSecondScene resets it.
        /// </summary>
        bool twinSecondSceneStarterApplied = false;

        /// <summary>
        /// Either field being set counts as twin mode, so it is still true when EnterTwinMode
        /// failed but a second twin was set.
        /// </summary>
        bool InTwinMode
        {
            get { return twinFirstScene != null || twinSecondScene != null; }
        }

        /// <summary>
        /// The scene that is current now becomes the first twin and keeps its current argument. A
        /// CurrentScene that is not Loaded is refused and the twin fields stay unchanged.
        /// </summary>
        void EnterTwinMode()
        {
            if (GetLoadInfo(CurrentScene).loadState != LoadState.Loaded)
            {
                Debug.LogError($"EnterTwinMode with CurrentScene {CurrentScene.scenePath.sceneName}, which is not Loaded; this is not allowed!");
                return;
            }
            Debug.Log($"EnterTwinMode");
            twinFirstScene = CurrentScene;
            twinFirstSceneArg = CurrentSceneArg;
        }

        /// <summary>
        /// use when entering normal operation after TwinSwap transitions
        /// </summary>
        public void ExitTwinMode()
        {
            // Keeps CurrentScene loaded and unloads or cancels the other twin. Example: first twin
            // Title, second twin Battle, current Battle, so Title is unloaded and all twin fields
            // are cleared.
            if (!InTwinMode) return;
            Debug.Log($"ExitTwinMode");
            if (twinSecondScene != null)
            {
                var otherScene = CurrentScene != twinFirstScene ? twinFirstScene : twinSecondScene;
                CancelOrUnloadScene(otherScene);
            }
            twinFirstScene = null;
            twinSecondScene = null;
            twinFirstSceneArg = null;
            twinSecondSceneArg = null;
        }

        /// <summary>
        /// Loads a second scene next to the current one without activating it. When a swap has
        /// already happened, twin mode is first reset so that the current scene becomes the new
        /// first twin. callback runs once the load finishes, unless a swap replaces it first.
        /// </summary>
        public void TwinPrepareSecondScene(ScenePath scenePath, LoadingScreen loadingScreen = null, object sceneArg = null, Action callback = null)
        {
            // Being in twin mode with CurrentScene not the first twin means a swap already took
            // place, so the old pairing is dropped before a new one starts.
            if (InTwinMode && CurrentScene != twinFirstScene)
            {
                ExitTwinMode();
            }
            if (!InTwinMode)
            {
                EnterTwinMode();
            }
            twinSecondScene = GetSceneInfo(scenePath);
            twinSecondSceneArg = sceneArg;
            twinSecondSceneStarterApplied = false;
            // Unlike PushScene, the stored loading screen is always replaced here, even with null.
            LoadingScreen = loadingScreen;
            LoadScene(twinSecondScene, LoadType.LoadTwin, callback);
        }

        /// <summary>
        /// Switches CurrentScene to the other twin. A non-null sceneArg replaces that twin's stored
        /// argument and a null one keeps it. Pausing, activating and starting then depend on which
        /// twins have finished loading.
        /// </summary>
        public void TwinSwapScene(LoadingScreen loadingScreen, object sceneArg = null, Action onRestart = null, Action callback = null)
        {
            if (!isInited)
            {
                Debug.LogError($"SceneTransitionManager has not been initialized!");
                return;
            }
            if (!InTwinMode)
            {
                Debug.LogError($"Not in Twin Scene mode!");
                return;
            }
            if (twinSecondScene == null)
            {
                Debug.LogError($"No twinSecondScene!");
                return;
            }

            var oldScene = CurrentScene;
            // The direction is decided by comparing with the first twin, so repeated calls toggle
            // between the two scenes.
            if (CurrentScene == twinFirstScene)
            {
                CurrentScene = twinSecondScene;
                if (sceneArg != null)
                {
                    twinSecondSceneArg = sceneArg;
                }
                CurrentSceneArg = twinSecondSceneArg;
            }
            else
            {
                CurrentScene = twinFirstScene;
                if (sceneArg != null)
                {
                    twinFirstSceneArg = sceneArg;
                }
                CurrentSceneArg = twinFirstSceneArg;
            }
            var newScene = CurrentScene;
            IsTransitioning = true;
            LoadingScreen = loadingScreen;

            Debug.Log($"TwinSwapScene {oldScene.scenePath.sceneName} from {newScene.scenePath.sceneName}");

            var oldSceneLoadInfo = GetLoadInfo(oldScene);
            var newSceneLoadInfo = GetLoadInfo(newScene);

            // IsTransitioning and CurrentScene are already changed when this check fails.
            if (oldSceneLoadInfo.loadState != LoadState.Loaded && newSceneLoadInfo.loadState != LoadState.Loaded)
            {
                Debug.LogError($"Neither scene {oldScene.scenePath.sceneName}, {newScene.scenePath.sceneName} is loaded in TwinSwap!");
                return;
            }
            // 両方ロード済み
            if (oldSceneLoadInfo.loadState == LoadState.Loaded && newSceneLoadInfo.loadState == LoadState.Loaded)
            {
                // Waits for the loading screen animation, then pauses the old scene, activates the
                // new one and starts or restarts it, in that order.
                WaitWhileLoadingScreenIsAnimating(() =>
                {
                    ApplyScenePause(oldScene, onRestart);
                    ActivateScene(newScene);
                    TwinStartOrRestartScene(newScene);
                    callback.SafeCall();
                });
            }
            // 新規は未ロード
            else if (oldSceneLoadInfo.loadState == LoadState.Loaded && newSceneLoadInfo.loadState != LoadState.Loaded)
            {
                if (newSceneLoadInfo.loadState != LoadState.LoadingTwin)
                {
                    Debug.LogError($"New scene {newScene.scenePath.sceneName} in TwinSwap is now not Loaded, but also not LoadingTwin, it is {newSceneLoadInfo.loadState}!");
                    return;
                }
                // The new scene is activated by LoadSceneCR because it is now CurrentScene, and
                // this callback then finishes the swap. It replaces the callback passed to
                // TwinPrepareSecondScene.
                newSceneLoadInfo.callback = () =>
                {
                    ApplyScenePause(oldScene, onRestart);
                    TwinStartOrRestartScene(newScene);
                    callback.SafeCall();
                };
            }
            // 旧規は未ロード
            else
            {
                // The new scene is loaded, so it is activated and started at once. Any pending
                // callback of the old scene is then replaced with an empty action.
                ActivateScene(newScene);
                TwinStartOrRestartScene(newScene);
                callback.SafeCall();
                // 旧規が強制的に未ロードされる可能性
                oldSceneLoadInfo.callback = () => { };
            }
        }

        /// <summary>
        /// The first twin was already started before twin mode, so it is always restarted; the
        /// second twin is started once and restarted after that.
        /// </summary>
        void TwinStartOrRestartScene(SceneInfo newScene)
        {
            if (newScene == twinSecondScene && !twinSecondSceneStarterApplied)
            {
                twinSecondSceneStarterApplied = true;
                ApplySceneStarter(newScene);
            }
            else
            {
                ApplySceneRestart(newScene);
            }
        }

        /// <summary>
        /// The prepare step's load is normally still running when the swap begins, so the swap
        /// usually takes the branch that waits for the load callback. The same sceneArg goes to
        /// both steps.
        /// </summary>
        public void TwinPrepareAndSwapScene(ScenePath scenePath, LoadingScreen loadingScreen, object sceneArg = null, Action onRestart = null, Action callback = null)
        {
            TwinPrepareSecondScene(scenePath, loadingScreen, sceneArg);
            TwinSwapScene(loadingScreen, sceneArg, onRestart, callback);
        }

        /// <summary>
        /// ExitTwinMode runs right after the swap call; CurrentScene is already the new scene by
        /// then, so the scene swapped away from is unloaded or canceled.
        /// </summary>
        public void TwinSwapSceneAndExit(LoadingScreen loadingScreen, object sceneArg = null, Action onRestart = null, Action callback = null)
        {
            TwinSwapScene(loadingScreen, sceneArg, onRestart, callback);
            ExitTwinMode();
        }

        /// <summary>
        /// Coroutine that starts loading the shared singleton scene when needed and polls once per
        /// frame until Unity reports it loaded.
        /// </summary>
        public static IEnumerator LoadIndependentSingletonMonoBehavioursSceneAndWait()
        {
            LoadIndependentSingletonMonoBehavioursScene();
            while (!IsLoadedIndependentSingletonMonoBehavioursScene())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Once set, stops a second async load from being started while the first is still running;
        /// it is never reset.
        /// </summary>
        static AsyncOperation independentSingletonMonoBehavioiursSceneLoadingOperation = null;

        /// <summary>
        /// Does nothing when the scene is already loaded or a load was started earlier; otherwise
        /// it starts an additive async load.
        /// </summary>
        public static void LoadIndependentSingletonMonoBehavioursScene()
        {
            if (IsLoadedIndependentSingletonMonoBehavioursScene())
            {
                return;
            }
            if (independentSingletonMonoBehavioiursSceneLoadingOperation != null)
            {
                return;
            }
            independentSingletonMonoBehavioiursSceneLoadingOperation
                = SceneManager.LoadSceneAsync(ScenePath.IndependentSingletonMonoBehaviours.sceneName, LoadSceneMode.Additive);
        }

        public static bool IsLoadedIndependentSingletonMonoBehavioursScene()
        {
            return SceneManager.GetSceneByName(ScenePath.IndependentSingletonMonoBehaviours.sceneName).isLoaded;
        }


        /// <summary>
        /// Per-path record kept by GetSceneInfo for as long as the manager lives, so savedData and
        /// apiObserver persist between visits to the scene.
        /// </summary>
        public class SceneInfo
        {
            public ScenePath scenePath;
            public object savedData;
            public APIObserver apiObserver;

            public SceneInfo(ScenePath scene)
            {
                scenePath = scene;
                savedData = null;
                apiObserver = null;
            }

            public Scene GetScene()
            {
                return scenePath.GetScene();
            }

            /// <summary>
            /// Checks IsValid first so that a scene Unity does not know of counts as not loaded.
            /// </summary>
            public bool IsSceneLoaded
            {
                get
                {
                    var scene = GetScene();
                    return scene.IsValid() && GetScene().isLoaded;
                }
            }
        }

        /// <summary>
        /// Load status and completion callback for one SceneInfo; the callback is set by LoadScene
        /// or TwinSwapScene and run by LoadSceneCR.
        /// </summary>
        public class LoadInfo
        {
            public LoadState loadState;
            public Action callback;

            public LoadInfo()
            {
                loadState = LoadState.NotLoaded;
                callback = null;
            }
        }

        /// <summary>
        /// Identifies the scene an event is about by its ScenePath.
        /// </summary>
        public class SceneEventArgs : EventArgs
        {
            public ScenePath scene;
            public SceneEventArgs(ScenePath scene)
            {
                this.scene = scene;
            }
        }
    }
}
