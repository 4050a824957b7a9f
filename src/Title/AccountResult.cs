namespace Belretec.Title
{
    /// <summary>
    /// The player's choice on the account screen.
    /// </summary>
    public enum AccountResult
    {
        Cancel,
        CreateNewAccount,
        TakeOver,
    }
}
