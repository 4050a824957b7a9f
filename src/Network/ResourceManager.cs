/*
 * Requests version information for all resources through ResourceCall, with ResourceCheck set to
 * NoCheck and Call given false in both overloads.
 */
using Belretec.Common;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Calls;
using Elrezo.Concurrent;
using UnityEngine;

namespace Belretec.Network
{
	public class ResourceManager
	{
		BelretecClient client;
		ResourceCall resourceCall;

		public ResourceManager (BelretecClient client)
		{
			this.client = client;
			resourceCall = new ResourceCall (this.client);
		}

		public Future<VersionAllResponseInfo> VersionAll (int platformKind)
		{
			var future = resourceCall.VersionAll (platformKind).ResourceCheck (ResourceCheckType.NoCheck).Call (false);
			return future;
		}

		/// <summary>
		/// Sends the same request as the other overload, with the platform kind taken from
		/// GetPlatformKind, which always returns 2.
		/// </summary>
		public Future<VersionAllResponseInfo> VersionAll ()
		{
			var future = resourceCall.VersionAll (GetPlatformKind ()).ResourceCheck (ResourceCheckType.NoCheck).Call (false);
			return future;
		}

		private int GetPlatformKind ()
		{
			return 2;
		}

	}
}
