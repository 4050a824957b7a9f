// Stand-in for the Google Play Games plug-in (GooglePlayGames): no Play services here, so no user is ever signed in.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        /// <summary>
        /// Makes this the platform behind Social.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => user;

        /// <summary>
        /// Nothing can be reported without a signed-in user.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public void SignOut()
        {
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            callback?.Invoke(UIStatus.NotAuthorized);
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public string userName => string.Empty;

        public string id => string.Empty;

        public bool authenticated => false;

        /// <summary>
        /// Sign-in always fails: there is no Play services account here.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        /// <summary>
        /// No user is signed in, so there is no token: the callback gets null.
        /// </summary>
        public void GetIdToken(Action<string> idTokenCallback)
        {
            idTokenCallback?.Invoke(null);
        }
    }
}
