/*
 * Sends a click on a category tab to the current child of PresentBoxUIRoot, passing the category
 * held by the SelectCategoryButtonBuilder on the same GameObject.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using UnityEngine.Events;

namespace Belretec.PresentBox
{
	///<summary>プレゼントボックスのカテゴリボタンの実装担当クラス</summary>
	public class SelectCategoryButtonResponder : ButtonEventTrigger
	{
		///<summary>カテゴリ選択ボタンのビルダークラス</summary>
		SelectCategoryButtonBuilder builder;

		//初期化
		protected override void Start()
		{
			base.Start();
			builder = gameObject.GetComponent<SelectCategoryButtonBuilder>();
			onClick.AddListener(SelectStatus);
		}

		///<summary>子の状態で分岐している</summary>
		private void SelectStatus()
		{
			PresentBoxUIRoot.Instance.CurrentChild.ClickSelectFilterButton(builder.SelectingPresentBoxCategory);
		}
	}
}
