/*
 * PrettyFormatClientName keeps the leading run of non-digit characters: "Acme 2" becomes "Acme ",
 * and a name starting with a digit is returned unchanged.
 */
using System.Text.RegularExpressions;

namespace PriteLix.Engagement.Common
{
    public static class Utilities
    {
        public static string PrettyFormatClientName(string actualClientName)
        {
            var match = new Regex(@"^(\D+)").Match(actualClientName);
            if (!match.Success) return actualClientName;
            return match.Groups[0].Value;
        }
    }
}
