// Stand-in for SqlSugar (not served here): ISugarQueryable<T>, an immutable query over linq2db (each call returns a new
// object). Only the members the code calls, plus `Queryable` (the linq2db IQueryable<T>) for the platform's helpers.
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Async;
using LinqToDB.Internal.Async;

namespace SqlSugar;

/// <summary>A query whatever its row type: projects by member names (the platform's paging with a projection binds to it).</summary>
public interface ISugarQueryable
{
    ISugarQueryable<TResult> Select<TResult>();
}

public interface ISugarQueryable<T> : ISugarQueryable
{
    ISqlSugarClient Context { get; }

    /// <summary>The query as linq2db IQueryable&lt;T&gt; (rows of the first table for joins), order keys applied.</summary>
    IQueryable<T> Queryable { get; }

    ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);
    ISugarQueryable<T> Where(bool isWhere, Expression<Func<T, bool>> expression);
    ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);

    ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    /// <summary>ORDER BY from text ("Name desc, Code"): names are properties (or column names) of the query's tables.</summary>
    ISugarQueryable<T> OrderBy(bool isOrderBy, string orderFields);
    ISugarQueryable<T> OrderBy(string orderFields);
    ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression);
    ISugarQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);

    /// <summary>SQL GROUP BY: the next Select projects per group (SqlFunc.Aggregate* give the aggregates).</summary>
    ISugarQueryable<T> GroupBy(Expression<Func<T, object>> expression);

    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression);
    /// <summary>Maps TResult's properties by name (case-insensitive) from the query's tables, the first table that has one wins.</summary>
    new ISugarQueryable<TResult> Select<TResult>();
    /// <summary>The platform's overload (TagService): maps by name as Select&lt;TResult&gt;(); the flag selects nothing more here.</summary>
    ISugarQueryable<TResult> Select<TResult>(bool detailed);

    ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression);
    ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression);

    /// <summary>Wraps the query as a sub-query, so what follows applies to its rows.</summary>
    ISugarQueryable<T> MergeTable();
    ISugarQueryable<T> Distinct();
    ISugarQueryable<T> Take(int num);
    ISugarQueryable<T> Skip(int num);

    ISugarQueryable<T> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T> Includes<TReturn1, TReturn2>(Expression<Func<T, List<TReturn1>>> include1, Expression<Func<TReturn1, TReturn2>> include2);
    ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, List<TReturn1>>> include1,
        Expression<Func<TReturn1, TReturn2>> include2, Expression<Func<TReturn2, TReturn3>> include3);

    /// <summary>Reads another table of the same shape (the name goes through the table naming rule).</summary>
    ISugarQueryable<T> AS(string tableName);
    /// <summary>No global filters are installed; kept for the callers (also switches off linq2db query filters).</summary>
    ISugarQueryable<T> ClearFilter();

    Task<List<T>> ToListAsync(CancellationToken cancellationToken = default);
    List<T> ToList();
    /// <summary>The first row, or null when there is none.</summary>
    Task<T> FirstAsync(CancellationToken cancellationToken = default);
    Task<T> FirstAsync(Expression<Func<T, bool>> expression, CancellationToken cancellationToken = default);
    T First();
    Task<bool> AnyAsync(CancellationToken cancellationToken = default);
    Task<bool> AnyAsync(Expression<Func<T, bool>> expression, CancellationToken cancellationToken = default);
    bool Any();
    bool Any(Expression<Func<T, bool>> expression);
    Task<int> CountAsync(CancellationToken cancellationToken = default);
    Task<int> CountAsync(Expression<Func<T, bool>> expression, CancellationToken cancellationToken = default);
    int Count();
    Task<TResult> SumAsync<TResult>(Expression<Func<T, TResult>> expression, CancellationToken cancellationToken = default);

    /// <summary>One page (pageIndex from 1); <paramref name="totalNumber"/> receives the count of all rows.</summary>
    Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber, CancellationToken cancellationToken = default);
    Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, CancellationToken cancellationToken = default);

    Task<Dictionary<TKey, TValue>> ToDictionaryAsync<TKey, TValue>(Expression<Func<T, TKey>> key, Expression<Func<T, TValue>> value,
        CancellationToken cancellationToken = default);

    /// <summary>Rows below the given node(s) through parent ids, walked in memory over the query's rows.</summary>
    Task<List<T>> ToChildListAsync(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue, bool isContainOneself = true);
    Task<List<T>> ToChildListAsync(Expression<Func<T, object>> parentIdExpression, object[] primaryKeyValues, bool isContainOneself = true);
    /// <summary>The node and its ancestors.</summary>
    Task<List<T>> ToParentListAsync(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue);
    /// <summary>A tree from the nodes whose parent is <paramref name="rootValue"/>; with <paramref name="childIds"/>, only the
    /// given nodes and their ancestors are kept.</summary>
    Task<List<T>> ToTreeAsync(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression,
        object rootValue, object[] childIds, Expression<Func<T, object>> primaryKeyExpression);
    Task<List<T>> ToTreeAsync(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression,
        object rootValue);
}

public class SugarQueryable<T> : ISugarQueryable<T>
{
    internal SugarQueryable(QueryCore core) => Core = core;

    internal QueryCore Core { get; }

    /// <summary>A new query object of this class's arity over <paramref name="core"/>.</summary>
    internal virtual SugarQueryable<T> New(QueryCore core) => new(core);

    public ISqlSugarClient Context => Core.Client;
    public IQueryable<T> Queryable => Core.Main<T>();

    private CancellationToken Token(CancellationToken ct) => ct.CanBeCanceled ? ct : Core.Client.DefaultToken;

    public virtual ISugarQueryable<T> Where(Expression<Func<T, bool>> expression) => New(Core.Where(expression));
    public ISugarQueryable<T> Where(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;
    public ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;

    public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) =>
        New(Core.OrderBy(expression, type == OrderByType.Desc));
    public ISugarQueryable<T> OrderBy(bool isOrderBy, string orderFields) => isOrderBy ? New(Core.OrderBy(orderFields)) : this;
    public ISugarQueryable<T> OrderBy(string orderFields) => New(Core.OrderBy(orderFields));
    public ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression) => New(Core.OrderBy(expression, true));
    public ISugarQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) =>
        isOrderBy ? OrderBy(expression, type) : this;

    /// <summary>
    /// The key only takes effect in the Select that follows. Materialising or counting without such
    /// a Select ignores it, whereas SqlSugar adds GROUP BY to the SQL of whatever statement comes
    /// next.
    /// </summary>
    public ISugarQueryable<T> GroupBy(Expression<Func<T, object>> expression) => New(Core.GroupBy(expression));

    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression) =>
        new SugarQueryable<TResult>(Core.Select(expression, typeof(TResult)));

    public ISugarQueryable<TResult> Select<TResult>(bool detailed) => Select<TResult>();

    public ISugarQueryable<TResult> Select<TResult>()
    {
        var core = Core.SelectAuto(typeof(TResult));
        return core == Core && this is SugarQueryable<TResult> same ? same : new SugarQueryable<TResult>(core);
    }

    public ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) =>
        new SugarQueryable<T, T2>(Core.Join(QueryCore.TableOf(Core.Client, typeof(T2)), typeof(T2), joinExpression, JoinType.Inner));
    public ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) =>
        new SugarQueryable<T, T2>(Core.Join(QueryCore.TableOf(Core.Client, typeof(T2)), typeof(T2), joinExpression, JoinType.Left));

    public ISugarQueryable<T> MergeTable() => New(Core.MergeTable());
    public ISugarQueryable<T> Distinct() => New(Core.Distinct());
    public ISugarQueryable<T> Take(int num) => New(Core.Take(num));
    public ISugarQueryable<T> Skip(int num) => New(Core.Skip(num));

    private IQueryable<T> SingleTable(string member) => Core.Arity == 1
        ? (IQueryable<T>)Core.Query
        : throw new NotSupportedException(member + " is only supported on a one-table query.");

    // LoadWith/ThenLoad need a class type; T has no such constraint here, so they are called by reflection.
    private static readonly MethodInfo LoadWithMethod = typeof(LinqExtensions).GetMethods()
        .Single(m => m.Name == nameof(LinqExtensions.LoadWith) && m.GetParameters().Length == 2);
    private static readonly MethodInfo ThenLoadMethod = typeof(LinqExtensions).GetMethods()
        .Single(m => m.Name == nameof(LinqExtensions.ThenLoad) && m.GetParameters().Length == 2
            && m.GetParameters()[0].ParameterType.GetGenericArguments()[1].IsGenericParameter);
    private static readonly MethodInfo ThenLoadManyMethod = typeof(LinqExtensions).GetMethods()
        .Single(m => m.Name == nameof(LinqExtensions.ThenLoad) && m.GetParameters().Length == 2
            && !m.GetParameters()[0].ParameterType.GetGenericArguments()[1].IsGenericParameter
            && m.GetParameters()[1].ParameterType.GetGenericArguments()[0].GetGenericArguments()[1].IsGenericParameter);

    private static object Load(object source, Type property, LambdaExpression include) =>
        LoadWithMethod.MakeGenericMethod(typeof(T), property).Invoke(null, [source, include])!;

    private static object ThenLoad(object source, bool previousIsList, Type previous, Type property, LambdaExpression include) =>
        (previousIsList ? ThenLoadManyMethod : ThenLoadMethod).MakeGenericMethod(typeof(T), previous, property).Invoke(null, [source, include])!;

    public ISugarQueryable<T> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) =>
        New(Core.WithQuery((IQueryable<T>)Load(SingleTable(nameof(Includes)), typeof(TReturn1), include1)));

    public ISugarQueryable<T> Includes<TReturn1, TReturn2>(Expression<Func<T, List<TReturn1>>> include1, Expression<Func<TReturn1, TReturn2>> include2)
    {
        var q = Load(SingleTable(nameof(Includes)), typeof(List<TReturn1>), include1);
        q = ThenLoad(q, true, typeof(TReturn1), typeof(TReturn2), include2);
        return New(Core.WithQuery((IQueryable<T>)q));
    }

    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, List<TReturn1>>> include1,
        Expression<Func<TReturn1, TReturn2>> include2, Expression<Func<TReturn2, TReturn3>> include3)
    {
        var q = Load(SingleTable(nameof(Includes)), typeof(List<TReturn1>), include1);
        q = ThenLoad(q, true, typeof(TReturn1), typeof(TReturn2), include2);
        q = ThenLoad(q, false, typeof(TReturn2), typeof(TReturn3), include3);
        return New(Core.WithQuery((IQueryable<T>)q));
    }

    public ISugarQueryable<T> AS(string tableName)
    {
        // This stub throws unless AS directly follows Queryable<T>() on one table. In SqlSugar, AS
        // only sets the table name on the query builder, so it may appear later in the chain.
        if (!Core.IsRawTable || Core.Arity != 1)
            throw new NotSupportedException("AS must come right after Queryable<T>().");
        var name = SugarMapping.TableName(typeof(T), tableName);
        var table = (IQueryable<T>)typeof(SugarQueryable<T>).GetMethod(nameof(RenamedTable), BindingFlags.NonPublic | BindingFlags.Static)!
            .MakeGenericMethod(typeof(T)).Invoke(null, [Core.Client, name])!;
        return New(Core.WithQuery(table, isRawTable: true));
    }

    private static IQueryable<TT> RenamedTable<TT>(SqlSugarClient client, string name) where TT : class =>
        client.Connection.GetTable<TT>().TableName(name);

    public ISugarQueryable<T> ClearFilter() =>
        Core.Arity == 1 && !Core.IsRawTable ? New(Core.WithQuery(((IQueryable<T>)Core.Query).IgnoreFilters())) : this;

    // ---------------------------------------------------------------- materialising

    public Task<List<T>> ToListAsync(CancellationToken cancellationToken = default) => Queryable.ToListAsync(Token(cancellationToken));
    public List<T> ToList() => Queryable.ToList();

    public Task<T> FirstAsync(CancellationToken cancellationToken = default) => Queryable.FirstOrDefaultAsync(Token(cancellationToken));
    public Task<T> FirstAsync(Expression<Func<T, bool>> expression, CancellationToken cancellationToken = default) =>
        Where(expression).FirstAsync(cancellationToken);
    public T First() => Queryable.FirstOrDefault();

    public Task<bool> AnyAsync(CancellationToken cancellationToken = default) => Queryable.AnyAsync(Token(cancellationToken));
    public Task<bool> AnyAsync(Expression<Func<T, bool>> expression, CancellationToken cancellationToken = default) =>
        Where(expression).AnyAsync(cancellationToken);
    public bool Any() => Queryable.Any();
    public bool Any(Expression<Func<T, bool>> expression) => Where(expression).Any();

    public Task<int> CountAsync(CancellationToken cancellationToken = default) => Queryable.CountAsync(Token(cancellationToken));
    public Task<int> CountAsync(Expression<Func<T, bool>> expression, CancellationToken cancellationToken = default) =>
        Where(expression).CountAsync(cancellationToken);
    public int Count() => Queryable.Count();

    public async Task<TResult> SumAsync<TResult>(Expression<Func<T, TResult>> expression, CancellationToken cancellationToken = default)
    {
        var selected = Queryable.Select(expression);
        var sum = typeof(System.Linq.Queryable).GetMethods().FirstOrDefault(m => m.Name == nameof(System.Linq.Queryable.Sum)
                && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(IQueryable<TResult>))
            ?? throw new NotSupportedException($"SumAsync over {typeof(TResult).Name}");
        return await ((IQueryProviderAsync)selected.Provider)
            .ExecuteAsync<TResult>(Expression.Call(sum, selected.Expression), Token(cancellationToken)).ConfigureAwait(false);
    }

    public async Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber, CancellationToken cancellationToken = default)
    {
        var count = await CountAsync(cancellationToken).ConfigureAwait(false);
        if (totalNumber != null) totalNumber.Value = count;
        if (count == 0) return [];
        return await ToPageListAsync(pageIndex, pageSize, cancellationToken).ConfigureAwait(false);
    }

    public Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, CancellationToken cancellationToken = default)
    {
        if (pageIndex < 1) pageIndex = 1;
        return Queryable.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToListAsync(Token(cancellationToken));
    }

    public async Task<Dictionary<TKey, TValue>> ToDictionaryAsync<TKey, TValue>(Expression<Func<T, TKey>> key, Expression<Func<T, TValue>> value,
        CancellationToken cancellationToken = default)
    {
        var p = key.Parameters[0];
        var pair = typeof(DictionaryRow<TKey, TValue>);
        var body = Expression.MemberInit(Expression.New(pair),
            Expression.Bind(pair.GetProperty(nameof(DictionaryRow<TKey, TValue>.Key))!, key.Body),
            Expression.Bind(pair.GetProperty(nameof(DictionaryRow<TKey, TValue>.Value))!, ParameterRebinder.Replace(value.Body, value.Parameters[0], p)));
        var rows = await Queryable.Select(Expression.Lambda<Func<T, DictionaryRow<TKey, TValue>>>(body, p))
            .ToListAsync(Token(cancellationToken)).ConfigureAwait(false);
        var result = new Dictionary<TKey, TValue>();
        foreach (var row in rows) result[row.Key] = row.Value;
        return result;
    }

    // ---------------------------------------------------------------- trees

    private PropertyInfo PrimaryKeyProperty() =>
        SugarMapping.PrimaryKey(typeof(T)) ?? typeof(T).GetProperty("Id")
        ?? throw new NotSupportedException($"{typeof(T).Name} has no primary key.");

    private static Func<T, object> Getter(LambdaExpression expression) =>
        (Func<T, object>)Expression.Lambda<Func<T, object>>(
            Expression.Convert(QueryCore.StripConvert(expression.Body), typeof(object)), expression.Parameters).Compile();

    public Task<List<T>> ToChildListAsync(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue, bool isContainOneself = true) =>
        ToChildListAsync(parentIdExpression, [primaryKeyValue], isContainOneself);

    public async Task<List<T>> ToChildListAsync(Expression<Func<T, object>> parentIdExpression, object[] primaryKeyValues, bool isContainOneself = true)
    {
        var all = await ToListAsync(Core.Client.DefaultToken).ConfigureAwait(false);
        var pk = PrimaryKeyProperty();
        var parentOf = Getter(parentIdExpression);
        var byParent = all.ToLookup(x => QueryCore.KeyText(parentOf(x)));
        var result = new List<T>();
        var seen = new HashSet<string>();
        var queue = new Queue<string>();
        foreach (var start in (primaryKeyValues ?? []).Select(QueryCore.KeyText))
        {
            if (!seen.Add(start)) continue;
            queue.Enqueue(start);
            if (isContainOneself)
                result.AddRange(all.Where(x => QueryCore.KeyText(pk.GetValue(x)) == start));
        }
        while (queue.Count > 0)
        {
            foreach (var child in byParent[queue.Dequeue()])
            {
                var id = QueryCore.KeyText(pk.GetValue(child));
                if (!seen.Add(id)) continue;
                result.Add(child);
                queue.Enqueue(id);
            }
        }
        return result;
    }

    public async Task<List<T>> ToParentListAsync(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue)
    {
        var all = await ToListAsync(Core.Client.DefaultToken).ConfigureAwait(false);
        var pk = PrimaryKeyProperty();
        var parentOf = Getter(parentIdExpression);
        var byId = new Dictionary<string, T>();
        foreach (var x in all) byId.TryAdd(QueryCore.KeyText(pk.GetValue(x)), x);
        var result = new List<T>();
        var seen = new HashSet<string>();
        var current = QueryCore.KeyText(primaryKeyValue);
        while (current != null && seen.Add(current) && byId.TryGetValue(current, out var node))
        {
            result.Add(node);
            current = QueryCore.KeyText(parentOf(node));
        }
        return result;
    }

    public Task<List<T>> ToTreeAsync(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression,
        object rootValue) => ToTreeAsync(childListExpression, parentIdExpression, rootValue, null, null);

    public async Task<List<T>> ToTreeAsync(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression,
        object rootValue, object[] childIds, Expression<Func<T, object>> primaryKeyExpression)
    {
        var all = await ToListAsync(Core.Client.DefaultToken).ConfigureAwait(false);
        var idOf = primaryKeyExpression != null ? Getter(primaryKeyExpression) : (x => PrimaryKeyProperty().GetValue(x));
        var parentOf = Getter(parentIdExpression);
        if (QueryCore.StripConvert(childListExpression.Body) is not MemberExpression { Member: PropertyInfo children })
            throw new NotSupportedException("ToTreeAsync: the child list must be a property (it => it.Children).");

        var nodes = all;
        if (childIds != null && childIds.Length > 0)
        {
            // Keep the requested nodes and every ancestor on their way to the root.
            var byId = new Dictionary<string, T>();
            foreach (var x in all) byId.TryAdd(QueryCore.KeyText(idOf(x)), x);
            var keep = new HashSet<string>();
            foreach (var id in childIds.Select(QueryCore.KeyText))
            {
                var current = id;
                while (current != null && byId.TryGetValue(current, out var node) && keep.Add(current))
                    current = QueryCore.KeyText(parentOf(node));
            }
            nodes = all.Where(x => keep.Contains(QueryCore.KeyText(idOf(x)))).ToList();
        }

        var byParent = nodes.ToLookup(x => QueryCore.KeyText(parentOf(x)));
        var visited = new HashSet<string>();
        List<T> Build(string parent)
        {
            var list = new List<T>();
            foreach (var node in byParent[parent])
            {
                var id = QueryCore.KeyText(idOf(node));
                if (!visited.Add(id)) continue;
                var childList = Build(id);
                SetChildren(node, children, childList);
                list.Add(node);
            }
            return list;
        }
        return Build(QueryCore.KeyText(rootValue));
    }

    private static void SetChildren(T node, PropertyInfo property, List<T> childList)
    {
        if (!property.CanWrite) return;
        if (property.PropertyType.IsAssignableFrom(typeof(List<T>)))
        {
            property.SetValue(node, childList);
            return;
        }
        // e.g. a List<TDerived>: copy into a new list of the property's type.
        var list = (System.Collections.IList)Activator.CreateInstance(property.PropertyType)!;
        foreach (var c in childList) list.Add(c);
        property.SetValue(node, list);
    }
}

/// <summary>Row type of ToDictionaryAsync's query.</summary>
internal sealed class DictionaryRow<TKey, TValue>
{
    public TKey Key { get; set; }
    public TValue Value { get; set; }
}
