using System.Text.Json;
using Newtonsoft.Json.Serialization;
using RenneVik.Warehouse;

namespace RenneVik
{
    /// <summary>存放位置等 JSON 列的序列化设置（驼峰命名）</summary>
    public static class JsonConstant
    {
        public static readonly JsonSerializerSettings CacheSerializerSettings = new()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
        };

        public static readonly JsonSerializerOptions CacheSerializerOptions = new(JsonSerializerDefaults.Web)
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        };
    }

    /// <summary>在树中按 id 查找从根到节点的路径</summary>
    public class TreeCollectionFinder<T> where T : IHierarchy<T>
    {
        private readonly Dictionary<long, T> _nodes = new();
        private readonly long _rootId;

        public TreeCollectionFinder(IEnumerable<T> roots, long rootId = 0)
        {
            _rootId = rootId;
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
            if (!_nodes.TryGetValue(id, out var node)) return null;
            var path = new List<T>();
            while (node != null)
            {
                path.Insert(0, node);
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
                var existing = stock.FirstOrDefault(it => it.Id == item.Id);
                if (existing == null)
                {
                    if (sign > 0) stock.Add(item);
                    continue;
                }
                existing.Num += sign * item.Num;
            }
            return Write(stock.Where(it => it.Num > 0));
        }
    }
}

namespace System
{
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
