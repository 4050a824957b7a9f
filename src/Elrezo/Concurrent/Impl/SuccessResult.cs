/*
 * Wraps an already known value as a successful result: both Result views return the stored value,
 * Error is always null and Success is always true.
 */
using System;

namespace Elrezo.Concurrent.Impl
{
	/// <summary>
	/// A succeeded result holding its value.
	/// </summary>
	public class SuccessResult<T> : Result, Result<T>
	{
		T value;

		public SuccessResult(T value)
		{
			this.value = value;
		}

		object Result.Result { get { return value; } }
		public T Result { get { return value; } }

		public Exception Error { get { return null; } }

		public bool Success { get { return true; } }

		public bool HasError { get { return false; } }
	}
}
