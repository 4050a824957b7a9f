/*
 * Attribute marking a key member, with primary and auto-increment flags.
 */
using System;

namespace Elrezo
{
	public class KeyAttribute : Attribute
	{
		public bool AutoIncrement;
		public bool IsPrimary;
	}
}
