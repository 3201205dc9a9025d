/*
 * Gives .NET Framework a string replace with a chosen comparison: each match of oldValue, searched
 * from where the last match ended, is swapped for newValue as a StringBuilder collects the text.
 */
using System.Text;

namespace FenvaBex;

/// <summary>
/// net48 lacks string.Replace(string, string, StringComparison).
/// </summary>
internal static class StringExtensions
{
    public static string Replace(this string text, string oldValue, string newValue, StringComparison comparison)
    {
        var sb = new StringBuilder();
        int start = 0, index;
        while ((index = text.IndexOf(oldValue, start, comparison)) >= 0)
        {
            sb.Append(text, start, index - start).Append(newValue);
            // Matches never overlap: replacing "aa" in "aaa" gives newValue followed by the
            // trailing "a".
            start = index + oldValue.Length;
        }
        return sb.Append(text, start, text.Length - start).ToString();
    }
}
