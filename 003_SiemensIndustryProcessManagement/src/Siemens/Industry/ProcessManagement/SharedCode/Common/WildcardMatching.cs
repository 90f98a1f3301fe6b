namespace Siemens.Industry.ProcessManagement.SharedCode.Common
{
  using System.Text;
  using System.Text.RegularExpressions;

  internal static class WildcardMatching
  {
    /// <summary>
    /// adds wildcards to the search text
    /// </summary>
    /// <remarks>
    /// if pattern contains nor * or ?, a wildcard is put at the beginning and end of the pattern
    /// </remarks>
    /// <param name="pattern"></param>
    /// <returns></returns>
    public static string AddWildCards(string pattern)
    {
      // A pattern with no * or ? is wrapped so it matches anywhere in the text: "abc" becomes
      // "*abc*". A null pattern throws here.
      if (pattern.Contains("*") || pattern.Contains("?"))
      {
        return pattern;
      }
      else
      {
        return string.Format("*{0}*", pattern);
      }
    }

    /// <summary>
    /// Converts the given pattern into a regex
    /// </summary>
    /// <remarks>
    /// use this if you need to match several objects using the same pattern so it is only compiled once.
    /// </remarks>
    /// <param name="pattern">The pattern with * and ? wildcards, e.g. Test*</param>
    /// <param name="ignoreCase">whether the match should be case insensitive</param>
    /// <returns></returns>
    public static Regex CompilePattern(string pattern, bool ignoreCase)
    {
      // Escaping first makes every regex metacharacter literal. The Replace calls below then turn
      // only the escaped wildcard forms back into regex syntax, so "*" becomes "\*" and then ".*".
      StringBuilder regexPattern = new StringBuilder(Regex.Escape(pattern));

      regexPattern = regexPattern.Replace(Regex.Escape("*"), ".*");
      regexPattern = regexPattern.Replace(Regex.Escape("?"), ".");
      // Regex.Escape escapes "#", so a literal # in the pattern stands for one digit.
      regexPattern = regexPattern.Replace(Regex.Escape("#"), @"[0-9]");
      regexPattern = regexPattern.Replace(Regex.Escape("[!"), @"[^");
      regexPattern = regexPattern.Replace(Regex.Escape("["), "[");
      regexPattern = regexPattern.Replace(Regex.Escape("]"), "]");

      // The anchors require a whole match, but with Multiline they bind to line starts and ends.
      // Any single line of the text that fits the pattern is enough.
      regexPattern.Insert(0, "^");
      regexPattern.Append("$");

      RegexOptions regexOptions = RegexOptions.None;
      if (ignoreCase)
      {
        regexOptions |= RegexOptions.IgnoreCase;
      }

      // Always multiline
      regexOptions |= RegexOptions.Multiline;

      return new Regex(regexPattern.ToString(), regexOptions);
    }

    /// <summary>
    /// Perform a VB-like "Like" string pattern match
    /// </summary>
    /// <param name="text">The string to test</param>
    /// <param name="pattern">The pattern to match with *</param>
    /// <param name="ignoreCase">Whether or not to be case insensitive</param>
    /// <returns>True or false depending on if the pattern was matched</returns>
    public static bool Like(string text, string pattern, bool ignoreCase)
    {
      // Null or empty text, a null or empty pattern, and a lone "*" all count as a match without
      // building a regex.
      if (pattern == null || text == null || pattern.Length == 0 || text.Length == 0 || pattern.Equals("*"))
      {
        return true;
      }

      StringBuilder regexPattern = new StringBuilder(Regex.Escape(pattern));

      regexPattern = regexPattern.Replace(Regex.Escape("*"), ".*");
      regexPattern = regexPattern.Replace(Regex.Escape("?"), ".");
      regexPattern = regexPattern.Replace(Regex.Escape("#"), @"[0-9]");
      regexPattern = regexPattern.Replace(Regex.Escape("[!"), @"[^");
      regexPattern = regexPattern.Replace(Regex.Escape("["), "[");
      regexPattern = regexPattern.Replace(Regex.Escape("]"), "]");

      // Regex.IsMatch is unanchored, so the outer ".*" changes nothing. As in CompilePattern, one
      // matching line of the text is enough.
      regexPattern.Insert(0, ".*^");
      regexPattern.Append("$.*");

      RegexOptions options = RegexOptions.None;
      if (ignoreCase)
      {
        options |= RegexOptions.IgnoreCase;
      }
      // Always multiline
      options |= RegexOptions.Multiline;

      return Regex.IsMatch(text, regexPattern.ToString(), options);
    }
  }
}
