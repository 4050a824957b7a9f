// Stand-in for the Google Play Games plug-in (GooglePlayGames.BasicApi): the result of a Play Games screen.
namespace GooglePlayGames.BasicApi
{
    public enum UIStatus
    {
        Valid = 1,
        InternalError = -2,
        NotAuthorized = -3,
    }
}
