/*
 * Base for modal item-use confirmation popups: subclasses call InitButton with OK and cancel
 * actions, and each exit runs the chosen action, starts the hide animation, and passes the
 * subclass's WindowClose as its completion callback. Tapping outside the popup, the back button
 * and the home button all act as cancel.
 */
using System;
using Belretec.Common.UI;
using Belretec.Common.Storage;
using Belretec.Common.Cache;
using Belretec.Card.UI;
using Belretec.Card.UI.PowerupResult;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Enum;
using Belretec.Home;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Item.UI
{
	public abstract class UseItemConfirmPopup : AnimationUICanvasBehaviour, IBackButtonOwner, IHomeButtonOwner
	{
		private const string Title = "アイテム使用確認";
		protected const string PrefabDir = "UseItem/Popup/";
		
		[SerializeField] private Button okButton;
		[SerializeField] private Button cancelButton;
		
		protected System.Action okAction = null;
		protected System.Action cancelAction = null;


		
		public override bool IsPrefab { get { return true; } }
		public override bool IsModal { get { return true; } }


		protected void InitButton(System.Action onOk, System.Action onCancel)
		{
			okAction = onOk;
			cancelAction = onCancel;
			
			okButton.onClick.RemoveAllListeners();
			// Each listener removes itself before acting, so a second tap on that button does
			// nothing; InitButton must be called again to re-arm it.
			okButton.onClick.AddListener(() => {
				okButton.onClick.RemoveAllListeners();
				Ok();
			});
			
			cancelButton.onClick.RemoveAllListeners();
			cancelButton.onClick.AddListener(() => {
				cancelButton.onClick.RemoveAllListeners();
				Cancel();
			});
		}
		
		private void Ok()
		{
			if (okAction != null) { okAction(); }
			// The action runs before hiding starts; WindowClose is handed to Hide as its
			// completion callback.
			Hide(() => { WindowClose(); });
		}
		
		private void Cancel()
		{
			if (cancelAction != null) { cancelAction(); }
			Hide(() => { WindowClose(); });
		}
		
		/// <summary>
		/// Gets or adds a CanvasGroup and makes it invisible; keep the returned group to pass to
		/// ShowCanvasGroup later.
		/// </summary>
		protected CanvasGroup HideByCanvasGroup(GameObject hideRoot)
		{
			var group = hideRoot.GetOrAddComponent<CanvasGroup>();
			group.alpha = 0f;
			return group;
		}
		
		protected void ShowCanvasGroup(CanvasGroup canvasGroup)
		{
			canvasGroup.alpha = 1f;
		}
		
		public override void OnModalClickWhenOpening()
		{
			Cancel();
		}
		
		public void ClickBackButton()
		{
			Cancel();
		}
		
		public void ClickHomeButton()
		{
			// Cancel runs first, so the cancel action and close begin before the move to home.
			Cancel();
			PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
		}

		protected abstract void WindowClose();
	}
}
