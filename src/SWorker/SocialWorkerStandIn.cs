// Stand-in for the SocialWorker native plug-in (posting to LINE and Twitter): no social app is on this machine, so every post answers NotAvailable.
using System;

namespace SWorker
{
    public static class SocialWorker
    {
        public static void PostLine(string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            onResult.SafeCall(SocialWorkerResult.NotAvailable);
        }

        public static void PostTwitter(string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            onResult.SafeCall(SocialWorkerResult.NotAvailable);
        }
    }
}
