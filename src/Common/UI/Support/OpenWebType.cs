/*
 * Web pages the support screen can open, from FAQ at 0 to Credit at 5.
 */
namespace Belretec.Common.UI.Support
{
	public enum OpenWebType
	{
		FAQ,
		TermOfService,
		ActOnSpecifiedCommercialTransactions,
		ActOnSettlement,
		CopyrightNotice,
		Credit
	}
}
