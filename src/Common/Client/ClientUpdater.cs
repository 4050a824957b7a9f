using UnityEngine;

namespace Belretec.Common.Client
{
    /// <summary>
    /// Sends the player to the store page of this application when the server no longer accepts
    /// the client's version.
    /// </summary>
    public static class ClientUpdater
    {
        /// <summary>
        /// The store page of this application, on the platforms that have one; null elsewhere.
        /// </summary>
        static string StoreUrl
        {
            get
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    return "market://details?id=" + Application.identifier;
                }
                return null;
            }
        }

        public static bool CanUpdate()
        {
            return StoreUrl != null;
        }

        public static void Update()
        {
            if (CanUpdate())
            {
                Application.OpenURL(StoreUrl);
            }
        }
    }
}
