/*
 * Thin extension wrappers over string and LINQ calls, so they can be written in method form.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// String and collection helpers used across the client.
/// </summary>
public static class StringExtension
{
    public static string Fmt(this string format, params object[] args)
    {
        return string.Format(format, args);
    }

    public static bool IsNullOrEmpty(this string str)
    {
        return string.IsNullOrEmpty(str);
    }

    public static bool IsNullOrWhiteSpace(this string str)
    {
        return string.IsNullOrWhiteSpace(str);
    }

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
    {
        // A null source counts as empty; Any stops at the first element, so a long sequence is not
        // walked.
        return source == null || !source.Any();
    }

    public static int CountChars(this string str, char c)
    {
        return str.Count(x => x == c);
    }
}
