/*
 * Orders UnitColor values by their underlying integer values for sorting.
 */
using System.Collections.Generic;

namespace Belretec.Common.Enum
{
	public class UnitColorComparer : IComparer<UnitColor>
	{
		public int Compare(UnitColor x, UnitColor y)
		{
			return ((int)x).CompareTo((int)y);
		}
	}
}
