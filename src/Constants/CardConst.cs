/*
 * Skill ids that mean none; the main and passive ones are both 1.
 */
namespace Belretec.Constants
{
	public static class CardConst
	{
		public const long MainSkillNoneId = 1L;

		public const long PassiveSkillNoneId = 1L;
	}
}
