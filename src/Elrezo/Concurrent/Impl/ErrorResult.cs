/*
 * A failed result holding an exception: Success is false, HasError is true, and reading Result
 * through either interface throws NotAllowedOperationException instead of returning a value.
 */
using System;

namespace Elrezo.Concurrent.Impl
{
	public class ErrorResult<T> : Result, Result<T>
	{
		Exception e;

		public ErrorResult(Exception e)
		{
			this.e = e;
		}

		object Result.Result { get { throw new NotAllowedOperationException( "This is an error result" ); } }
		public T Result { get { throw new NotAllowedOperationException( "This is an error result" ); } }

		public Exception Error
		{
			get
			{
				return e;
			}
		}

		public bool Success
		{
			get
			{
				return false;
			}
		}

		public bool HasError
		{
			get
			{
				return true;
			}
		}
	}
}
