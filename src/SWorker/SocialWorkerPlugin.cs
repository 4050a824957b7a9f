// Stand-in for the native sharing plug-in (posts a message through the LINE or Twitter app of the device): no such app is here, so every post answers NotAvailable.
using System;

namespace SWorker
{
    public static class SocialWorker
    {
        public static void PostLine(string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            onResult?.Invoke(SocialWorkerResult.NotAvailable);
        }

        public static void PostTwitter(string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            onResult?.Invoke(SocialWorkerResult.NotAvailable);
        }
    }
}
