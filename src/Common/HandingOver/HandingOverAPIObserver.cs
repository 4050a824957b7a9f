/*
 * Gives callers a say on bad-request API errors: the result code is cast to ErrorCode and passed
 * to OnBadRequestEvent, and when the handler returns true an empty option is returned instead of
 * the base handling.
 */
using Belretec.Network;
using Belretec.Network.API;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Http;

namespace Belretec.Common.HandingOver
{
    public class HandingOverAPIObserver : APIObserver<SimpleAPIErrorHandler>
    {
        public delegate bool OnBadRequestHandler(ErrorCode errorCode);

        public event OnBadRequestHandler OnBadRequestEvent;

        public override Option<Future<Response>> OnBadRequest(Response res, int resultCode, string message)
        {
            Debug.Log("HandingOverAPIObserver " + resultCode);

            var errorCode = (ErrorCode)resultCode;
            // With several subscribers, only the last one's return value is used.
            var isHandled = OnBadRequestEvent(errorCode);

            if (isHandled)
            {
                return Option<Future<Response>>.None();
            }

            return base.OnBadRequest(res, resultCode, message);
        }
    }
}
