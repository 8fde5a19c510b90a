// Platform members the stock-out, return and order code calls: small extension methods, the tree walk over {Id, parent}
// queries, paging with a projection and the per-date order-number sequence. The out-price cache's stand-in
// (CacheChemistry) is in stubs/Platform/OutPriceCache.cs.
using System.Reflection;
using RenneVik.Request;
using SqlSugar;

namespace System
{
    public static partial class ObjectExtensions
    {
        /// <summary>HasVal 的别名（集合非空、对象非 null）</summary>
        public static bool IsNotEmpty<T>(this T value) => value.HasVal();



        /// <summary>转为 int（RefAsync&lt;int&gt;、数字、数字文本），其他为 0</summary>
        public static int ObjToInt(this object value) => value switch
        {
            null => 0,
            RefAsync<int> reference => reference.Value,
            int number => number,
            string text => text.ToInt(),
            _ => Convert.ToInt32(value),
        };

        /// <summary>帕斯卡命名："wh-admin.site" → "WhAdminSite"</summary>
        public static string ToPascalCase(this string value) =>
            string.IsNullOrWhiteSpace(value) ? value : string.Concat(value.Split(['-', '_', '.', ' ', '/', ':'], StringSplitOptions.RemoveEmptyEntries)
                .Select(part => char.ToUpperInvariant(part[0]) + part[1..]));

        /// <summary>人员标签：距今的天数（今天、昨天、N天前），一年以上为日期</summary>
        public static string ToPersonLabel(this DateTime date)
        {
            // Only the dates are compared, so the time of day is ignored. A future date gives a
            // negative count, which falls into the "今天" case.
            var days = (DateTime.Today - date.Date).Days;
            // The cases are tried in order. For example, 30 days gives "30天前", while 365 or more
            // gives the date itself.
            return days switch
            {
                <= 0 => "今天",
                1 => "昨天",
                < 365 => $"{days}天前",
                _ => date.ToString("yyyy-MM-dd"),
            };
        }
    }
}

namespace RenneVik
{
    /// <summary>单号：按日期的流水号</summary>
    public static class StringExtentions
    {
        /// <summary>
        /// The counters live only in this process. They start again after a restart, and keys for
        /// past dates stay in the dictionary.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int> Sequences = new();

        /// <summary>下一个流水号：yyyyMMdd + 4 位当日序号（按 prefix 与日期分别计数，进程内）</summary>
        public static Task<string> ToNewByDateAsync(string prefix, CancellationToken cancellationToken = default)
        {
            var date = DateTime.Now.ToString("yyyyMMdd");
            // The first call for a prefix and date stores 1, and each later call adds one. The
            // prefix only separates the counters; it is not part of the returned number.
            var next = Sequences.AddOrUpdate($"{prefix}{date}", 1, (_, current) => current + 1);
            // D4 pads to four digits, so the third call gives yyyyMMdd0003. The ten-thousandth
            // call gives five digits.
            return Task.FromResult($"{date}{next:D4}");
        }
    }
}

namespace RenneVik.DataAccess.SqlSugar
{
    /// <summary>树查询与带投影的分页</summary>
    public static class SugarQueryableTreeExtensions
    {
        /// <summary>
        /// 对 Select(it =&gt; new { it.Id, it.上级Id }) 的查询：返回 rootId 及其全部下级的 Id（rootId 不大于 0 时为空列表）
        /// </summary>
        public static async Task<List<long>> GetPidListAsync<T>(this ISugarQueryable<T> query, long rootId, CancellationToken cancellationToken = default)
        {
            // No query runs when rootId is not positive.
            if (rootId <= 0) return [];
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var id = properties.First(p => p.Name == "Id");
            // The parent is whichever public property is not Id, so the projection should hold
            // just those two members.
            var parent = properties.First(p => p != id);
            var rows = await query.ToListAsync(cancellationToken).ConfigureAwait(false);
            // All rows are grouped in memory by parent, with a null parent read as 0.
            var children = rows.Select(r => (Id: Convert.ToInt64(id.GetValue(r)), Parent: Convert.ToInt64(parent.GetValue(r) ?? 0L)))
                .ToLookup(r => r.Parent, r => r.Id);
            var result = new List<long> { rootId };
            // The result list doubles as a breadth-first queue that grows while it is read. The
            // Contains check stops cycles from looping. For example, root 1 with rows (2,1) and
            // (3,2) gives [1,2,3].
            for (var i = 0; i < result.Count; i++)
                result.AddRange(children[result[i]].Where(c => !result.Contains(c)));
            return result;
        }

        /// <summary>按名称投影为 TResult 后分页（页码从 1 开始）</summary>
        public static Task<IPagedList<TResult>> ToPagedListAsync<TResult>(this ISugarQueryable query, int page, int size, CancellationToken cancellationToken = default) =>
            query.Select<TResult>().ToPagedListAsync(page, size, cancellationToken);
    }
}
