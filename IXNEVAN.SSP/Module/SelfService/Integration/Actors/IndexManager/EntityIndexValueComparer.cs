/*
 * Evaluates a condition between a stored value and a query value under an EvaluationOperation. The
 * public Compare picks a typed overload from the runtime type of the first value. Before that, it
 * tries to parse a string first value into the second value's type, then converts the second value
 * to match using the Convert class. Strings support Equal, NotEqual and Contains; char and bool
 * support only equality; the numeric and DateTime overloads also support the four ordering
 * operations. Any unsupported type or operation yields false rather than an error.
 */
using System;
using System.Linq;
using IXNEVAN.SSP.Module.SelfService.Model.Index;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.IndexManager
{
    /// <summary>
    /// Stateless helper; every member is static, so no instance is needed.
    /// </summary>
    class EntityIndexValueComparer
    {
        /// <summary>
        /// A null first value matches none of the type checks and returns false for every
        /// operation. The second value is converted with Convert, which throws when it cannot
        /// become the chosen type, for example Convert.ToInt32("abc"), so callers get an exception
        /// rather than false.
        /// </summary>
        public static bool Compare(object first, object second, EvaluationOperation operation)
        {
            // Worked example: first "42", second the int 7, LargerThan. The string parses to the
            // int 42, the int overload runs, and 42 > 7 gives true. With first "3.5" and the same
            // second, int parsing fails, so first stays a string and the string overload compares
            // "3.5" with "7", returning false for LargerThan.
            if (first is string)
                first = TryConvertFirstToSecond((string)first, second);

            // Reached only when parsing failed or second has no supported type; second becomes
            // text through Convert.ToString, so equality and Contains work on text.
            if (first is string)
                return Compare((string)first, second == null ? null : Convert.ToString(second), operation);

            else if (first is char || first is char?)
                return Compare(first as char?, second == null ? null : Convert.ToChar(second) as char?, operation);

            else if (first is bool || first is bool?)
                return Compare(first as bool?, second == null ? null : Convert.ToBoolean(second) as bool?, operation);

            else if (first is int || first is int?)
                return Compare(first as int?, second == null ? null : Convert.ToInt32(second) as int?, operation);

            else if (first is long || first is long?)
                return Compare(first as long?, second == null ? null : Convert.ToInt64(second) as long?, operation);

            else if (first is short || first is short?)
                return Compare(first as short?, second == null ? null : Convert.ToInt16(second) as short?, operation);

            else if (first is double || first is double?)
                return Compare(first as double?, second == null ? null : Convert.ToDouble(second) as double?, operation);

            else if (first is decimal || first is decimal?)
                return Compare(first as decimal?, second == null ? null : Convert.ToDecimal(second) as decimal?, operation);

            else if (first is float || first is float?)
                return Compare(first as float?, second == null ? null : Convert.ToSingle(second) as float?, operation);

            else if (first is DateTime || first is DateTime?)
                return Compare(first as DateTime?, second == null ? null : Convert.ToDateTime(second) as DateTime?, operation);

            // Reached for null first values and for types outside this list, such as byte or Guid.
            return false;
        }

        /// <summary>
        /// first is never null when called from the public Compare, so first.Equals cannot throw
        /// here. A null second makes Equal false and NotEqual true, and matching is ordinal and
        /// case-sensitive.
        /// </summary>
        static bool Compare(string first, string second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                return first.Equals(second);
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                return !first.Equals(second);
            }

            if (operation == EvaluationOperation.Contains)
            {
                // The null check keeps Contains from throwing ArgumentNullException; "abcd"
                // Contains "bc" is true, while ordering operations fall through to false.
                return second != null && first.Contains(second);
            }

            return false;
        }

        /// <summary>
        /// Characters are compared by their numeric code through int?; ordering operations are not
        /// handled and return false, so 'b' LargerThan 'a' is false.
        /// </summary>
        static bool Compare(char? first, char? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                if ((int?)first == (int?)second) return true;
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if ((int?)first != (int?)second) return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Only equality applies to booleans; a null second makes Equal false and NotEqual true,
        /// because lifted == treats null and a value as different.
        /// </summary>
        static bool Compare(bool? first, bool? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                if (first == second) return true;
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if (first != second) return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Uses lifted nullable operators: when second is null, every ordering test is false, Equal
        /// is false and NotEqual is true. For example, 5 LargerOrEqual 5 is true, while 5
        /// SmallerThan null is false.
        /// </summary>
        static bool Compare(int? first, int? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                if (first == second) return true;
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if (first != second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerThan)
            {
                if (first > second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerOrEqual)
            {
                if (first >= second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerThan)
            {
                if (first < second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerOrEqual)
            {
                if (first <= second) return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Same rules as the int overload; Convert.ToInt64 throws OverflowException when second
        /// lies outside the long range.
        /// </summary>
        static bool Compare(long? first, long? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                if (first == second) return true;
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if (first != second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerThan)
            {
                if (first > second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerOrEqual)
            {
                if (first >= second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerThan)
            {
                if (first < second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerOrEqual)
            {
                if (first <= second) return true;
                return false;
            }

            return false;
        }
        /// <summary>
        /// Values are widened to int? before each test, which gives the same results as comparing
        /// shorts directly. Convert.ToInt16 on a second such as 40000 throws OverflowException
        /// before this overload is reached.
        /// </summary>
        static bool Compare(short? first, short? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                if ((int?)first == (int?)second) return true;
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if ((int?)first != (int?)second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerThan)
            {
                if ((int?)first > (int?)second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerOrEqual)
            {
                if ((int?)first >= (int?)second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerThan)
            {
                if ((int?)first < (int?)second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerOrEqual)
            {
                if ((int?)first <= (int?)second) return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Floating-point rules apply: if either side is NaN, Equal and every ordering test are
        /// false and NotEqual is true. A second converted from text such as "1.5" depends on the
        /// current culture's decimal separator.
        /// </summary>
        static bool Compare(double? first, double? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                if (first == second) return true;
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if (first != second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerThan)
            {
                if (first > second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerOrEqual)
            {
                if (first >= second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerThan)
            {
                if (first < second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerOrEqual)
            {
                if (first <= second) return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Decimal comparison ignores trailing zeros, so 1.0m Equal 1.00m is true.
        /// </summary>
        static bool Compare(decimal? first, decimal? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                if (first == second) return true;
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if (first != second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerThan)
            {
                if (first > second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerOrEqual)
            {
                if (first >= second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerThan)
            {
                if (first < second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerOrEqual)
            {
                if (first <= second) return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Mirrors the double overload for single precision; NaN behaves the same way, and a double
        /// second is rounded to float by Convert.ToSingle before comparing.
        /// </summary>
        static bool Compare(float? first, float? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                if (first == second) return true;
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if (first != second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerThan)
            {
                if (first > second) return true;
                return false;
            }

            if (operation == EvaluationOperation.LargerOrEqual)
            {
                if (first >= second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerThan)
            {
                if (first < second) return true;
                return false;
            }

            if (operation == EvaluationOperation.SmallerOrEqual)
            {
                if (first <= second) return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Handles nulls explicitly: two nulls are Equal, exactly one null makes NotEqual true, and
        /// any null makes the ordering tests false. DateTime comparison uses ticks only, so two
        /// values with the same ticks but a different Kind count as equal.
        /// </summary>
        static bool Compare(DateTime? first, DateTime? second, EvaluationOperation operation)
        {
            if (operation == EvaluationOperation.Equal)
            {
                // True when both are null or both have values, which guards the .Value accesses
                // below.
                if (first == null == (second == null))
                {
                    if (first != null)
                    {
                        if (first.Value == second.Value) return true;
                        return false;
                    }
                    return true;
                }
                return false;
            }

            if (operation == EvaluationOperation.NotEqual)
            {
                if (first == null == (second == null))
                {
                    if (first != null)
                    {
                        if (first.Value != second.Value) return true;
                        return false;
                    }
                    return false;
                }
                return true;
            }

            if (operation == EvaluationOperation.LargerThan)
            {
                if (first != null && second != null)
                {
                    if (first.Value > second.Value) return true;
                    return false;
                }
                return false;
            }

            if (operation == EvaluationOperation.LargerOrEqual)
            {
                if (first != null && second != null)
                {
                    if (first.Value >= second.Value) return true;
                    return false;
                }
                return false;
            }

            if (operation == EvaluationOperation.SmallerThan)
            {
                if (first != null && second != null)
                {
                    // The lifted comparison gives the same result as the .Value form used in the
                    // other branches, since both values are known to be non-null here.
                    if (first < second) return true;
                    return false;
                }
                return false;
            }

            if (operation == EvaluationOperation.SmallerOrEqual)
            {
                if (first != null && second != null)
                {
                    if (first.Value <= second.Value) return true;
                    return false;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Parses the string into the runtime type of second, so a textual stored value can be
        /// compared as a number or date. Returns the original string when second is null, of
        /// another type, or when parsing fails, and the caller then falls back to string
        /// comparison.
        /// </summary>
        static object TryConvertFirstToSecond(string first, object second)
        {
            if (second is char || second is char?)
            {
                char result;
                // char.TryParse succeeds only for a string of exactly one character, so "ab" stays
                // a string.
                if (char.TryParse(first, out result))
                    return result;
            }

            else if (second is bool || second is bool?)
            {
                bool result;
                // bool.TryParse accepts "true" or "false" in any letter case, but not "1" or
                // "yes".
                if (bool.TryParse(first, out result))
                    return result;
            }

            else if (second is int || second is int?)
            {
                int result;
                // int.TryParse fails on "3.5" or on values outside the int range, leaving first as
                // a string.
                if (int.TryParse(first, out result))
                    return result;
            }

            else if (second is long || second is long?)
            {
                long result;
                if (long.TryParse(first, out result))
                    return result;
            }

            else if (second is short || second is short?)
            {
                short result;
                if (short.TryParse(first, out result))
                    return result;
            }

            else if (second is double || second is double?)
            {
                double result;
                // Double, decimal, float and DateTime parsing uses the current culture, so the
                // same text can parse differently between cultures.
                if (double.TryParse(first, out result))
                    return result;
            }

            else if (second is decimal || second is decimal?)
            {
                decimal result;
                if (decimal.TryParse(first, out result))
                    return result;
            }

            else if (second is float || second is float?)
            {
                float result;
                if (float.TryParse(first, out result))
                    return result;
            }

            else if (second is DateTime || second is DateTime?)
            {
                DateTime result;
                if (DateTime.TryParse(first, out result))
                    return result;
            }

            return first;
        }
    }
}
