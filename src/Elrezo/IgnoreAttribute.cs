/*
 * Attribute with flags to exclude a member from JSON, the database, or both.
 */
using System;

namespace Elrezo
{
	public class IgnoreAttribute : Attribute
	{
		public bool IgnoreInJSON;
		public bool IgnoreInDB;
	}
}
