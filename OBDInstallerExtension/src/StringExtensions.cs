/*
 * Adds a substring test to string that uses a chosen StringComparison, passing it to IndexOf, and
 * rejects a null substring or an undefined comparison value.
 */
using System;

public static class StringExtensions
{
    public static bool Contains(this string str, string substring, StringComparison comp)
    {
        if (substring == null)
        {
            throw new ArgumentNullException("substring", "substring cannot be null.");
        }
        if (!Enum.IsDefined(typeof(StringComparison), comp))
        {
            throw new ArgumentException("comp is not a member of StringComparison", "comp");
        }
        return str.IndexOf(substring, comp) >= 0;
    }
}
