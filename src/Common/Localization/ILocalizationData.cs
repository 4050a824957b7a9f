/*
 * Localization entry: a key, a bool-returning Parse of one line, and a log form.
 */
using Belretec.Common.Enum;
using Belretec.Common.Storage;

namespace Belretec.Common.Localization
{
	public interface ILocalizationData
	{
		string Key { get; }

		bool Parse(string line);

		string ToLog();
	}
}
