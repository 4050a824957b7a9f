/*
 * Common constants: a client time allowance of 300, date-line hour 4, and 0 meaning unlimited.
 */
namespace Belretec.Constants
{
	public static class CommonConst
	{
		public const int ClientDateTimeAllowance = 300;

		public const int DateLineHour = 4;

		public const long LimitedIsUnlimited = 0L;
	}
}
