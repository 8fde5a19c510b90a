// Stand-in for SqlSugar (not served here): SqlFunc, the SQL functions usable inside query lambdas, mapped to PostgreSQL
// through linq2db attributes; also `DateTime.ToString(format)` on columns (to_char) and the `value.In(a, b, …)` extension.
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using LinqToDB;

namespace SqlSugar
{
    public static class SqlFunc
    {
        /// <summary>
        /// Called outside a query, the methods that use this throw InvalidOperationException in
        /// this stub, where SqlSugar's SqlFunc methods throw NotSupportedException.
        /// </summary>
        private static Exception ServerOnly([CallerMemberName] string name = null) =>
            new InvalidOperationException($"SqlFunc.{name} can only be used inside a query.");

        /// <summary>LIKE '%' || value || '%'; the value is not escaped, so its own % and _ act as wildcards.</summary>
        [Sql.Expression("{0} LIKE '%' || {1} || '%'", IsPredicate = true, ServerSideOnly = true, Precedence = LinqToDB.SqlQuery.Precedence.Comparison)]
        public static bool Contains(string thisValue, string parameterValue) => throw ServerOnly();

        [Sql.Function("COALESCE", ServerSideOnly = true, IgnoreGenericParameters = true)]
        public static T IsNull<T>(T thisValue, T ifNullValue) => throw ServerOnly();

        [Sql.Expression("CAST({0} AS bigint)", ServerSideOnly = true)]
        public static long ToInt64(object value) => throw ServerOnly();

        [Sql.Expression("CAST({0} AS numeric)", ServerSideOnly = true)]
        public static decimal ToDecimal(object value) => throw ServerOnly();

        /// <summary>
        /// Called outside a query, IIF evaluates in memory in this stub, unlike SqlSugar's, which
        /// throws because it works only inside expressions.
        /// </summary>
        [ExpressionMethod(nameof(IIFImpl))]
        public static T IIF<T>(bool isTrue, T thenValue, T elseValue) => isTrue ? thenValue : elseValue;
        private static Expression<Func<bool, T, T, T>> IIFImpl<T>() => (c, a, b) => c ? a : b;

        [Sql.Expression("LENGTH({0})", ServerSideOnly = true)]
        public static int Length(object value) => throw ServerOnly();

        [Sql.Expression("TRIM({0})", ServerSideOnly = true)]
        public static string Trim(object value) => throw ServerOnly();

        [Sql.Expression("{0} = {1}", IsPredicate = true, ServerSideOnly = true, Precedence = LinqToDB.SqlQuery.Precedence.Comparison)]
        public static new bool Equals(object thisValue, object parameterValue) => throw ServerOnly();

        [Sql.Expression("{0} BETWEEN {1} AND {2}", IsPredicate = true, ServerSideOnly = true, Precedence = LinqToDB.SqlQuery.Precedence.Comparison)]
        public static bool Between(object value, object start, object end) => throw ServerOnly();

        [Sql.Expression("({0} IS NULL OR CAST({0} AS text) = '')", IsPredicate = true, ServerSideOnly = true)]
        public static bool IsNullOrEmpty(object thisValue) => throw ServerOnly();

        /// <summary>Same date part: date_trunc(part, a) = date_trunc(part, b). The DateType must be a constant.</summary>
        [Sql.Extension("", BuilderType = typeof(DateIsSameBuilder), IsPredicate = true, ServerSideOnly = true)]
        public static bool DateIsSame([ExprParameter] DateTime date1, [ExprParameter] DateTime date2, DateType dataType) => throw ServerOnly();

        /// <summary>One part of a date (Weekday: 0 = Sunday, like DayOfWeek). The DateType must be a constant.</summary>
        [Sql.Extension("", BuilderType = typeof(DateValueBuilder), ServerSideOnly = true)]
        public static int DateValue([ExprParameter] DateTime date, DateType dataType) => throw ServerOnly();

        /// <summary>COUNT(DISTINCT x); inside GroupBy(…).Select(…) it counts per group.</summary>
        [Sql.Expression("COUNT(DISTINCT {0})", IsAggregate = true, ServerSideOnly = true, IgnoreGenericParameters = true)]
        public static int AggregateDistinctCount<T>(T thisValue) => throw ServerOnly();

        [Sql.Expression("COUNT({0})", IsAggregate = true, ServerSideOnly = true, IgnoreGenericParameters = true)]
        public static int AggregateCount<T>(T thisValue) => throw ServerOnly();

        [Sql.Expression("SUM({0})", IsAggregate = true, ServerSideOnly = true, IgnoreGenericParameters = true)]
        public static T AggregateSum<T>(T thisValue) => throw ServerOnly();

        [Sql.Expression("MAX({0})", IsAggregate = true, ServerSideOnly = true, IgnoreGenericParameters = true)]
        public static T AggregateMax<T>(T thisValue) => throw ServerOnly();

        [Sql.Expression("MIN({0})", IsAggregate = true, ServerSideOnly = true, IgnoreGenericParameters = true)]
        public static T AggregateMin<T>(T thisValue) => throw ServerOnly();

        /// <summary>value IN (values…).</summary>
        [ExpressionMethod(nameof(SqlInImpl))]
        public static bool SqlIn<T>(T value, params T[] values) => values.Contains(value);
        private static Expression<Func<T, T[], bool>> SqlInImpl<T>() => (v, vs) => vs.Contains(v);

        internal static string DatePart(DateType type) => type switch
        {
            DateType.Year => "year",
            DateType.Month => "month",
            DateType.Day => "day",
            DateType.Hour => "hour",
            DateType.Minute => "minute",
            DateType.Second => "second",
            DateType.Millisecond => "milliseconds",
            DateType.Quarter => "quarter",
            DateType.Weekday => "week",
            _ => throw new NotSupportedException("DateType " + type),
        };

        private sealed class DateIsSameBuilder : Sql.IExtensionCallBuilder
        {
            public void Build(Sql.ISqlExtensionBuilder builder)
            {
                var part = DatePart(builder.GetValue<DateType>("dataType"));
                builder.Expression = $"date_trunc('{part}', {{date1}}) = date_trunc('{part}', {{date2}})";
            }
        }

        private sealed class DateValueBuilder : Sql.IExtensionCallBuilder
        {
            public void Build(Sql.ISqlExtensionBuilder builder)
            {
                var type = builder.GetValue<DateType>("dataType");
                var field = type switch
                {
                    DateType.Weekday => "dow",
                    DateType.Millisecond => "milliseconds",
                    _ => DatePart(type),
                };
                builder.Expression = $"CAST(EXTRACT({field} FROM {{date}}) AS integer)";
            }
        }
    }

    /// <summary>Translations linq2db needs for members the code uses on columns inside query lambdas.</summary>
    internal static class SugarTranslations
    {
        [ModuleInitializer]
        internal static void Register()
        {
            // col.ToString("yyyyMM") → to_char(col, 'YYYYMM')
            var toString = typeof(DateTime).GetMethod(nameof(DateTime.ToString), [typeof(string)])!;
            LinqToDB.Linq.Expressions.MapMember(toString,
                (Expression<Func<DateTime, string, string>>)((d, format) => ToChar(d, PgDateFormat(format))));
        }

        [Sql.Function("to_char", ServerSideOnly = true)]
        public static string ToChar(DateTime date, string format) => throw new InvalidOperationException("to_char runs in the database.");

        /// <summary>.NET date format → PostgreSQL to_char template (the patterns the code uses, and their close relatives).</summary>
        public static string PgDateFormat(string format)
        {
            // A null format gives this fixed template in this stub, whereas
            // DateTime.ToString(null) uses the culture's general pattern.
            if (format == null) return "YYYY-MM-DD HH24:MI:SS";
            var result = new System.Text.StringBuilder();
            var i = 0;
            while (i < format.Length)
            {
                var c = format[i];
                var run = 1;
                while (i + run < format.Length && format[i + run] == c) run++;
                var token = new string(c, run);
                // Only the runs listed below are rewritten. Any other run, such as MMM, ffff or a
                // quoted literal, is copied unchanged, and to_char then reads it by its own rules
                // rather than as DateTime.ToString would.
                result.Append(token switch
                {
                    "yyyy" => "YYYY",
                    "yy" => "YY",
                    "MM" => "MM",
                    "M" => "FMMM",
                    "dd" => "DD",
                    "d" => "FMDD",
                    "HH" => "HH24",
                    "H" => "FMHH24",
                    "hh" => "HH12",
                    "mm" => "MI",
                    "ss" => "SS",
                    "fff" => "MS",
                    _ => token,
                });
                i += run;
            }
            return result.ToString();
        }
    }
}

namespace System
{
    /// <summary>`value.In(a, b, …)`: IN inside query lambdas, Contains in memory.</summary>
    public static class SqlSugarInExtensions
    {
        [LinqToDB.ExpressionMethod(nameof(InImpl))]
        public static bool In<T>(this T value, params T[] values) => values != null && values.Contains(value);

        private static Linq.Expressions.Expression<Func<T, T[], bool>> InImpl<T>() => (v, vs) => vs.Contains(v);
    }
}
