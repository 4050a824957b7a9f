/*
 * A UI image cell that is visible only when both axis flags are set; ChangeEnabled sets its alpha
 * to 1 or 0 and returns that flag.
 */
using UnityEngine.UI;

namespace Belretec.Battle
{
	public class AreaHighlightCellImage : Image
	{
		public const int MaxRowSize = 3;
		public const int MaxColumnSize = 4;

		public bool enableX = true;
		public bool enableY = true;


		public bool ChangeEnabled()
		{
			var enable = (enableX && enableY);
			if(NumericExtensions.CompareWithTolerance(color.a, enable? 1.0f : 0.0f, 0.01f) != 0)
			{
				var tmpColor = color;
				tmpColor.a = enable? 1.0f : 0.0f;
				color = tmpColor;
			}

			return enable;
		}

	}
}
