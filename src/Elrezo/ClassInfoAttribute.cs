/*
 * Attribute carrying a table-name string for the class it decorates.
 */
using System;

namespace Elrezo
{
	public class ClassInfoAttribute : Attribute
	{
		public string TableName;
	}
}
