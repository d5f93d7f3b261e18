using System;
using System.Linq;

namespace DependDB.Util
{
  public static class StringExtensions
  {
    /// <summary>
    /// Returns <c>true</c> if the string contains no uppercase characters.
    /// </summary>
    /// <param name="value">The string to test.</param>
    public static bool IsLower(this string value)
    {
      // Non-letters count as lowercase, and an empty string returns true.
      return value.All(t => !Char.IsUpper(t));
    }
  }
}
