/*
 * Keeps one scene's UI canvases in three stacks (overlay, camera popup, camera), sends each opened
 * canvas to the stack its Mode names, and tells canvases when they open, close, fall behind or
 * come back to the front. Open and close calls push or pop the stack of the canvas's own mode,
 * then SetModalPanel moves the shared dimming panel behind the topmost modal canvas. Across
 * stacks, overlay counts as topmost, then popup, then camera, both for Peek/Pop and when finding
 * the modal canvas. Static helpers compare every registered CanvasStack instance so Escape reaches
 * a single topmost canvas. The stacks are created in Awake, so no canvas can be opened before that
 * runs.
 */
using System.Linq;
using Belretec.Common.UI.Extentions;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;
using Input = UnityEngine.Input;

namespace Belretec.Common.UI.UICanvas
{
    public class CanvasStack : SingletonMonoBehaviour<CanvasStack>
    {
        /// <summary>
        /// Sorting layer given to overlay and camera mode canvases on push; the modal panel also
        /// uses it whenever the topmost modal canvas is in overlay mode.
        /// </summary>
        private const string LayerName = "CanvasStack";
        /// <summary>
        /// Sorting layer given to CameraModePopup canvases on push; the modal panel copies it when
        /// a popup is the topmost modal canvas.
        /// </summary>
        private const string PopupLayerName = "CanvasStackPopup";
        /// <summary>
        /// Order given to the modal panel only when the topmost modal canvas is the single overlay
        /// canvas and at least one camera or popup canvas exists.
        /// </summary>
        private const int ModalPanelCanvasSortingOrder = 9999;

        /// <summary>
        /// Vertical spacing per scene build index; AdjustPositionByScene places the stack at build
        /// index times this value.
        /// </summary>
        private const float ShiftY = 1000;

        // UICanvasスタックプレファブの、アセットフォルダより下からのパス
        private const string CanvasStackPrefabPath = "Prefabs/Common/CanvasStack";

        /// <summary>
        /// Canvas holding the dimming panel; SetModalPanel rewrites its render mode, camera, order
        /// and layer after every stack change, and SetModalPanelEvent looks up its ModalPanel
        /// child.
        /// </summary>
        [SerializeField]
        private Canvas modalPanelCanvas;

        [SerializeField]
        private ModalPanelFader modalPanelFader;

        /// <summary>
        /// Handed to all three stacks, and doubled as the main key when PeekTopMostCanvasBehaviour
        /// breaks ties between instances.
        /// </summary>
        [SerializeField]
        private int renderPriority;

        private CameraModeStack cameraModeStack;
        private CameraModePopupStack cameraModePopupStack;
        private OverlayModeStack overlayModeStack;

        /// <summary>
        /// Returns the CanvasStack component of a new instance of the Resources prefab, or logs an
        /// error and returns null when instantiation yields nothing.
        /// </summary>
        public static CanvasStack Create()
        {
            var resource = (GameObject)Resources.Load(CanvasStackPrefabPath);
            Debug.Assert(resource != null, "not found CanvasStack prefab");
            var obj = Instantiate(resource);
            if (obj == null)
            {
                Debug.LogError("cannot instantiate CanvasStack");
                return null;
            }

            return obj.GetComponent<CanvasStack>();
        }

        /// <summary>
        /// Builds the three child containers and their stacks; every Count, Push and Peek call
        /// depends on these fields.
        /// </summary>
        private void Awake()
        {
            var cameraModeParent = CreateEmptyObject(transform, "CameraMode");
            var cameraModePopupParent = CreateEmptyObject(transform, "CameraModePopup");
            var overlayModeParent = CreateEmptyObject(transform, "OverlayMode");

            cameraModeStack = new CameraModeStack(cameraModeParent, renderPriority);
            cameraModePopupStack = new CameraModePopupStack(cameraModePopupParent, renderPriority);
            overlayModeStack = new OverlayModeStack(overlayModeParent, renderPriority);
        }

        /// <summary>
        /// Hooks the modal panel click, then moves the stack to its per-scene height.
        /// </summary>
        void Start()
        {
            SetModalPanelEvent();
            AdjustPositionByScene();
        }

        /// <summary>
        /// シーンごとにシーン上の座標を離すことで、複数CanvasStackが同時にシーン上に散りばめられている状態を抑止する
        /// </summary>
        private void AdjustPositionByScene()
        {
            // A scene missing from the build list has index -1; the error is logged but the shift
            // still applies, giving y = -1000. For index 2, y = 2000.
            var buildIndex = gameObject.scene.buildIndex;
            if (buildIndex == -1)
            {
                Debug.LogErrorFormat("Please add this scene({0}) to scenes in build.", gameObject.scene.name);
            }
            var shiftY = buildIndex * ShiftY;
            transform.localPosition = new Vector3(0, shiftY, 0);
        }

        /// <summary>
        /// Creates an empty child with the given name; SetParent with false keeps its local
        /// transform, so it sits at the parent's origin.
        /// </summary>
        private Transform CreateEmptyObject(Transform parentTransform, string name)
        {
            var gameObject = new GameObject();
            gameObject.transform.SetParent(parentTransform, false);
            gameObject.name = name;
            return gameObject.transform;
        }

        public int OverlayModeCount { get { return overlayModeStack.Count; } }
        public int CameraModeCount { get { return cameraModeStack.Count; } }
        public int CameraModePopupCount { get { return cameraModePopupStack.Count; } }

        /// <summary>
        /// Total over all three stacks; CloseCanvas and CloseAllCanvases use it to detect that
        /// nothing is open.
        /// </summary>
        public int Count { get { return OverlayModeCount + CameraModeCount + CameraModePopupCount; } }

        /// <summary>
        /// Routes the canvas by Mode and sets its sorting layer; an overlay canvas logs an error
        /// but is still pushed and placed on LayerName.
        /// </summary>
        private void Push(UICanvasBehaviour canvasBehaviour)
        {
            switch (canvasBehaviour.Mode)
            {
                case CanvasStackMode.OverlayMode:
                    Debug.LogError("Don't use CanvasStackMode - Overlay! this mode canvas is over Touch Effect!");
                    overlayModeStack.Push(canvasBehaviour);
                    canvasBehaviour.Canvas.sortingLayerName = LayerName;
                    break;
                case CanvasStackMode.CameraModePopup:
                    cameraModePopupStack.Push(canvasBehaviour);
                    canvasBehaviour.Canvas.sortingLayerName = PopupLayerName;
                    break;
                case CanvasStackMode.CameraMode:
                    cameraModeStack.Push(canvasBehaviour);
                    canvasBehaviour.Canvas.sortingLayerName = LayerName;
                    break;
            }
        }

        /// <summary>
        /// Pops from the first non-empty stack in overlay, popup, camera order, matching Peek; logs
        /// and returns null when all three are empty.
        /// </summary>
        private UICanvasBehaviour Pop()
        {
            if (OverlayModeCount > 0)
            {
                return overlayModeStack.Pop();
            }

            if (CameraModePopupCount > 0)
            {
                return cameraModePopupStack.Pop();
            }

            if (CameraModeCount > 0)
            {
                return cameraModeStack.Pop();
            }

            Debug.LogError("cannot pop canvas stack");
            return null;
        }

        /// <summary>
        /// Returns the top of the first non-empty stack in overlay, popup, camera order; callers
        /// check Count first, because an empty result trips the assert.
        /// </summary>
        private UICanvasBehaviour Peek()
        {
            if (OverlayModeCount > 0)
            {
                return overlayModeStack.Peek();
            }

            if (CameraModePopupCount > 0)
            {
                return cameraModePopupStack.Peek();
            }

            if (CameraModeCount > 0)
            {
                return cameraModeStack.Peek();
            }

            Debug.Assert(false, "cannot peek canvas stack");
            return null;
        }

        /// <summary>
        /// Builds Prefabs/dir/TypeName and collapses doubled slashes, so dir "Common/UI/" with T
        /// CoverPillarsUI gives Prefabs/Common/UI/CoverPillarsUI.
        /// </summary>
        public T OpenCanvasByDirName<T>(string dir) where T : UICanvasBehaviour
        {
            // /連続に対応
            return OpenCanvasByFullPath<T>(("Prefabs/" + dir + "/" + typeof(T).Name).Replace("//", "/"));
        }

        public T OpenCanvasByFullPath<T>(string path) where T : UICanvasBehaviour
        {
            Debug.Log(path);
            // The as cast leaves obj null when the path holds no GameObject.
            var obj = Resources.Load(path) as GameObject;
            return OpenCanvasPrefab<T>(obj);
        }

        /// <summary>
        /// Instantiates the prefab and opens the copy; a null prefab returns null without touching
        /// any stack.
        /// </summary>
        public GameObject OpenCanvasPrefab(GameObject canvasPrefab)
        {
            if (canvasPrefab == null)
            {
                return null;
            }

            GameObject gameObject = Instantiate(canvasPrefab);

            OpenCanvas(gameObject);
            return gameObject;
        }

        public T OpenCanvasPrefab<T>(GameObject canvasPrefab) where T : UICanvasBehaviour
        {
            // Reads T from the root object of the new instance.
            return OpenCanvasPrefab(canvasPrefab).GetComponent<T>();
        }

        public void OpenCanvas(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }

            // A root without a UICanvasBehaviour gives null, which the next overload ignores.
            var uiCanvas = obj.GetComponent(typeof(UICanvasBehaviour)) as UICanvasBehaviour;
            OpenCanvas(uiCanvas);
        }

        public void OpenCanvas(UICanvasBehaviour uiCanvas)
        {
            if (uiCanvas == null)
            {
                return;
            }

            Debug.Assert(uiCanvas != null, "missing UICanvas component.");
            // Prefab canvases skip the duplicate check; a non-prefab canvas must not already sit
            // in any of the three stacks.
            Debug.Assert(
                uiCanvas.IsPrefab || !cameraModeStack.Contains(uiCanvas)
                && !cameraModePopupStack.Contains(uiCanvas)
                && !overlayModeStack.Contains(uiCanvas)
                , "not prefab canvas has been opened twice."
            );

            // The previous top of the same mode's stack is taken before Push, since after Push a
            // Peek would return the new canvas; canvases in other modes' stacks get no
            // OnCanvasBehind.
            UICanvasBehaviour behindCanvas = null;
            switch (uiCanvas.Mode)
            {
                case CanvasStackMode.OverlayMode:
                    if (OverlayModeCount > 0)
                    {
                        behindCanvas = overlayModeStack.Peek();
                    }
                    break;
                case CanvasStackMode.CameraModePopup:
                    if (CameraModePopupCount > 0)
                    {
                        behindCanvas = cameraModePopupStack.Peek();
                    }
                    break;
                case CanvasStackMode.CameraMode:
                    if (CameraModeCount > 0)
                    {
                        behindCanvas = cameraModeStack.Peek();
                    }
                    break;
            }

            // Pushing first lets SetModalPanel see the new canvas when it picks the topmost modal
            // one; the canvas behind is told last.
            Push(uiCanvas);
            uiCanvas.OnCanvasOpen();
            SetModalPanel();

            if (behindCanvas != null)
            {
                behindCanvas.OnCanvasBehind();
            }
        }

        /// <summary>
        /// Closes whichever canvas Peek reports, so any overlay canvas closes before popup or
        /// camera canvases.
        /// </summary>
        public void CloseCanvas()
        {
            if (Count <= 0)
            {
                Debug.LogWarning("cannot close canvas. all canvases closed.");
                return;
            }

            var topCanvas = Peek();
            CloseCanvas(topCanvas);
        }

        /// <summary>
        /// Only the top of the canvas's own mode stack can close; a canvas lower down, or one whose
        /// stack is empty, returns false and changes nothing.
        /// </summary>
        public bool CloseCanvas(UICanvasBehaviour canvasBehaviour)
        {
            Debug.Assert(canvasBehaviour != null, "cannot close null canvas");

            switch (canvasBehaviour.Mode)
            {
                case CanvasStackMode.OverlayMode:
                    if (OverlayModeCount <= 0 || overlayModeStack.Peek() != canvasBehaviour)
                    {
                        return false;
                    }
                    overlayModeStack.Pop();
                    break;
                case CanvasStackMode.CameraModePopup:
                    if (CameraModePopupCount <= 0 || cameraModePopupStack.Peek() != canvasBehaviour)
                    {
                        return false;
                    }
                    cameraModePopupStack.Pop();
                    break;
                case CanvasStackMode.CameraMode:
                    if (CameraModeCount <= 0 || cameraModeStack.Peek() != canvasBehaviour)
                    {
                        return false;
                    }
                    cameraModeStack.Pop();
                    break;
            }

            // Prefab instances are destroyed; non-prefab canvases stay in the scene and are
            // deactivated.
            canvasBehaviour.OnCanvasClose();
            if (canvasBehaviour.IsPrefab)
            {
                Destroy(canvasBehaviour.gameObject);
            }
            else
            {
                canvasBehaviour.gameObject.SetActive(false);
            }

            // After the modal panel moves, the new top of the same mode's stack, if there is one,
            // gets OnCanvasInfront.
            SetModalPanel();
            switch (canvasBehaviour.Mode)
            {
                case CanvasStackMode.OverlayMode:
                    if (OverlayModeCount > 0)
                    {
                        overlayModeStack.Peek().OnCanvasInfront();
                    }
                    break;
                case CanvasStackMode.CameraModePopup:
                    if (CameraModePopupCount > 0)
                    {
                        cameraModePopupStack.Peek().OnCanvasInfront();
                    }
                    break;
                case CanvasStackMode.CameraMode:
                    if (CameraModeCount > 0)
                    {
                        cameraModeStack.Peek().OnCanvasInfront();
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Each CloseCanvas pops one canvas, so the loop ends once Count reaches zero, destroying
        /// prefab canvases along the way.
        /// </summary>
        public void CloseAllCanvases()
        {
            while (Count > 0)
            {
                CloseCanvas();
            }
        }

        /// <summary>
        /// スタックのtopを指定CanvasBehaviourに置換する
        /// </summary>
        /// <param name="obj">置換先のUICanvasBehaviourを持つオブジェクト</param>
        /// <param name="oldCanvas">置換元のUICanvasBehaviour</param>
        /// <returns>成功したかどうか</returns>
        public bool ReplaceCanvas(GameObject obj, UICanvasBehaviour oldCanvas)
        {
            if (obj == null)
            {
                return false;
            }

            // A missing component gives null and trips the asserts in the overload below.
            var newCanvas = obj.GetComponent(typeof(UICanvasBehaviour)) as UICanvasBehaviour;
            return ReplaceCanvas(newCanvas, oldCanvas);
        }

        /// <summary>
        /// スタックのtopを指定CanvasBehaviourに置換する
        /// </summary>
        /// <param name="newCanvas">置換先のUICanvasBehaviour</param>
        /// <param name="oldCanvas">置換元のUICanvasBehaviour</param>
        /// <returns>成功したかどうか</returns>
        public bool ReplaceCanvas(UICanvasBehaviour newCanvas, UICanvasBehaviour oldCanvas)
        {
            Debug.Assert(oldCanvas != null, "cannot close null canvas");

            Debug.Assert(newCanvas != null, "missing UICanvas component.");
            Debug.Assert(
                newCanvas.IsPrefab || !cameraModeStack.Contains(newCanvas)
                && !cameraModePopupStack.Contains(newCanvas)
                && !overlayModeStack.Contains(newCanvas)
                , "not prefab canvas has been opened twice."
            );
            Debug.Assert(
                newCanvas.Mode == oldCanvas.Mode
                , "unmatch canvas mode"
            );

            // The stack is chosen by newCanvas.Mode, and oldCanvas must be its current top;
            // otherwise false is returned and nothing changes.
            switch (newCanvas.Mode)
            {
                case CanvasStackMode.OverlayMode:
                    if (OverlayModeCount <= 0 || overlayModeStack.Peek() != oldCanvas)
                    {
                        return false;
                    }
                    overlayModeStack.Replace(newCanvas);
                    break;
                case CanvasStackMode.CameraModePopup:
                    if (CameraModePopupCount <= 0 || cameraModePopupStack.Peek() != oldCanvas)
                    {
                        return false;
                    }
                    cameraModePopupStack.Replace(newCanvas);
                    break;
                case CanvasStackMode.CameraMode:
                    if (CameraModeCount <= 0 || cameraModeStack.Peek() != oldCanvas)
                    {
                        return false;
                    }
                    cameraModeStack.Replace(newCanvas);
                    break;
            }

            // Unlike CloseCanvas, oldCanvas is neither destroyed nor deactivated, newCanvas gets
            // no sorting layer here, and neighbouring canvases get no behind or in-front calls.
            oldCanvas.OnCanvasClose();
            newCanvas.OnCanvasOpen();
            SetModalPanel();
            return true;
        }

        /// <summary>
        /// Moves the dimming panel just behind the topmost modal canvas, or fades it out when no
        /// canvas is modal. Example: a camera mode modal canvas at sortingOrder 10 on layer
        /// CanvasStack puts the panel on the same camera and layer at order 9.
        /// </summary>
        private void SetModalPanel()
        {
            if (modalPanelCanvas == null)
            {
                Debug.LogError("missing modalPanelCanvas");
                return;
            }

            UICanvasBehaviour modalCanvas = GetMostTopModalCanvas();
            if (modalCanvas == null)
            {
                modalPanelFader.Hide();
                return;
            }

            if (modalCanvas.Mode != CanvasStackMode.OverlayMode)
            {
                modalPanelCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                modalPanelCanvas.worldCamera = modalCanvas.Canvas.worldCamera;
                modalPanelCanvas.sortingOrder = modalCanvas.Canvas.sortingOrder - 1;
                modalPanelCanvas.sortingLayerName = modalCanvas.Canvas.sortingLayerName;
                modalPanelFader.Show();
                return;
            }

            // Overlay modal: with two or more overlay canvases, the panel is itself an overlay one
            // order below the modal canvas. With one, it draws through a camera on LayerName, at
            // order 9999 when camera or popup canvases exist, and otherwise keeps its previous
            // order.
            if (OverlayModeCount > 1)
            {
                modalPanelCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                modalPanelCanvas.sortingOrder = modalCanvas.Canvas.sortingOrder - 1;
            }
            else
            {
                modalPanelCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                if (CameraModeCount == 0 && CameraModePopupCount == 0)
                {
                    modalPanelCanvas.worldCamera = Camera.main;
                }
                else
                {
                    // Reads the camera stack, or the popup stack when only popups exist.
                    var topCanvas = CameraModeCount > 0 ? cameraModeStack.Peek() : cameraModePopupStack.Peek();
                    modalPanelCanvas.worldCamera = topCanvas.Canvas.worldCamera;
                    modalPanelCanvas.sortingOrder = ModalPanelCanvasSortingOrder;
                }
            }
            modalPanelCanvas.sortingLayerName = LayerName;
            modalPanelFader.Show();
        }

        /// <summary>
        /// Forwards clicks on the panel's ModalPanel child to OnModalClick; runs once from Start.
        /// </summary>
        private void SetModalPanelEvent()
        {
            Debug.Assert(modalPanelCanvas != null, "missing modalPanelCanvas");

            var trigger = modalPanelCanvas.FindComponent<SingleTouchEventTrigger>("ModalPanel");
            trigger.PointerClick.AddListener(OnModalClick);
        }

        /// <summary>
        /// The click goes to the overall top canvas only if that canvas is modal; when a non-modal
        /// canvas sits above the modal one, the click is dropped.
        /// </summary>
        private void OnModalClick(PointerEventData eventData)
        {
            if (Count <= 0)
            {
                return;
            }

            var topCanvas = Peek();
            if (topCanvas.IsModal)
            {
                topCanvas.OnModalClick();
            }
        }

        /// <summary>
        /// Scans the overlay, then popup, then camera stack, each in the order its
        /// InfrontToBehindEnumerator yields, and returns the first modal canvas, or null.
        /// </summary>
        private UICanvasBehaviour GetMostTopModalCanvas()
        {
            UICanvasBehaviour canvas;

            var overlayEnumerator = overlayModeStack.InfrontToBehindEnumerator();
            while (overlayEnumerator.MoveNext())
            {
                canvas = (UICanvasBehaviour)overlayEnumerator.Current;
                if (canvas.IsModal)
                {
                    return canvas;
                }
            }

            var cameraModePopupEnumerator = cameraModePopupStack.InfrontToBehindEnumerator();
            while (cameraModePopupEnumerator.MoveNext())
            {
                canvas = (UICanvasBehaviour)cameraModePopupEnumerator.Current;
                if (canvas.IsModal)
                {
                    return canvas;
                }
            }

            var cameraModeEnumerator = cameraModeStack.InfrontToBehindEnumerator();
            while (cameraModeEnumerator.MoveNext())
            {
                canvas = (UICanvasBehaviour)cameraModeEnumerator.Current;
                if (canvas.IsModal)
                {
                    return canvas;
                }
            }
            return null;
        }

        /// <summary>
        /// Sums Count over every registered CanvasStack instance.
        /// </summary>
        private static int CountAll()
        {
            return SingletonMonoBehaviour<CanvasStack>.Instances.Values.Select(cs => cs.Count).Sum();
        }

        /// <summary>
        /// Picks the canvas Escape should reach across all instances. Top canvases are grouped by
        /// their mode's RenderingOrder and the highest group is kept; each is then keyed as
        /// renderPriority*2, plus 1 if its stack is in the current scene. Example: priority 1
        /// elsewhere scores 2 and beats priority 0 in the current scene at 1. A tie on the best key
        /// returns null.
        /// </summary>
        private static UICanvasBehaviour PeekTopMostCanvasBehaviour()
        {
            if (CountAll() == 0)
            {
                Debug.LogWarning($"No canvas on {nameof(CanvasStack)}");
                return null;
            }

            var stackGroup = SingletonMonoBehaviour<CanvasStack>.Instances
                .Values
                .Where(stack => stack.Count > 0)
                .Select(stack => new { stack, canvas = stack.Peek() })
                .GroupBy(sc => sc.canvas.Mode.RenderingOrder())
                .OrderByDescending(o => o.Key)
                .First();

            var final = stackGroup
                .GroupBy(sc => sc.stack.renderPriority * 2 + (sc.stack.gameObject.scene == SceneTransitionManager.Instance.CurrentScene.GetScene() ? 1 : 0))
                .OrderByDescending(o => o.Key)
                .First();

            if (final.Count() >= 2)
            {
                // 優先度が同じCanvasStackを複数使用している
                Debug.Assert(false, "Two or more canvas stacks are used at the same time.");
                return null;
            }

            return final.First().canvas;
        }

        /// <summary>
        /// On Escape, asks the topmost canvas whether to close; during a scene transition,
        /// OnSystemBackInSceneTransitioning decides instead.
        /// </summary>
        private static void ProcessBackKey()
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                var topCanvas = PeekTopMostCanvasBehaviour();
                if (topCanvas == null)
                {
                    return;
                }

                if (!SceneTransitionManager.Instance.IsTransitioning)
                {
                    if (topCanvas.OnSystemBack())
                    {
                        topCanvas.CloseCanvas();
                    }
                }
                else
                {
                    // シーン遷移中の場合
                    if (topCanvas.OnSystemBackInSceneTransitioning())
                    {
                        topCanvas.CloseCanvas();
                    }
                }
            }
        }

        /// <summary>
        /// Every instance runs Update, but only the one in the current scene handles Escape, so
        /// stacks in other scenes never react to it.
        /// </summary>
        private void Update()
        {
            if (SceneTransitionManager.Instance.CurrentScene.GetScene() == gameObject.scene)
            {
                ProcessBackKey();
            }
        }
    }
}
