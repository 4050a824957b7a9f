/*
 * Manages the card-entrance window from open to close. Start requests the card UI asset and builds
 * the side pillars with back and home buttons. It then waits for the load, instantiates the card
 * UI under the main parent and sets IsOpen on the animator. Close, reached from the back button,
 * the home button or the canvas backdrop, runs WaitForClosing. That coroutine waits for the card
 * UI, clears IsOpen, waits for the card UI's own close and then for the Close state, and finally
 * pops the scene's CanvasStack. The field cardUI links the two sequences.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using Belretec.Constants;
using Belretec.Home;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island
{
    /// <summary>
    /// 島シーンで読んだカードウィンドウのRoot
    /// </summary>
    public class CardEntranceOnIslandSceneUIRoot : IslandSingletonMonoBehaviour<CardEntranceOnIslandSceneUIRoot>, IAutoCreate, IBackButtonOwner, IHomeButtonOwner
    {
        /// <summary>
        /// PlaneUI の animator
        /// </summary>
        [SerializeField]
        private Animator animator = null;

        /// <summary>
        /// PlaneUI の CanvasGroup
        /// </summary>
        [SerializeField]
        private CanvasGroup rootCanvasGroup = null;

        /// <summary>
        /// PlaneUI を格納するための親 RectTransform
        /// </summary>
        [SerializeField]
        private RectTransform mainParentRectTransform = null;

        /// <summary>
        /// 左の柱を格納するための親 RectTransform
        /// </summary>
        [SerializeField]
        private RectTransform leftPillarParentRectTransfrom = null;

        /// <summary>
        /// 右の柱を格納するための親 RectTransform
        /// </summary>
        [SerializeField]
        private RectTransform rightPillarParentRectTransfrom = null;
        
        /// <summary>
        /// カードUIのコンポーネント
        /// </summary>
        private IPlaneUISwitch cardUI = null;

        /// <summary>
        /// Start is a coroutine because Unity accepts an IEnumerator Start. The asset request
        /// starts before the pillars and buttons are built, so loading overlaps that work.
        /// </summary>
        private IEnumerator Start()
        {
            var parameter = PlaneParentUISwitcher.PlaneUIParameters[PlaneUIName.CardEntrance];
            var request = parameter.DoRequest();

            //柱とボタンの生成
            CommonUIInstantiater.LeftFullScreenPillar(leftPillarParentRectTransfrom);
            CommonUIInstantiater.RightFullScreenPillar(rightPillarParentRectTransfrom);
            CommonUIInstantiater.BackButton(leftPillarParentRectTransfrom, this);
            CommonUIInstantiater.HomeButton(rightPillarParentRectTransfrom, this);

            while (!request.isDone) yield return null;

            //カードUIの生成
            var cardUIObject = Instantiate(request.asset as GameObject);
            // Passing false keeps the prefab's local layout instead of its world position, so it
            // lays out inside the RectTransform parent.
            cardUIObject.transform.SetParent(mainParentRectTransform, false);
            // Setting cardUI here is the signal that WaitForClosing polls for.
            cardUI = cardUIObject.GetComponent<IPlaneUISwitch>();

            animator.SetBool("IsOpen", true);
        }


        //--- 閉じる ---

        /// <summary>
        /// アニメーション込みで画面を閉じる
        /// </summary>
        public void Close()
        {
            // Turning off raycasts on the root group first stops input from reaching the window's
            // contents while the close sequence runs.
            rootCanvasGroup.blocksRaycasts = false;
            // If Close runs before Start has finished loading, the close coroutine waits until
            // cardUI is in place.
            StartCoroutine(WaitForClosing());
        }

        /// <summary>
        /// カードUIが閉じ終わるまで待ってから、CanvasStackを閉じる
        /// </summary>
        private IEnumerator WaitForClosing()
        {
            //カードUIの生成完了を待つ
            while (cardUI == null) yield return null;

            //閉じるアニメーション開始
            animator.SetBool("IsOpen", false);

            //カードUIが閉じ終わるまで待つ
            yield return StartCoroutine(cardUI.Close());

            //閉じるアニメーションの終了を待機
            while (!animator.GetCurrentAnimatorStateInfo(0).IsName("Close"))
                yield return null;

            // The canvas is removed from the stack of this object's scene only after the card UI
            // and the window animation have both finished.
            CanvasStack.GetInstance(this.gameObject.scene).CloseCanvas();
        }

        /// <summary>
        /// バックボタンが押された時に呼ばれるメソッド
        /// </summary>
        public void ClickBackButton()
        {
            Close();
        }
        public void ClickHomeButton()
        {
            Close();
        }
    }
}
