/*
 * Groups several responses into one list whose elements can be any ResponseInfoBase subtype.
 * Callers must check or cast each element by its runtime type. ToString prints only the list's
 * type name.
 */
using Belretec.Common.Cache;
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	[InfoType("WrappedSequentialResponseInfo")]
	public class WrappedSequentialResponseInfo : ResponseInfoBase
	{
		public List<ResponseInfoBase> results;

		public WrappedSequentialResponseInfo() {}

		public WrappedSequentialResponseInfo(
			List<ResponseInfoBase> results
		)
		{
			this.results = results;
		}

		public override string ToString()
		{
			var item = "WrappedSequentialResponseInfo"
				+ " ( "
				+ "results: " + results
				+ ")";
			return item;
		}
	}
}
