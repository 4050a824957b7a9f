using UnityEngine;

namespace Belretec.Common.Client
{
    /// <summary>
    /// The version of this client, as sent to the server and shown on the title screen.
    /// </summary>
    public static class ApplicationUtil
    {
        public static string GetAppVersion()
        {
            return Application.version;
        }

        public static string GetDisplayAppVersion()
        {
            return Application.version;
        }
    }
}
