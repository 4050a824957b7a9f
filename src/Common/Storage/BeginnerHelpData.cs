/*
 * Defines beginner help rows and a storage that loads the rows for one help page, sorted by
 * display order. A raw SQL query filters on the page's numeric value, and the database operation's
 * converter turns each result row into a data object. The PlaneUIName entry point first maps the
 * screen to a help page.
 */
using System.Collections.Generic;

using Elrezo.Sqlite;

using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
	public class BeginnerHelpData : BaseStorageData
	{
		public int helpUiName; // ヘルプ表示で指定するページ

		public int displayOrder; // 表示順（ページ内で指定する順）

		public string file; // Downloadファイルを取得するID
	}

	public class BeginnerHelpStorage : BaseStorage<BeginnerHelpStorage, BeginnerHelpData>
	{
		public BeginnerHelpStorage() { }

		DB Database { get { return StorageRoot.Instance.Database; } }

		#region Utility

		public List<BeginnerHelpData> GetDataByPlaneUIName(Belretec.Home.PlaneUIName uiName)
		{
			var helpUIName = HelpUINameExtentions.ConvertFrom(uiName);
			// A screen with no mapped help page gives null rather than an empty list, so callers
			// must check for both.
			if (helpUIName == HelpUIName.Undefined)
				return null;

			return GetDataByHelpUIName(helpUIName);
		}

		public List<BeginnerHelpData> GetDataByHelpUIName(HelpUIName helpUiName)
		{
			var sql = new System.Text.StringBuilder("Select BeginnerHelpData.* From BeginnerHelpData " +
										$"Where BeginnerHelpData.helpUiName = {(int)helpUiName} " +
										"Order by BeginnerHelpData.displayOrder");
			var resultSet = Database.Database.ExecuteQuery(sql.ToString());

			// A null result set is passed on as null, while a page with no rows gives an empty
			// list.
			if (resultSet == null)
			{
				return null;
			}

			var operation = Database.GetOperation<BeginnerHelpData>();
			var converter = operation.Converter;
			var list = new List<BeginnerHelpData>();
			// The using block disposes the result set once every row has been read.
			using (resultSet)
			{
				while (resultSet.Next())
				{
					var data = converter.FromRow(resultSet);
					list.Add(data);
				}
			}

			return list;
		}
		#endregion
	}
}
