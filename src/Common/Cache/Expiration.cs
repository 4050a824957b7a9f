/*
 * Computes the next expiry time from a given current time, for use by an ExpirationPolicy.
 */
using System;

namespace Belretec.Common.Cache
{
	public interface Expiration
	{
		DateTime Next(DateTime now);
	}
}
