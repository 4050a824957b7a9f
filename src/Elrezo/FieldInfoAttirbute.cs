/*
 * Attribute carrying alternate JSON and database names for a member.
 */
using System;

namespace Elrezo
{
	public class FieldInfoAttirbute : Attribute
	{
		public string NameForJSON;
		public string NameForDB;
	}
}
