/*
 * Does the same for group tabs as the category builder does for categories. On each change of the
 * shared selected group, the matching tab shows the selected sprite and disables its responder,
 * and every other tab shows the unselected sprite and enables it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.PresentBox
{
	///<summary>プレゼントボックスの選択ボタンの描画を担当するクラス</summary>
	public class SelectGroupButtonBuilder : MonoBehaviour
	{
		///<summary>対象のGameObjectのImageコンポーネント</summary>
		[SerializeField]
		Image targetImage;
		///<summary>アクティブ時の画像</summary>
		[SerializeField]
		Sprite selectingButtonSprite;
		///<summary>非アクティブ時の画像</summary>
		[SerializeField]
		Sprite unselectingButtonSprite;
		///<summary>対象のボタンが持つプレゼントボックスグループ</summary>
		[SerializeField]
		SelectingPresentBoxGroup selectingPresentBoxGroup;
		///<summary>ボタンのイベントを担当するクラス</summary>
		SelectGroupButtonResponder responder;

		///<summary>対象のボタンのプレゼントボックスグループ</summary>
		public SelectingPresentBoxGroup SelectingPresentBoxGroup
		{
			get { return selectingPresentBoxGroup; }
		}

		//初期化
		private void Start()
		{
			// The current group is not applied here, so the look is first set by the next group
			// change after Start.
			PresentBoxUIRoot.Instance.Variables.PresentBoxGroup.Changing += OnSelectingPresentBoxGroupChanging;
			responder = gameObject.GetComponent<SelectGroupButtonResponder>();
		}

		//終了処理
		void OnDestroy()
		{
			if (PresentBoxUIRoot.Instance != null)
				PresentBoxUIRoot.Instance.Variables.PresentBoxGroup.Changing -= OnSelectingPresentBoxGroupChanging;
		}

		///<summary>選択中のプレゼントボックスグループ変更時のイベント</summary>
		void OnSelectingPresentBoxGroupChanging(SelectingPresentBoxGroup newGroup)
		{
			bool isEqual = newGroup == this.SelectingPresentBoxGroup;
			// Disabling the selected tab keeps a click on the current group from being sent again.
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
