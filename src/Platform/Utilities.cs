/*
 * Holds shared helpers: camel-case JSON settings, an id index over a tree for finding root-to-node
 * paths, and the rules that keep a record's per-location quantities in step with receipts, issues
 * and stock checks. LocationExtension reads both JSON lists with JsonConstant's Newtonsoft
 * settings, changes the stock list in memory and returns new JSON. It never touches storage. The
 * remaining ObjectExtensions cover number, text, date and JSON conversions used across services.
 */
using System.Text.Json;
using Newtonsoft.Json.Serialization;
using RenneVik.Warehouse;

namespace RenneVik
{
    /// <summary>存放位置等 JSON 列的序列化设置（驼峰命名）</summary>
    public static class JsonConstant
    {
        /// <summary>
        /// Newtonsoft settings with camel-case names and omitted nulls. LocationExtension and
        /// ConvertTo use them for location JSON.
        /// </summary>
        public static readonly JsonSerializerSettings CacheSerializerSettings = new()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
        };

        /// <summary>
        /// The System.Text.Json counterpart: web defaults (camel case, case-insensitive reads) that
        /// also skip null properties on write.
        /// </summary>
        public static readonly JsonSerializerOptions CacheSerializerOptions = new(JsonSerializerDefaults.Web)
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        };
    }

    /// <summary>在树中按 id 查找从根到节点的路径</summary>
    public class TreeCollectionFinder<T> where T : IHierarchy<T>
    {
        /// <summary>
        /// Indexes every node of every tree by id. A node met later with an id already seen
        /// replaces the earlier one.
        /// </summary>
        private readonly Dictionary<long, T> _nodes = new();
        /// <summary>
        /// The ParentId value that marks a top-level node and stops the upward walk. It defaults to
        /// 0.
        /// </summary>
        private readonly long _rootId;

        public TreeCollectionFinder(IEnumerable<T> roots, long rootId = 0)
        {
            _rootId = rootId;
            // An explicit stack replaces recursion, so tree depth does not grow the call stack.
            // Null roots and null Children count as empty.
            var stack = new Stack<T>(roots ?? []);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                _nodes[node.Id] = node;
                foreach (var child in node.Children ?? []) stack.Push(child);
            }
        }

        /// <summary>根 → … → 节点；找不到时为 null</summary>
        public IEnumerable<T> FindPathFast(long id)
        {
            // Walks upward through the index. With nodes 1 (parent 0), 4 (parent 1) and 9 (parent
            // 4), id 9 gives [9], then [4, 9], then [1, 4, 9], and stops at parent 0. An unknown
            // id returns null.
            if (!_nodes.TryGetValue(id, out var node)) return null;
            var path = new List<T>();
            while (node != null)
            {
                path.Insert(0, node);
                // The walk also stops when the parent id is not indexed, so a node whose parent
                // lies outside the given roots yields a path starting at that node.
                if (node.ParentId == _rootId || !_nodes.TryGetValue(node.ParentId, out node)) break;
            }
            return path;
        }
    }
}

namespace RenneVik.Warehouse
{
    /// <summary>存放位置 JSON（LocationItem 列表）的合并：入库加、出库减、盘点以盘点数为准</summary>
    public static class LocationExtension
    {
        /// <summary>
        /// Blank text and a JSON null both read as an empty list, so missing stock or delta data
        /// means no locations.
        /// </summary>
        private static List<LocationItem> Read(string json) =>
            string.IsNullOrWhiteSpace(json) ? [] : JsonConvert.DeserializeObject<List<LocationItem>>(json, JsonConstant.CacheSerializerSettings) ?? [];

        private static string Write(IEnumerable<LocationItem> items) =>
            JsonConvert.SerializeObject(items.ToList(), JsonConstant.CacheSerializerSettings);

        /// <summary>把 delta 的数量加到库存上</summary>
        public static string AddLocationDesc(string stockJson, string deltaJson) => Combine(stockJson, deltaJson, 1);

        /// <summary>从库存上减去 delta 的数量；数量不大于零的位置去掉</summary>
        public static string SubtractLocationDesc(string stockJson, string deltaJson) => Combine(stockJson, deltaJson, -1);

        /// <summary>盘点：盘点到的位置以盘点数量为准，其他位置不变</summary>
        public static string MergeCheckLocation(string stockJson, string checkJson)
        {
            var stock = Read(stockJson);
            foreach (var item in Read(checkJson))
            {
                // Each checked location replaces every stock entry with its id, and a counted
                // quantity of zero or less removes it. For example, stock [{1:5},{2:3}] with check
                // [{2:0},{3:4}] gives [{1:5},{3:4}], with new entries appended.
                stock.RemoveAll(it => it.Id == item.Id);
                if (item.Num > 0) stock.Add(item);
            }
            return Write(stock);
        }

        private static string Combine(string stockJson, string deltaJson, int sign)
        {
            var stock = Read(stockJson);
            foreach (var item in Read(deltaJson))
            {
                // Only the first stock entry with the id changes. A location the stock lacks is
                // appended when adding and ignored when subtracting.
                var existing = stock.FirstOrDefault(it => it.Id == item.Id);
                if (existing == null)
                {
                    if (sign > 0) stock.Add(item);
                    continue;
                }
                // When adding, a delta entry appended earlier in this loop is the same object, so
                // a repeated id in the delta accumulates on it.
                existing.Num += sign * item.Num;
            }
            // Entries at zero or below are dropped on add as well as on subtract. Stock [{1:5}]
            // minus [{1:5},{2:1}] gives [], while plus [{1:2},{2:3}] gives [{1:7},{2:3}].
            return Write(stock.Where(it => it.Num > 0));
        }
    }
}

namespace System
{
    /// <summary>时间范围</summary>
    public record DateRange(DateTime Min, DateTime Max);

    /// <summary>平台通用扩展方法</summary>
    public static partial class ObjectExtensions
    {
        /// <summary>是否为 null</summary>
        public static bool IsNull(this object value) => value is null;

        /// <summary>转为 long：数字文本按值，其他文本为 0</summary>
        public static long ToLong(this object value) => value switch
        {
            null => 0,
            long number => number,
            string text => long.TryParse(text.Trim(), out var number) ? number : 0,
            _ => Convert.ToInt64(value),
        };

        /// <summary>转为 int：数字文本按值，其他为 0（查询中为 CAST(… AS integer)）</summary>
        [LinqToDB.Sql.Expression("CAST({0} AS integer)")]
        public static int ToInt(this string value) => int.TryParse(value?.Trim(), out var number) ? number : 0;

        /// <summary>转为 long</summary>
        public static long AsLong(this object value) => value.ToLong();

        /// <summary>转为文本（null 为空文本）</summary>
        public static string AsString(this object value) => value?.ToString() ?? string.Empty;

        /// <summary>可空数值取值（null 为 0）</summary>
        public static decimal ToDecimal(this decimal? value) => value ?? 0m;

        /// <summary>数值取值</summary>
        public static decimal ToDecimal(this decimal value) => value;

        /// <summary>时间筛选的起止（不限时为 null）</summary>
        public static DateRange? GetDateRange(this RenneVik.Enums.TimeFilter filter) => filter switch
        {
            RenneVik.Enums.TimeFilter.Recent30Days => new DateRange(DateTime.Now.Date.AddDays(-30), DateTime.Now),
            _ => null,
        };

        /// <summary>序列化为 JSON 文本</summary>
        public static string ToJsonStr(this object value) => JsonConvert.SerializeObject(value);

        /// <summary>JSON 文本还原为 T</summary>
        public static T FromJsonStr<T>(this string json) => string.IsNullOrWhiteSpace(json) ? default! : JsonConvert.DeserializeObject<T>(json)!;

        /// <summary>空或空白文本</summary>
        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>编号的下一个值：末尾的数字加一（保留位数），没有数字时补 1</summary>
        public static string ToNew(this string value)
        {
            // Only a digit run at the very end counts, and earlier digits in the text are left
            // alone.
            var match = System.Text.RegularExpressions.Regex.Match(value ?? "", @"(\d+)$");
            // Without trailing digits a 1 is appended, so AB gives AB1 and null gives 1.
            if (!match.Success) return (value ?? "") + "1";
            // The original width is kept as a minimum: A009 gives A010 and A99 gives A100. A digit
            // run too long for long makes long.Parse throw OverflowException.
            var next = (long.Parse(match.Value) + 1).ToString().PadLeft(match.Value.Length, '0');
            return value![..match.Index] + next;
        }

        /// <summary>文本转为日期（含 yyyyMM、yyyy-MM 等月份写法）</summary>
        public static bool TryToDateTime(this string value, out DateTime? date)
        {
            date = null;
            if (string.IsNullOrWhiteSpace(value)) return false;
            var text = value.Trim();
            // The listed year-month and compact day forms are tried first with the current
            // culture, so a six-digit year-month text reads as the first day of that month.
            // Anything else falls back to DateTime.TryParse.
            if (DateTime.TryParseExact(text, ["yyyyMM", "yyyy-MM", "yyyy/MM", "yyyyMMdd"], null, System.Globalization.DateTimeStyles.None, out var exact)
                || DateTime.TryParse(text, out exact))
            {
                date = exact;
                return true;
            }
            // On failure, date stays null.
            return false;
        }

        /// <summary>所在月的起止时间</summary>
        public static (DateTime Start, DateTime End) GetTimeRange(this DateTime date)
        {
            // The time of day is dropped, and the result has an unspecified Kind.
            var start = new DateTime(date.Year, date.Month, 1);
            // End is one tick before the next month starts, so it covers the last day's final
            // instant. AddMonths rolls December into the next year.
            return (start, start.AddMonths(1).AddTicks(-1));
        }

        /// <summary>对更新构造器执行一组设置（返回同一构造器）</summary>
        public static SqlSugar.IUpdateable<T> Pipe<T>(this SqlSugar.IUpdateable<T> updateable, Action<SqlSugar.IUpdateable<T>> action) where T : class, new()
        {
            // The action changes the builder in place, and the same instance is returned so calls
            // can keep chaining.
            action(updateable);
            return updateable;
        }

        /// <summary>是否为数字文本</summary>
        public static bool IsNumeric(this string value) => !string.IsNullOrWhiteSpace(value) && decimal.TryParse(value.Trim(), out _);

        /// <summary>日期文本转为日期（不能识别时为当前时间）</summary>
        public static DateTime DateToDateTime(this string value) => DateTime.TryParse(value, out var date) ? date : DateTime.Now;

        /// <summary>枚举的整数值</summary>
        public static int ToInt32(this Enum value) => Convert.ToInt32(value);

        /// <summary>枚举的描述</summary>
        public static string ToDescription(this Enum value) => value.GetDescription();

        /// <summary>错误码或文本转为可抛出的友好异常</summary>
        public static Exception ToOops(this object errorCodeOrMessage) => Furion.FriendlyException.Oops.Oh(errorCodeOrMessage);

        /// <summary>把 JSON 文本转为 T</summary>
        public static T ConvertTo<T>(this string json) => JsonConvert.DeserializeObject<T>(json, RenneVik.JsonConstant.CacheSerializerSettings)!;
    }
}
