/*
 * Classifies an integer battle result code as win, lose or draw with three separate switch checks;
 * the three code sets do not overlap, and any other code makes all three return false.
 */
namespace Belretec.Common.Enum
{
	public class BattleResult
	{
		public static bool Win(int result)
		{
			switch (result)
			{
				case 1: 	return true;
				case 4: 	return true;
				case 6: 	return true;
				default: return false;
			}
		}

		public static bool Lose(int result)
		{
			switch (result)
			{
				case 2: 	return true;
				case 5: 	return true;
				case 7: 	return true;
				case 10: 	return true;
				case 200: 	return true;
				case 201: 	return true;
				case 202: 	return true;
				default: return false;
			}
		}

		public static bool Draw(int result)
		{
			switch (result)
			{
				case 3: 	return true;
				case 8: 	return true;
				default: return false;
			}
		}
	}
}
