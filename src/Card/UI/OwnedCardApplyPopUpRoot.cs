/*
 * Builds a popup that lists the owned cards chosen for applying to another card, with OK and
 * Cancel buttons. OwnedCardApplyPopUpUI.Open pushes the popup prefab onto the scene's canvas stack
 * as a modal, camera-mode canvas and then calls Init on its root. Init creates the outer and inner
 * windows, adds one thumbnail per selected card and wires the buttons to the callbacks. It also
 * disables OK when a card of rank 3 or more is among them. OnPushRareButton flips the rare toggle
 * and enables OK while the toggle is on or no such card exists.
 */
using System;
using System.Collections.Generic;
using Belretec.Card.UI;
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.UICanvas;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI
{
    /// <summary> 所持カードのを他のカードへ適用するポップアップ </summary>
    public class OwnedCardApplyPopUpRoot : MonoBehaviour
    {
		/// <summary> ポップアップ《要大枠》 </summary>
        [SerializeField] private RectTransform windowParent;

		/// <summary> 子窓《要内枠》</summary>
        [SerializeField] private RectTransform innerWindowParent;

        /// <summary> カード群が表示されているエリア </summary>
        [SerializeField] private RectTransform thumbnailArea;

		/// <summary> OKボタン </summary>
		[SerializeField] private ButtonEventTrigger okButton;
		/// <summary> キャンセルボタン </summary>
		[SerializeField] private ButtonEventTrigger cancelButton;

		/// <summary> レアトグル</summary>
		[SerializeField] private OwnedCardApplyRareToggle rareToggle;

		/// <summary> レアエリア </summary>
		[SerializeField] private GameObject rareArea;

		/// <summary> カードの素材総数ラベル </summary>
		[SerializeField] private Text materialCount;

		/// <summary>
		/// Set when any card passed to Init has a rarity rank of 3 or more. It is only ever set,
		/// never cleared.
		/// </summary>
		private bool hasSuperRare;

        public OwnedCardApplyPopUpRoot()
        {
        }
        public void Init(
            string titleBarImagePath,
            List<OwnedCardInfo> selectingCards,
			string title,
			int maxMaterial,
			System.Action onOK = null,
			System.Action onCancel = null
		)
        {
            // 内枠外枠の生成
            var w = WindowInstantiater.CreateWindow(windowParent, title);
            w.ShowBottomBar(true);
            InnerWindowInstantiater.CreateWindow(innerWindowParent);

            // 素材一覧 サムネイルの複製
            foreach(var sc in selectingCards)
            {
				// The |= keeps the flag on once any card of rank 3 or more has been seen, even if
				// later cards are lower.
				hasSuperRare |= sc.RarityData.Get().rank >= 3;

                var thumbnail = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(thumbnailArea);
                thumbnail.SetThumbnailByOwnedCardInfo(sc);
                thumbnail.Build();
                var trigger = thumbnail.gameObject.GetOrAddComponent<SingleTouchEventTrigger>();
                // Copied per card so each long-press handler opens the detail of its own card.
                long ownedCardId = sc.id;
                // A long press opens the card's detail in this popup's scene and plays the OK
                // sound.
                trigger.LongPress.AddListener(()=>{
                    CardDetailUI.OpenByOwnedCardId(ownedCardId, gameObject.scene, false);
                    SoundConst.OKSEPath.Play();
                });
            }
            
            okButton.onClick.AddListener(()=>onOK.SafeCall());
			cancelButton.onClick.AddListener(()=>onCancel.SafeCall());

			// With such a card selected, OK starts disabled until the rare toggle is turned on
			// through OnPushRareButton.
			if(hasSuperRare){
				okButton.SetDisabledState(); // 今回はレアが素材になるとかはありえんので
			}
      
			rareArea.SetActive(hasSuperRare);
			if(materialCount != null){
				// Shows the number of selected cards; maxMaterial is not used here.
				materialCount.text = "{0}".Fmt(selectingCards.Count);
			}
        }

        public void OnPushRareButton()
        {
			// Flips the toggle, then enables OK unless a high-rank card is present and the toggle
			// is now off. Example: with hasSuperRare true, the first press turns the toggle on and
			// enables OK; the second press turns it off and disables OK again.
			rareToggle.isOn = !rareToggle.isOn;
			if(hasSuperRare && !rareToggle.isOn){
				okButton.SetDisabledState();
			}else{
				okButton.SetEnabledState();
			}
        }
    }

    /// <summary>所持カードへ適用するポップアップ </summary>
    public class OwnedCardApplyPopUpUI : UICanvasBehaviour
    {
        /// <summary> ポップアップの大枠 </summary>
        public OwnedCardApplyPopUpRoot compositionRoot;

        /// <summary>モーダル</summary>
        public override bool IsModal
        {
            get { return true; }
        }
        public override CanvasStackMode Mode
        {
            get{ return CanvasStackMode.CameraMode; }
        }

        /// <summary> ポップアップを開く </summary>
        public static void Open(List<OwnedCardInfo> cards, string title, int maxMaterialCount,  GameObject prefab, 
			UnityEngine.SceneManagement.Scene scene, System.Action onOk)
        {
            // Opens the prefab as a new canvas on the stack of the given scene; the opened canvas
            // is expected to carry a composition root.
            var ui = CanvasStack.GetInstance(scene).OpenCanvasPrefab<OwnedCardApplyPopUpUI>(prefab);

            if (ui.compositionRoot == null)
            {
                Debug.LogError("cannot find composition popup root");
                return;
            }

            const string titleImagePath = "Common/TitleBar/MyPage";
            // Only the OK callback is passed; the Cancel button is wired with a null callback.
            ui.compositionRoot.Init(titleImagePath, cards, title, maxMaterialCount, onOk, null);
        }
    }
}
