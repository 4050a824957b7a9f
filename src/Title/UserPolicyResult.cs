namespace Belretec.Title
{
    /// <summary>
    /// The outcome of the user policy screen; AlreadyAccepted skips the question.
    /// </summary>
    public enum UserPolicyResult
    {
        Reject,
        Accept,
        AlreadyAccepted,
    }
}
