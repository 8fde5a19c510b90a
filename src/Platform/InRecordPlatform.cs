// Platform members the stock-in services (InRecordService and its pieces, CheckinRecordService, InRecordRefundService)
// call and nobody declares: small extension methods, spreadsheet export helpers, constants and the check-in record
// filters. The stand-ins of the MQ producer and the warehouse authenticator are in stubs/Platform/StockInClients.cs.
using System.Collections.Concurrent;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using Furion.DependencyInjection;
using MiniExcelLibs;

namespace System
{
    public static partial class ObjectExtensions
    {
        /// <summary>有值且不为 0</summary>
        public static bool NotNullOrZero(this long? value) => value.HasValue && value.Value != 0;

        /// <summary>非 null、非空白</summary>
        public static bool NotNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>转为 long，不能转换时为 0</summary>
        public static long ToTryLong(this string value) => value.ToLong();

        /// <summary>枚举值的描述（[Description]）</summary>
        public static string ValueToDescription(this Enum value) => value.GetDescription();
    }
}

namespace RenneVik
{
    /// <summary>常用 MIME 类型</summary>
    public static class MimeTypes
    {
        public static class Excel
        {
            /// <summary>xlsx</summary>
            public const string Normal = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        }
    }

    /// <summary>平台常量</summary>
    public static class RenneVikConsts
    {
        /// <summary>导出文件的目录</summary>
        public static string ExportPath => Path.Combine(Path.GetTempPath(), "renneVik-export");
    }

    /// <summary>电子表格导出</summary>
    public static class SpreadsheetExtensions
    {
        /// <summary>把行写成 xlsx，返回定位在开头的内存流</summary>
        public static MemoryStream ToExcelMemoryStream<T>(this IEnumerable<T> rows, string sheetName = "Sheet1")
        {
            // The caller owns the returned stream and must dispose it.
            var stream = new MemoryStream();
            // ToList reads the rows once before writing. A null row sequence gives an empty sheet,
            // and a null or empty sheet name falls back to Sheet1.
            MiniExcel.SaveAs(stream, (rows ?? []).ToList(), sheetName: string.IsNullOrEmpty(sheetName) ? "Sheet1" : sheetName);
            // Rewinding lets the caller read or send the file from its start. Without it, reads
            // would begin at the end and return nothing.
            stream.Position = 0;
            return stream;
        }

        /// <summary>把行（对象集合）写成 xlsx</summary>
        public static Task SaveAsAsync(this Stream stream, object value, CancellationToken cancellationToken = default) =>
            MiniExcel.SaveAsAsync(stream, value, cancellationToken: cancellationToken);
    }
}

namespace RenneVik.Warehouse.Utils
{
    /// <summary>Office 文件</summary>
    public static class OfficeHelper
    {
        /// <summary>把表写成电子表格文件，返回文件路径</summary>
        public static async Task<string> CreateXLS(DataTable table, string path, CancellationToken cancellationToken = default)
        {
            // The path needs a directory part, because CreateDirectory is given the parent folder
            // and creates it when it does not exist.
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // File.Create replaces an existing file. The using block closes the file before the
            // path is returned, so the caller can open it straight away.
            await using (var file = File.Create(path))
                await MiniExcel.SaveAsAsync(file, table, excelType: ExcelType.XLSX, cancellationToken: cancellationToken).ConfigureAwait(false);
            return path;
        }
    }
}

namespace RenneVik.Constanst
{
    /// <summary>MQ 通道名</summary>
    public static class CapChannelConsts
    {
        /// <summary>仓库变动（入库价值报表据此刷新）</summary>
        public const string WarehouseChanged = "RenneVik.Warehouse.Changed";
    }
}

namespace RenneVik.Warehouse
{
    /// <summary>仓库模块常量与校验</summary>
    public static class Constant
    {
        /// <summary>存放地数据（LocationDesc）是否合格：JSON 数组，每项库位 id 为正、数量不为负</summary>
        public static bool IsValidLocationDesc(string locationDesc)
        {
            // Null, empty or whitespace text is rejected before any parsing.
            if (string.IsNullOrWhiteSpace(locationDesc)) return false;
            try
            {
                var items = JsonConvert.DeserializeObject<List<LocationItem>>(locationDesc, JsonConstant.CacheSerializerSettings);
                // A JSON null literal gives a null list and fails. An empty array passes, because
                // All is true on no items. For example, [{"Id":3,"Num":0}] is accepted and
                // [{"Id":0,"Num":5}] is rejected.
                return items != null && items.All(it => it != null && it.Id > 0 && it.Num >= 0);
            }
            catch (JsonException)
            {
                // Malformed JSON returns false instead of throwing. Exceptions other than
                // JsonException still propagate.
                return false;
            }
        }
    }

    /// <summary>静态配置（StaticConfig）的 id</summary>
    public static class ConfigIds
    {
        /// <summary>CAAC 说明</summary>
        public const long CAAC = 13;

        /// <summary>化学品编码说明</summary>
        public const long CHEMICALCODE10112024 = 14;
    }

    /// <summary>数据行可用状态</summary>
    public static class ConstSqlState
    {
        public const int Normal = 1;
    }

    /// <summary>入库记录仓储的查询</summary>
    public static class InRecordRepositoryExtensions
    {
        /// <summary>推荐入库库位：各材料当前有库存的库位（库位 id、名称、数量）</summary>
        public static async Task<IDictionary<long, IEnumerable<LocationItem>>> GetRecommendInLocationAsync(this SqlSugarRepository<InRecord> repository,
            long[] materialIds, CancellationToken cancellationToken = default)
        {
            // A null array is treated as empty and duplicate ids are removed. With no ids, an
            // empty dictionary is returned without touching the database.
            var ids = (materialIds ?? []).Distinct().ToList();
            if (ids.Count == 0) return new Dictionary<long, IEnumerable<LocationItem>>();
            // The left join keeps stock rows whose location has no Location row, and their Name
            // comes back null. Only rows with positive quantity are read.
            var rows = await repository.Context.Queryable<RealTimeLocation>()
                .LeftJoin<Location>((r, l) => l.Id == r.LocationId)
                .Where((r, l) => ids.Contains(r.MaterialId) && r.Num > 0)
                .Select((r, l) => new { r.MaterialId, r.LocationId, l.Name, r.Num })
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            // Materials with no positive stock are absent from the dictionary. Each material's
            // locations are ordered by quantity, largest first, and rows are not merged per
            // location. For example, A with 10 and B with 30 give [B 30, A 10].
            return rows.GroupBy(r => r.MaterialId).ToDictionary(g => g.Key,
                g => (IEnumerable<LocationItem>)g.OrderByDescending(r => r.Num)
                    .Select(r => new LocationItem { Id = r.LocationId, Name = r.Name, Num = r.Num }).ToList());
        }
    }
}

namespace RenneVik.Warehouse.Service.Filters
{
    /// <summary>验收记录分页的筛选与透视分页</summary>
    public static class CheckinRecordFilterExtensions
    {
        /// <summary>Each filter whose Field names a column of T and whose Value is not blank adds `column == value`.</summary>
        public static ISugarQueryable<T> Filters<T>(this ISugarQueryable<T> query, IEnumerable<CheckinPageParamRequest.FieldFilter> filters)
        {
            // A null filter list adds no conditions.
            foreach (var filter in filters ?? [])
            {
                // Filters with a blank field name or a blank value are skipped, not rejected.
                if (string.IsNullOrWhiteSpace(filter?.Field) || string.IsNullOrWhiteSpace(filter.Value)) continue;
                // The trimmed name is matched case-insensitively, so " status " finds Status.
                var property = typeof(T).GetProperty(filter.Field.Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Names that are not mapped columns of T are silently ignored.
                if (property == null || !SugarMapping.IsColumn(property)) continue;
                // A nullable column is converted to its underlying type, so "5" works for an int?
                // column.
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value;
                try
                {
                    // Enum text may be a member name or a number and is matched
                    // case-insensitively. Other types go through Convert.ChangeType, which reads
                    // numbers and dates using the current culture.
                    value = type.IsEnum ? Enum.Parse(type, filter.Value.Trim(), true) : Convert.ChangeType(filter.Value.Trim(), type);
                }
                catch (Exception e) when (e is FormatException or InvalidCastException or ArgumentException or OverflowException)
                {
                    // A value that cannot be converted becomes a friendly error that names the
                    // field, instead of a raw conversion exception.
                    throw Oops.Oh($"筛选条件 {filter.Field} 的值无效");
                }
                var p = Expression.Parameter(typeof(T), "it");
                // The constant is typed as the property type, so comparing a nullable column with
                // a plain converted value builds a valid expression.
                var body = Expression.Equal(Expression.Property(p, property), Expression.Constant(value, property.PropertyType));
                // Each accepted filter is combined with the earlier ones by AND.
                query = query.Where(Expression.Lambda<Func<T, bool>>(body, p));
            }
            return query;
        }

        /// <summary>
        /// The filtered check-in records (newest first) as one page of display rows: the row member named
        /// <paramref name="customerField"/> gets the customer's <paramref name="customerColumn"/>, <paramref name="productField"/>
        /// the product's <paramref name="productColumn"/>, and <paramref name="remarkField"/> the record's appearance remark.
        /// </summary>
        public static async Task<IPagedList<CheckinRecordPageVoResponse>> ToPivotPageAsync(this ISugarQueryable<CheckinRecord> query,
            string customerField, string productField, string remarkField, string customerColumn, string productColumn,
            CancellationToken cancellationToken = default)
        {
            // The whole filtered query is loaded, newest first. No paging happens in the database.
            var records = await query.OrderByDescending(it => it.CreateTime).ToListAsync(cancellationToken).ConfigureAwait(false);
            // Ids of 0 or less are dropped and duplicates removed, so records with no customer get
            // no customer value.
            var customerIds = records.Select(r => r.MainCustomerId).Where(id => id > 0).Distinct().ToList();
            var productIds = records.Select(r => r.ProductId).Where(id => id > 0).Distinct().ToList();
            // An empty id list skips the query and uses an empty list. The product query below
            // follows the same rule.
            var customers = customerIds.Count == 0 ? [] : await query.Context.Queryable<Customer>().Where(c => customerIds.Contains(c.Id))
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            var products = productIds.Count == 0 ? [] : await query.Context.Queryable<Product>().Where(c => productIds.Contains(c.Id))
                .ToListAsync(cancellationToken).ConfigureAwait(false);

            // Read returns null when the source is null, for example when no customer matched, or
            // when the member does not exist.
            static object Read(object source, string member) => source?.GetType().GetProperty(member)?.GetValue(source);
            // Write stores the value as its string form, or null when the value is null. A member
            // name that does not exist is ignored, and a target member must accept a string.
            static void Write(object target, string member, object value) =>
                target.GetType().GetProperty(member)?.SetValue(target, value?.ToString());

            var rows = records.Select(r =>
            {
                var row = new CheckinRecordPageVoResponse();
                // Customers and products are found by a linear scan per record, so the cost grows
                // with records times matched rows.
                Write(row, customerField, Read(customers.FirstOrDefault(c => c.Id == r.MainCustomerId), customerColumn));
                Write(row, productField, Read(products.FirstOrDefault(p => p.Id == r.ProductId), productColumn));
                Write(row, remarkField, r.AppearanceDesc);
                return row;
            }).ToList();
            // The result is one page holding every row: page 1, with size and total both equal to
            // the row count. An empty result gives size 0.
            return new PagedList<CheckinRecordPageVoResponse>(rows, rows.Count, 1, rows.Count);
        }
    }
}
