/*
 * Sends a click on a group tab to the current child of PresentBoxUIRoot, passing the group held by
 * the SelectGroupButtonBuilder on the same GameObject.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using UnityEngine.Events;

namespace Belretec.PresentBox
{
	///<summary>プレゼントボックスのグループボタンの実装担当クラス</summary>
	public class SelectGroupButtonResponder : ButtonEventTrigger
	{
		///<summary>グループ選択ボタンのビルダークラス</summary>
		SelectGroupButtonBuilder builder;

		//初期化
		protected override void Start()
		{
			base.Start();
			builder = gameObject.GetComponent<SelectGroupButtonBuilder>();
			onClick.AddListener(SelectGroup);
		}

		///<summary>子の状態で分岐している</summary>
		void SelectGroup()
		{
			PresentBoxUIRoot.Instance.CurrentChild.ClickSelectGroupButton(builder.SelectingPresentBoxGroup);
		}
	}
}
