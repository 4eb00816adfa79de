/*
 * Builds SQL Server text fragments for functions, casts, row limits and literal values. Callers
 * splice the returned strings straight into statements, so text values must go through ParamString
 * or the Escape methods, which double single quotes.
 */
using System;
using System.Linq;

namespace ZenviNix.Core.Zetta
{
    /// <summary>
    /// Describes the supported SQL statement syntax for the current database connection
    /// </summary>
    public class SqlSyntax
    {
        public string IsNullFunc => "ISNULL";
        public string LenFunc => "LEN";
        public string IndexOf(string findString, string searchInsideString)
        {
            return $"CHARINDEX({findString},{searchInsideString})";
        }
        public string DataLength => "DATALENGTH";
        public string LastIdentity => "CAST(SCOPE_IDENTITY() AS BIGINT)";
        public string GetDate => "GETDATE()";
        public string DbAndTableSeparator => "..";
        public string EscapeName(string name)
        {
            return "[" + name + "]";
        }
        /// <summary>
        /// TOP sits before the select list; LimitPostfix returns nothing, so a caller can wrap a
        /// query in both. For example, LimitPrefix(5) gives " TOP 5 ".
        /// </summary>
        public string LimitPrefix(int count) => $" TOP {count} ";
        public string Count_Int64 => $"COUNT_BIG";
        public string LimitPostfix(int count) => "";
        public string DateAdd(string intervalType, int count, string dateValue) => DateAdd(intervalType, count.ToString(), dateValue);
        public string DateAdd(string intervalType, string count, string dateValue) => $"DATEADD({intervalType},{count},{dateValue})";
        /// <summary>
        /// Concat("a","b","c") gives "a+b+c".
        /// </summary>
        public string Concat(params string[] args) => string.Join("+", args) ?? "";
        public string CastToInteger(string arg) => $"CAST({arg} AS INT)";
        public string CastToLong(string arg) => $"CAST({arg} AS BIGINT)";
        public string CastIntegerToBoolean(string arg) => $"CAST({arg} AS BIT)";
        public string CastIntegerToBooleanLogicalBool(string comparison) => $"CAST(CASE WHEN {comparison} THEN 1 ELSE 0 END AS BIT)";
        /// <summary>
        /// Style 3 reads the text as dd/mm/yy.
        /// </summary>
        public string ConvertToDateFromBCMaxStringDate(string arg) => $"CONVERT(DATETIME," + arg + ", 3)";
        public string CastToString(string arg, int length) => $"CAST({arg} AS VARCHAR({length}))";

        public string ParamString(string input) => $"'{EscapeString(input)}'";
        public string ParamDate(DateTime? input)
        {
            if (!input.HasValue) return "NULL";
            return $"'{input:yyyy-MM-dd}'";
        }

        public string ParamDateTime(DateTime? input)
        {
            if (!input.HasValue) return "NULL";
            return $"'{input:yyyy-MM-dd HH:mm:ss}'";
        }

        public string EscapeString(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            // O'Neil becomes O''Neil, and NUL characters become spaces. Null or empty input gives
            // an empty string, so ParamString(null) yields ''.
            return input.Replace("'", "''").Replace('\0', ' ');
        }

        public string EscapeStringForLike(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            // Brackets are escaped first, so the brackets added later around % and _ are not
            // escaped again. For example, "50%_x" becomes "50[%][_]x". A \x92 apostrophe also
            // becomes two plain quotes.
            return input.Replace("[", "[[]").Replace("'", "''").Replace('\x92'.ToString(), "''").Replace('\0'.ToString(), "\\0").Replace("%", "[%]").Replace("_", "[_]");
        }
        public string DateEquals(string expression, DateTime? value)
        {
            if (value.HasValue)
            {
                return $"{expression} = '{value:yyyy-MM-dd}'";
            }
            else
            {
                // A missing value uses IS NULL, because comparing with = NULL never matches.
                return $"{expression} IS NULL";
            }
        }

        public string IsNumeric(string arg) => $"ISNUMERIC({arg}) = 1";

    }
}
