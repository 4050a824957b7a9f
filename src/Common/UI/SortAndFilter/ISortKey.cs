/*
 * One sort key: its id, display name and reverse order flag.
 */
namespace Belretec.Common.UI.SortAndFilter
{
	public interface ISortKey
	{
		SortKeyEnum Id { get; }

		string Name { get; }

		bool ReverseOrder { get; }
	}
}
