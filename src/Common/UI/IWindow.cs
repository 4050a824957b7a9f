/*
 * Contract for a framed window: title text and styling, a close button with an optional close
 * action, side decoration, top and bottom bars and frames, background image or color, and an
 * overall color.
 */
using System;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
	public interface IWindow
	{
		RectTransform CornerDecorationParent { get; }

		void SetTitle(string title);

		void SetTitleFont(Font font);

		void SetTitleColor(Color color);

		void SetTitleStyle(FontStyle style);

		void SetTitleSize(int fontSize);

		/// <summary>
		/// Defaults such as isShow = true come from IWindow whenever a call goes through this
		/// interface, whatever an implementing class declares.
		/// </summary>
		void ShowTitle(bool isShow = true);

		void ShowCloseButton(bool isShow = true);

		void ShowCloseButton(Action onClose, bool isShow = true);

		void SetCloseAction(Action onClose);

		void ShowSideDecoration(bool isShow = true, bool autoFit = true);

		void ShowTopBar(bool isShow = true);

		void ShowTopFrame(bool isShow = true);

		void ShowBottomFrame(bool isShow = true);

		void ShowBottomBar(bool isShow = true);

		void ShowHalfBottomBar(bool isShow = true);

		void SetBackgroundImage(Sprite sprite);

		void SetBackgroundColor(Color color);

		void SetBackgroundImage(bool isBlack);

		void SetColor(Color color);
	}
}
