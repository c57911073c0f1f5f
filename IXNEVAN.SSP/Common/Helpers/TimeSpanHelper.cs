/*
 * Parses short duration strings, a number followed by w, d, h or m, into a TimeSpan. It returns
 * false with a null result when nothing matches.
 */
using System;
using System.Text.RegularExpressions;

namespace IXNEVAN.SSP.Common.Helpers
{
    public class TimeSpanHelper
    {
        /// <summary>
        /// The pattern is unanchored, so the first number-unit pair anywhere wins: "2h30m" gives
        /// two hours and "x5d" gives five days.
        /// </summary>
        private static Regex rx = new Regex("(\\d+)(w|d|h|m)", RegexOptions.Compiled);

        public static bool tryParse(string str, out TimeSpan? result)
        {
            result = null;

            if (!string.IsNullOrEmpty(str))
            {
                var match = rx.Match(str.ToLower());

                if (match.Success && match.Groups.Count == 3)
                {
                    // Digits beyond the int range make int.Parse throw an OverflowException rather
                    // than return false.
                    int amount = int.Parse(match.Groups[1].Value);
                    string key = match.Groups[2].Value;
                    switch (key)
                    {
                        // Weeks are converted to days, e.g. "3w" becomes 21 days.
                        case "w": result = new TimeSpan(amount * 7, 0, 0, 0); break;
                        case "d": result = new TimeSpan(amount, 0, 0, 0); break;
                        case "h": result = new TimeSpan(amount, 0, 0); break;
                        case "m": result = new TimeSpan(0, amount, 0); break;
                    }
                }
            }

            return result.HasValue;
        }
    }
}
