/*
 * Holds the support contact mail address as one read-only string.
 */
namespace Belretec.Constants
{
    public static class MailAddress
    {
        public static readonly string Inquery = "inquiry@support.example";
    }
}
