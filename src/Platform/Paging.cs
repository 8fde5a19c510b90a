/*
 * Shapes paged query results. PageRequest carries the 1-based page number and page size a caller
 * asks for, and PagedList<T> holds one page of rows with the overall total. Because a page is an
 * IEnumerable<T>, System.Text.Json would write it as a bare array. Both the interface and the
 * class therefore carry a converter factory that writes and reads it as an object with items,
 * total, page and pageSize. The alias properties TotalCount, PageIndex, ListJson and Numbers read
 * and write the same backing values and are left out of JSON.
 */
using System.Collections;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RenneVik.Request
{
    /// <summary>分页请求基类</summary>
    public class PageRequest
    {
        /// <summary>页码，从 1 开始</summary>
        public int Page { get; set; } = 1;

        /// <summary>每页条数</summary>
        public int Size { get; set; } = 20;
    }
}

namespace RenneVik
{
    /// <summary>分页结果</summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(PagedListJsonConverter))]
    public interface IPagedList<T> : IEnumerable<T>
    {
        List<T> Items { get; set; }
        int Total { get; }
        int Page { get; }
        int PageSize { get; }

        /// <summary>页码（Page 的别名）</summary>
        int Numbers => Page;
    }

    /// <summary>分页结果</summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(PagedListJsonConverter))]
    public class PagedList<T> : IPagedList<T>
    {
        public PagedList() { }

        /// <summary>
        /// ToList puts the rows in a new list, so later changes to the source sequence do not alter
        /// the page. Total, page and size are stored as given, without checks.
        /// </summary>
        public PagedList(IEnumerable<T> items, int total, int page, int size)
        {
            Items = items.ToList();
            Total = total;
            Page = page;
            PageSize = size;
        }

        /// <summary>
        /// Starts empty, so a page built with the parameterless constructor enumerates as no rows
        /// instead of failing.
        /// </summary>
        public List<T> Items { get; set; } = new();
        public int Total { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }

        /// <summary>总数（Total 的别名）</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public int TotalCount { get => Total; set => Total = value; }

        /// <summary>页码（Page 的别名）</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public int PageIndex { get => Page; set => Page = value; }

        /// <summary>本页数据（Items 的别名）</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public List<T> ListJson { get => Items; set => Items = value; }

        /// <summary>页码（Page 的别名）</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public int Numbers { get => Page; set => Page = value; }

        /// <summary>
        /// Enumerating a page yields only Items, in order, which is why JSON needs the converter to
        /// keep the paging numbers.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>分页结果按对象输出（items、total、page、pageSize），而不是按集合输出</summary>
    public class PagedListJsonConverter : JsonConverterFactory
    {
        /// <summary>
        /// Matches only the two open generic types, so a List&lt;T&gt; or any other enumerable
        /// keeps the default array format.
        /// </summary>
        public override bool CanConvert(Type typeToConvert) =>
            typeToConvert.IsGenericType && (typeToConvert.GetGenericTypeDefinition() == typeof(PagedList<>)
                || typeToConvert.GetGenericTypeDefinition() == typeof(IPagedList<>));

        /// <summary>
        /// Closes Converter&lt;TList, T&gt; over the requested type and its element type. For
        /// example, IPagedList&lt;int&gt; yields Converter&lt;IPagedList&lt;int&gt;, int&gt;.
        /// </summary>
        public override System.Text.Json.Serialization.JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
            (System.Text.Json.Serialization.JsonConverter)Activator.CreateInstance(typeof(Converter<,>).MakeGenericType(typeToConvert, typeToConvert.GetGenericArguments()[0]))!;

        private sealed class Converter<TList, T> : System.Text.Json.Serialization.JsonConverter<TList> where TList : IPagedList<T>
        {
            public override TList Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                // Shape is not an IPagedList, so deserializing it uses the ordinary object
                // converter instead of coming back into this factory.
                var page = JsonSerializer.Deserialize<Shape>(ref reader, options)!;
                // A missing or null items array becomes an empty page. The result is always a
                // PagedList<T>, and the double cast fits it to either PagedList<T> or
                // IPagedList<T>.
                return (TList)(IPagedList<T>)new PagedList<T>(page.Items ?? [], page.Total, page.Page, page.PageSize);
            }

            /// <summary>
            /// Copies the four values into a Shape so they go out under the names the options'
            /// naming policy gives them, such as items, total, page and pageSize with camel case.
            /// The ignored aliases never appear.
            /// </summary>
            public override void Write(Utf8JsonWriter writer, TList value, JsonSerializerOptions options) =>
                JsonSerializer.Serialize(writer, new Shape { Items = value.Items.ToList(), Total = value.Total, Page = value.Page, PageSize = value.PageSize }, options);

            private sealed class Shape
            {
                public List<T>? Items { get; set; }
                public int Total { get; set; }
                public int Page { get; set; }
                public int PageSize { get; set; }
            }
        }
    }
}
