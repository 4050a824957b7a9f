/*
 * Compares and hashes UnitColor values through the enum's own Equals and GetHashCode, for use in
 * dictionaries and sets.
 */
using System.Collections.Generic;

namespace Belretec.Common.Enum
{
	public class UnitColorEqualityComparer : IEqualityComparer<UnitColor>
	{
		public bool Equals(UnitColor x, UnitColor y)
		{
			return x.Equals(y);
		}
		
		public int GetHashCode(UnitColor obj)
		{
			return obj.GetHashCode();
		}
	}
}
