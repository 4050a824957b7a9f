/*
 * Fixed settings the plane UI uses to open the battle log: no user status bar, the prefab path,
 * bright and dark background colours as RGBA bytes, the title image path and the subtitle text.
 */
using UnityEngine;
using Belretec.Home;

namespace Belretec.MyPage
{
	public class BattleLogUIParameter : PlaneUIParameter
	{
		public override bool ShowsUserStatusUI
		{ 
			get { return false; }
		}

		protected override string UIPath
		{
			get { return "Prefabs/MyPage/BattleLogUI"; }
		}

		public override Color32 BrightBackgroundColor
		{
			get { return new Color32(166, 190, 203, 255); }
		}

		public override Color32 DarkBackgroundColor
		{
			get { return new Color32(0, 57, 72, 255); }
		}

		public override string TitleImagePath
		{
			get { return "Common/TitleBar/BattleLog"; }
		}

		public override string SubTitleString
		{
			get { return "対人バトルの記録を閲覧することができます"; }
		}
	}
}
