/*
 * Switches a category tab button between its selected and unselected sprite whenever the shared
 * selected category changes. While its category is the selected one, it also disables its own
 * SelectCategoryButtonResponder, and it enables the responder otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
namespace Belretec.PresentBox
{
	///<summary>プレゼントボックスの選択ボタンの描画を担当するクラス</summary>
	public class SelectCategoryButtonBuilder : MonoBehaviour
	{
		///<summary>対象のGameObjectのImageコンポーネント</summary>
		[SerializeField]
		UnityEngine.UI.Image targetImage;
		///<summary>アクティブ時の画像</summary>
		[SerializeField]
		UnityEngine.Sprite selectingButtonSprite;
		///<summary>非アクティブ時の画像</summary>
		[SerializeField]
		UnityEngine.Sprite unselectingButtonSprite;
		///<summary>対象のボタンが持つプレゼントボックスフィルター</summary>
		[SerializeField]
		SelectingPresentBoxCategory selectingPresentBoxCategory;

		///<summary>ボタンのイベントを担当するクラス</summary>
		SelectCategoryButtonResponder responder;

		///<summary>対象のボタンのプレゼントボックスカテゴリ</summary>
		public SelectingPresentBoxCategory SelectingPresentBoxCategory
		{
			get { return selectingPresentBoxCategory; }
		}

		//初期化
		private void Start()
		{
			PresentBoxUIRoot.Instance.Variables.PresentBoxCategory.Changing += OnSelectingPresentBoxFilterChanging;
			// The responder must sit on the same GameObject, as the handler calls it without a
			// null check.
			responder = gameObject.GetComponent<SelectCategoryButtonResponder>();
			// If the category already has a value, the button takes its look at once instead of
			// waiting for the next change.
			if (PresentBoxUIRoot.Instance.Variables.PresentBoxCategory.IsInited) {
				OnSelectingPresentBoxFilterChanging(PresentBoxUIRoot.Instance.Variables.PresentBoxCategory.Value);
			}
		}

		//終了処理
		void OnDestroy()
		{
			// Skipped when the UI root is already gone.
			if (PresentBoxUIRoot.Instance != null)
				PresentBoxUIRoot.Instance.Variables.PresentBoxCategory.Changing -= OnSelectingPresentBoxFilterChanging;
		}

		///<summary>選択中のプレゼントボックスフィルター変更時のイベント</summary>
		void OnSelectingPresentBoxFilterChanging(SelectingPresentBoxCategory newFilter)
		{
			bool isEqual = newFilter == selectingPresentBoxCategory;
			// Disabling the selected tab means a click on the current category is not sent again.
			if (isEqual)
			{
				targetImage.sprite = selectingButtonSprite;
				responder.SetDisabledState();
			}
			else
			{
				targetImage.sprite = unselectingButtonSprite;
				responder.SetEnabledState();
			}
		}
	}
}
