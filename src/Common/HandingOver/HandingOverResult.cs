/*
 * Handover outcome: Success is 0, then Fail and Cancel.
 */
namespace Belretec.Common.HandingOver
{
	public enum HandingOverResult
	{
		Success,
		Fail,
		Cancel
	}
}
