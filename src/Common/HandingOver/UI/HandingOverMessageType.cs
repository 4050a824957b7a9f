/*
 * Handover message kinds: four verify messages, then three login messages.
 */
namespace Belretec.Common.HandingOver.UI
{
	public enum HandingOverMessageType
	{
		VerifyConfirm,
		VerifyForceConfirm,
		VerifyError,
		VerifySuccess,
		LoginConfirm,
		LoginSuccess,
		LoginError
	}
}
