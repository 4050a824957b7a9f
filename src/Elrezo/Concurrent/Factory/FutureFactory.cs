/*
 * Creates futures: an open one for the caller to complete through FutureCall, or one already
 * completed with a given result or error.
 */
using System;
using Elrezo.Concurrent.Impl;

namespace Elrezo.Concurrent.Factory
{
	public static class FutureFactory
	{
		public static FutureCall<T> NewFuture<T>()
		{
			return new FutureImpl<T>();
		}

		public static Future<T> Success<T>(T result)
		{
			var r = new FutureImpl<T>();
			r.SetResult( result );
			return r;
		}

		public static Future<T> Error<T>( Exception e )
		{
			var r = new FutureImpl<T>();
			r.SetError( e );
			return r;
		}
	}	
}
