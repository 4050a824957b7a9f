// Stand-in for the Google Play Games plug-in (GooglePlayGames): no Play services here, so no user is ever signed in.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        /// <summary>
        /// Leaves Social.Active as it is: the engine's platform, whose user is not authenticated.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public PlayGamesLocalUser localUser => user;

        public void SignOut()
        {
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            callback?.Invoke(UIStatus.NotAuthorized);
        }
    }

    public class PlayGamesLocalUser
    {
        public bool authenticated => false;

        /// <summary>
        /// No user is signed in, so there is no token: the callback gets null.
        /// </summary>
        public void GetIdToken(Action<string> idTokenCallback)
        {
            idTokenCallback?.Invoke(null);
        }
    }
}
