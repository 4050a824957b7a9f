using System;
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API;

namespace Belretec.Common
{
	/// <summary>
	/// Reads the error of a finished API call. An APIException carries the server's resultCode and
	/// is left to the caller; any other error (network, time-out, maintenance, ...) has already
	/// been shown by the scene's error handler.
	/// </summary>
	public static class APIResultExtension
	{
		/// <summary>
		/// Calls onAPIError with the server's code, or onHandled when the error handler has already
		/// dealt with the failure.
		/// </summary>
		public static void ErrorHandling(this Result result, Action<Belretec.Network.ErrorCode> onAPIError, Action onHandled = null)
		{
			var apiException = result.Error as APIException;
			if (apiException != null)
			{
				if (onAPIError != null)
				{
					onAPIError(apiException.errorCode);
				}
			}
			else if (onHandled != null)
			{
				onHandled();
			}
		}

		/// <summary>
		/// True when the failure is not a server result code, so its dialog has already been shown.
		/// </summary>
		public static bool IsAlreadyErrorHandling(this Result result)
		{
			return !(result.Error is APIException);
		}

		/// <summary>
		/// The server's result code, or NetworkError when the call failed before one arrived.
		/// </summary>
		public static Belretec.Network.ErrorCode ErrorCode(this Result result)
		{
			var apiException = result.Error as APIException;
			return apiException != null ? apiException.errorCode : Belretec.Network.ErrorCode.NetworkError;
		}
	}
}
