/*
 * How mission progress is judged: Current 1, Progress 2 or Total 3.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum MissionJudgeType
	{
		Current = 1,
		Progress,
		Total
	}
}
