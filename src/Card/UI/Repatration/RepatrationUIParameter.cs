/*
 * Sets up the repatration screen: the UI prefab path, the title bar image, the subtitle text and
 * the bright and dark background colors, with the user status UI hidden.
 */
using UnityEngine;
using Belretec.Home;

namespace Belretec.Card.UI.Repatration
{
	public class RepatrationUIParameter : CardUIParameter
	{
		protected override string UIPath
		{
			get
			{
				return "Prefabs/Card/UI/RepatrationUI";
			}
		}

		public override bool ShowsUserStatusUI
		{
			get
			{
				return false;
			}
		}

		public override Color32 BrightBackgroundColor
		{
			get
			{
				return new Color32(149, 129, 141, 255);
			}
		}

		public override Color32 DarkBackgroundColor
		{
			get
			{
				return new Color32(36, 23, 32, 255);
			}
		}

		public override string TitleImagePath
		{
			get
			{
				return "Common/TitleBar/Repatration";
			}
		}

		public override string SubTitleString
		{
			get
			{
				return "武将と別れてゴールドを手に入れることができます";
			}
		}
	}
}
