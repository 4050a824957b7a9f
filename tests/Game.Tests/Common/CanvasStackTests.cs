/*
 * Checks common UI pieces, each in a scene of its own: the canvas stack's layers, the
 * sorting-layer changer, the eased movers on a paused frame and the button pager. Each test
 * creates its scene, builds its objects there and unloads it in finally, so nothing is left for
 * the next test of the Engine collection. The three small components declared first give the tests
 * a canvas on the popup layer, a page builder that records the page it opened, and a pager whose
 * page count can be set.
 */
using Belretec.Common;
using Belretec.Common.UI.Page;
using Belretec.Common.UI.UICanvas;
using Belretec.Tutorial;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Common
{
    /// <summary>
    /// Its Mode puts it on the popup layer, which the stack counts apart from canvases in camera
    /// mode.
    /// </summary>
    public class PopupCanvas : UICanvasBehaviour
    {
        public override CanvasStackMode Mode
        {
            get { return CanvasStackMode.CameraModePopup; }
        }
    }

    public class PageList : MonoBehaviour, IPageBuilder
    {
        /// <summary>
        /// -1 until a page opens; then the id of the latest page opened.
        /// </summary>
        public int openedPage = -1;

        public void OnPageOpen(int oldPageId, int newPageId, int pageCount)
        {
            openedPage = newPageId;
        }

        public void OnPageClose(int oldPageId, int newPageId, int pageCount)
        {
        }
    }

    public class PageListPager : ButtonPagerManager<PageList>
    {
        public void SetPageCount(int pageCount)
        {
            PageCount = pageCount;
        }
    }

    [Collection("Engine")]
    public class CanvasStackTests
    {
        /// <summary>
        /// The behaviour gets a Canvas beside it, whose sortingOrder the layer test reads; being in
        /// the test's scene, it goes when the scene is unloaded.
        /// </summary>
        private static T NewCanvas<T>(string name, Scene scene) where T : UICanvasBehaviour
        {
            var gameObject = new GameObject(name);
            SceneManager.MoveGameObjectToScene(gameObject, scene);
            gameObject.AddComponent<Canvas>();
            return gameObject.AddComponent<T>();
        }

        [Fact]
        public void OnlyTheTopCanvasOfALayerClosesAndTheOneBelowComesBackInFront()
        {
            var scene = SceneManager.CreateScene("CanvasStackTests.Layers");
            try
            {
                var stackObject = new GameObject("CanvasStack");
                SceneManager.MoveGameObjectToScene(stackObject, scene);
                var stack = stackObject.AddComponent<CanvasStack>();
                var screen = NewCanvas<UICanvasBehaviour>("screen", scene);
                var detail = NewCanvas<UICanvasBehaviour>("detail", scene);
                var popup = NewCanvas<PopupCanvas>("popup", scene);

                // The two plain canvases count in camera mode and the popup in its own layer, and
                // the canvas opened later sorts above the earlier one.
                stack.OpenCanvas(screen);
                stack.OpenCanvas(detail);
                stack.OpenCanvas(popup);
                Assert.Equal(2, stack.CameraModeCount);
                Assert.Equal(1, stack.CameraModePopupCount);
                Assert.True(detail.Canvas.sortingOrder > screen.Canvas.sortingOrder);

                // screen is not the top of its layer, so closing it is refused and all three stay.
                Assert.False(stack.CloseCanvas(screen));
                Assert.Equal(3, stack.Count);

                // With no argument the topmost canvas, the popup, closes, and its object is made
                // inactive.
                stack.CloseCanvas();
                Assert.Equal(0, stack.CameraModePopupCount);
                Assert.False(popup.gameObject.activeSelf);

                // detail is now the top of its layer, so it can close itself; screen's object is
                // active afterwards.
                Assert.True(detail.CloseCanvas());
                Assert.Equal(1, stack.CameraModeCount);
                Assert.True(screen.gameObject.activeSelf);
            }
            finally
            {
                SceneManager.UnloadScene(scene);
            }
        }

        [Fact]
        public void ASkinnedRendererGoesBackToItsOwnSortingLayerAfterAnEmphasis()
        {
            // The tutorial moves a target and its children to one sorting layer (SortingLayerChanger.Apply)
            // and back again (Revert).
            var scene = SceneManager.CreateScene("CanvasStackTests.SortingLayers");
            try
            {
                var target = new GameObject("target");
                SceneManager.MoveGameObjectToScene(target, scene);
                var body = new GameObject("body");
                body.transform.SetParent(target.transform);
                var skinned = body.AddComponent<SkinnedMeshRenderer>();
                // The renderer sits on a child, so Apply and Revert must reach below the target; 3
                // is its own layer and 7 the emphasis layer.
                skinned.sortingLayerID = 3;
                var changer = target.AddComponent<SortingLayerChanger>();

                changer.Apply(7);
                Assert.Equal(7, skinned.sortingLayerID);

                // Revert gives back the layer the renderer had before Apply, not a default.
                changer.Revert();
                Assert.Equal(3, skinned.sortingLayerID);
            }
            finally
            {
                SceneManager.UnloadScene(scene);
            }
        }

        private static RectTransformAutoMover NewMover(Scene scene)
        {
            var gameObject = new GameObject("mover");
            SceneManager.MoveGameObjectToScene(gameObject, scene);
            // The RectTransform replaces the new object's Transform before the mover is added, so
            // mover.RectTransform has one to find.
            gameObject.AddComponent<RectTransform>();
            return gameObject.AddComponent<RectTransformAutoMover>();
        }

        [Fact]
        public void AMoverIsMovingWhileOnlyItsPositionHasADestination()
        {
            var scene = SceneManager.CreateScene("CanvasStackTests.MoverMoving");
            try
            {
                var mover = NewMover(scene);
                Assert.False(mover.IsMoving);

                mover.SetPositionDestination(new Vector3(100f, 0f, 0f));
                Assert.True(mover.IsMoving);

                // Stopping the position, the one parameter with a destination, stops the mover as
                // a whole.
                mover.Stop(mover.positionParameter);
                Assert.False(mover.IsMoving);
            }
            finally
            {
                SceneManager.UnloadScene(scene);
            }
        }

        [Fact]
        public void AMoverStaysWhereItIsOnAPausedFrame()
        {
            var scene = SceneManager.CreateScene("CanvasStackTests.MoverPaused");
            try
            {
                var mover = NewMover(scene);
                var rect = mover.RectTransform;
                mover.SetPositionDestination(new Vector3(100f, 0f, 0f));
                // A new RectTransform starts at anchoredPosition zero and sizeDelta (100, 100),
                // the values the paused frame must keep; AutoMoverLocal on the same object heads
                // for z 50.
                mover.SetSizeDeltaDestination(new Vector2(300f, 300f));
                var local = mover.gameObject.AddComponent<AutoMoverLocal>();
                local.SetDestination(new Vector3(0f, 0f, 50f));

                // Should AutoMoverLocal's ratio be zero on this frame, its snap test would shrink
                // to zeroDistanceSquare > 0; the ratio > 0 guard is what keeps it from jumping to
                // z 50.
                Time.timeScale = 0f;
                PlayerLoopRunner.RunFrame();
                Assert.Equal(Vector2.zero, rect.anchoredPosition);
                Assert.Equal(new Vector2(100f, 100f), rect.sizeDelta);
                Assert.Equal(0f, rect.localPosition.z);

                Time.timeScale = 1f;
                // One frame at normal speed moves both partway, eased rather than snapped: x
                // between 0 and 100, width between 100 and 300.
                PlayerLoopRunner.RunFrame();
                Assert.True(rect.anchoredPosition.x > 0f && rect.anchoredPosition.x < 100f);
                Assert.True(rect.sizeDelta.x > 100f && rect.sizeDelta.x < 300f);
            }
            finally
            {
                // timeScale is global, so it is put back even when an assert fails; otherwise
                // later tests would run with time stopped.
                Time.timeScale = 1f;
                SceneManager.UnloadScene(scene);
            }
        }

        [Fact]
        public void APagerWithoutAnAssignedBuilderAddsOneAndTurnsItsPages()
        {
            var scene = SceneManager.CreateScene("CanvasStackTests.Pager");
            try
            {
                var gameObject = new GameObject("pager");
                SceneManager.MoveGameObjectToScene(gameObject, scene);
                // The object is kept inactive while the pager is added, so the pager's Awake waits
                // until the buttons and page text, fields a prefab would fill, are set.
                gameObject.SetActive(false);
                var pager = gameObject.AddComponent<PageListPager>();
                var next = new GameObject("next").AddComponent<Button>();
                var text = new GameObject("pageNo").AddComponent<Text>();
                foreach (var (field, value) in new (string, object)[] { ("nextButton", next), ("prevButton", new GameObject("prev").AddComponent<Button>()), ("pageNoText", text) })
                {
                    typeof(ButtonPagerManager<PageList>).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pager, value);
                }
                gameObject.SetActive(true);

                pager.SetPageCount(3);
                // Next goes from page 0 to 1, which PageList records, and the text counts pages
                // from one.
                next.onClick.Invoke();

                Assert.Equal(1, gameObject.GetComponent<PageList>().openedPage);
                Assert.Equal("2 / 3", text.text);
            }
            finally
            {
                SceneManager.UnloadScene(scene);
            }
        }
    }
}
