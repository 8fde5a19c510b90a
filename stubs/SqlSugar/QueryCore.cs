// Stand-in for SqlSugar (not served here): the untyped core of ISugarQueryable<T1..Tn>. A query holds an IQueryable
// whose element is T1 (one table) or JoinRow<T1..Tn> (joins); every (a, b, …) => … lambda with k ≤ n parameters is
// rebound onto that row. Order keys are kept aside and applied last, in call order, as SqlSugar does.
using System.Collections.Immutable;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;

namespace SqlSugar;

internal sealed class QueryCore
{
    private QueryCore(SqlSugarClient client, IQueryable query, Type[] tables)
    {
        Client = client;
        Query = query;
        Tables = tables;
        Orders = ImmutableList<(LambdaExpression, bool)>.Empty;
    }

    private QueryCore(QueryCore other)
    {
        Client = other.Client;
        Query = other.Query;
        Tables = other.Tables;
        Orders = other.Orders;
        GroupKey = other.GroupKey;
        IsRawTable = other.IsRawTable;
    }

    public SqlSugarClient Client { get; }
    /// <summary>The query without the pending order keys.</summary>
    public IQueryable Query { get; private init; }
    public Type[] Tables { get; private init; }
    /// <summary>Order keys as the user gave them (lambdas over T1..Tk), applied by <see cref="Effective"/>.</summary>
    public ImmutableList<(LambdaExpression Key, bool Desc)> Orders { get; private init; }
    /// <summary>A GroupBy key (a lambda over T1..Tk) waiting for the Select that follows it.</summary>
    public LambdaExpression GroupKey { get; private init; }
    /// <summary>True while the query is a bare table (AS may still rename it).</summary>
    public bool IsRawTable { get; private init; }

    public int Arity => Tables.Length;
    public Type RowType => Query.ElementType;

    // ---------------------------------------------------------------- construction

    public static QueryCore ForTable(SqlSugarClient client, IQueryable table, Type type) =>
        new(client, table, [type]) { IsRawTable = true };

    public static QueryCore ForQuery(SqlSugarClient client, IQueryable query, Type type) => new(client, query, [type]);

    /// <summary>FROM t1, t2, … WHERE condition (SqlSugar's implicit join).</summary>
    public static QueryCore Implicit(SqlSugarClient client, LambdaExpression condition, params Type[] types)
    {
        var core = ForTable(client, TableOf(client, types[0]), types[0]);
        for (var i = 1; i < types.Length; i++)
            core = core.Join(TableOf(client, types[i]), types[i], null, null);
        return core.Where(condition);
    }

    private static readonly MethodInfo GetTableMethod = typeof(DataExtensions).GetMethods()
        .First(m => m.Name == nameof(DataExtensions.GetTable) && m.IsGenericMethodDefinition && m.GetParameters().Length == 1);

    public static IQueryable TableOf(SqlSugarClient client, Type type) =>
        (IQueryable)GetTableMethod.MakeGenericMethod(type).Invoke(null, [client.Connection])!;

    private QueryCore With(IQueryable query) => new(this) { Query = query, IsRawTable = false };

    public QueryCore WithQuery(IQueryable query, bool isRawTable = false) => new(this) { Query = query, IsRawTable = isRawTable };

    // ---------------------------------------------------------------- lambda rebinding

    public static Type RowTypeFor(Type[] tables) => tables.Length switch
    {
        1 => tables[0],
        2 => typeof(JoinRow<,>).MakeGenericType(tables),
        3 => typeof(JoinRow<,,>).MakeGenericType(tables),
        4 => typeof(JoinRow<,,,>).MakeGenericType(tables),
        5 => typeof(JoinRow<,,,,>).MakeGenericType(tables),
        6 => typeof(JoinRow<,,,,,>).MakeGenericType(tables),
        7 => typeof(JoinRow<,,,,,,>).MakeGenericType(tables),
        _ => throw new NotSupportedException("At most 7 joined tables are supported."),
    };

    private Expression Access(Expression row, int index) =>
        Arity == 1 ? row : Expression.Property(row, "Item" + (index + 1));

    /// <summary>Rewrites a lambda over (T1..Tk) into a lambda over the row.</summary>
    public LambdaExpression Rebind(LambdaExpression lambda)
    {
        if (lambda.Parameters.Count > Arity)
            throw new NotSupportedException($"A lambda with {lambda.Parameters.Count} parameters was used on a query of {Arity} tables.");
        var row = Expression.Parameter(RowType, "row");
        var map = new Dictionary<ParameterExpression, Expression>();
        for (var i = 0; i < lambda.Parameters.Count; i++)
        {
            var target = Access(row, i);
            var p = lambda.Parameters[i];
            map[p] = p.Type == target.Type ? target : Expression.Convert(target, p.Type);
        }
        return Expression.Lambda(ParameterRebinder.Replace(lambda.Body, map), row);
    }

    public static object Evaluate(Expression expression) =>
        expression is ConstantExpression c ? c.Value : Expression.Lambda(expression).Compile().DynamicInvoke();

    public static Expression StripConvert(Expression e)
    {
        while (e is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked or ExpressionType.Quote } u)
            e = u.Operand;
        return e;
    }

    /// <summary>Member names of `it => it.X` or `it => new { it.X, it.Y }`.</summary>
    public static List<string> MemberNames(LambdaExpression lambda)
    {
        var body = StripConvert(lambda.Body);
        var list = new List<string>();
        switch (body)
        {
            case NewExpression n:
                foreach (var a in n.Arguments)
                    if (StripConvert(a) is MemberExpression m) list.Add(m.Member.Name);
                break;
            case MemberInitExpression mi:
                list.AddRange(mi.Bindings.Select(b => b.Member.Name));
                break;
            case MemberExpression m:
                list.Add(m.Member.Name);
                break;
            case MethodCallExpression or InvocationExpression when lambda.Parameters.Count == 1:
                // `it => Columns(it, x)`: a helper picks the columns; run it on a blank row and take the members it returns.
                var blank = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(lambda.Parameters[0].Type);
                var picked = lambda.Compile().DynamicInvoke(blank);
                if (picked == null || picked is string || picked.GetType().IsValueType)
                    throw new NotSupportedException("The column helper must return `new { it.X, … }`: " + lambda);
                list.AddRange(picked.GetType().GetProperties().Select(p => p.Name));
                break;
            default:
                throw new NotSupportedException("Expected `it => it.X` or `it => new { it.X, … }`: " + lambda);
        }
        return list;
    }

    // ---------------------------------------------------------------- query operators

    private static readonly MethodInfo WhereMethod = QueryableMethod(q => q.Where(x => true));
    private static readonly MethodInfo SelectMethod = QueryableMethod(q => q.Select(x => x));
    private static readonly MethodInfo OrderByMethod = QueryableMethod(q => q.OrderBy(x => x));
    private static readonly MethodInfo OrderByDescMethod = QueryableMethod(q => q.OrderByDescending(x => x));
    private static readonly MethodInfo ThenByMethod = QueryableMethod(q => q.OrderBy(x => x).ThenBy(x => x));
    private static readonly MethodInfo ThenByDescMethod = QueryableMethod(q => q.OrderBy(x => x).ThenByDescending(x => x));
    private static readonly MethodInfo DistinctMethod = QueryableMethod(q => q.Distinct());
    private static readonly MethodInfo TakeMethod = QueryableMethod(q => q.Take(1));
    private static readonly MethodInfo SkipMethod = QueryableMethod(q => q.Skip(1));
    private static readonly MethodInfo GroupByMethod = QueryableMethod(q => q.GroupBy(x => x));
    private static readonly MethodInfo AsSubQueryMethod = QueryableMethod(q => q.AsSubQuery());

    private static MethodInfo QueryableMethod(Expression<Func<IQueryable<object>, object>> call) =>
        ((MethodCallExpression)StripConvert(call.Body)).Method.GetGenericMethodDefinition();

    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, MethodInfo> JoinMethods = new();

    private static MethodInfo JoinMethod(string name) => JoinMethods.GetOrAdd(name, n => typeof(LinqExtensions).GetMethods()
        .Single(m => m.Name == n && m.GetGenericArguments().Length == 3 && m.GetParameters().Length == (n == nameof(LinqExtensions.CrossJoin) ? 3 : 4)));

    private static IQueryable Apply(IQueryable source, MethodInfo generic, Type[] typeArgs, params Expression[] args) =>
        source.Provider.CreateQuery(Expression.Call(generic.MakeGenericMethod(typeArgs), [source.Expression, .. args]));

    public QueryCore Where(LambdaExpression predicate)
    {
        var rebound = Rebind(predicate);
        return With(Apply(Query, WhereMethod, [RowType], Expression.Quote(rebound)));
    }

    /// <summary>Adds order keys; `new { a.X, a.Y }` gives one key per member.</summary>
    public QueryCore OrderBy(LambdaExpression key, bool desc)
    {
        var body = StripConvert(key.Body);
        var keys = body is NewExpression n && n.Arguments.Count > 0
            ? n.Arguments.Select(a => Expression.Lambda(StripConvert(a), key.Parameters))
            : [Expression.Lambda(body, key.Parameters)];
        return new QueryCore(this) { Orders = Orders.AddRange(keys.Select(k => ((LambdaExpression)k, desc))) };
    }

    /// <summary>ORDER BY from a text like "Name desc, t.Code asc": names are properties (or column names) of the joined tables.</summary>
    public QueryCore OrderBy(string orderFields)
    {
        if (string.IsNullOrWhiteSpace(orderFields)) return this;
        var core = this;
        foreach (var part in orderFields.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var tokens = part.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var desc = tokens.Length > 1 && tokens[^1].Equals("desc", StringComparison.OrdinalIgnoreCase);
            var name = tokens[0].Trim('[', ']', '`', '"');
            if (name.Contains('.')) name = name[(name.LastIndexOf('.') + 1)..].Trim('[', ']', '`', '"');
            // Each comma-separated part is turned into a property key: only its first token counts
            // as the name (with any table prefix dropped), only a final desc changes the
            // direction, and a name that matches no property or column throws ArgumentException.
            // SqlSugar instead pastes the text into the SQL ORDER BY as it stands, so expressions
            // and functions in it reach the database there.
            var key = PropertyKey(name);
            if (key == null)
                throw new ArgumentException($"OrderBy: unknown field '{name}'.");
            core = core.OrderBy(key, desc);
        }
        return core;
    }

    /// <summary>A lambda (T1..Tn) => ti.Prop for the first table having a property (or column) named <paramref name="name"/>.</summary>
    public LambdaExpression PropertyKey(string name)
    {
        var parameters = Tables.Select((t, i) => Expression.Parameter(t, "t" + i)).ToArray();
        for (var i = 0; i < Tables.Length; i++)
        {
            var prop = FindProperty(Tables[i], name);
            if (prop != null) return Expression.Lambda(Expression.Property(parameters[i], prop), parameters);
        }
        return null;
    }

    private static PropertyInfo FindProperty(Type type, string name)
    {
        var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).ToList();
        var normalized = name.Replace("_", "");
        return props.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            ?? props.FirstOrDefault(p => p.Name.Equals(normalized, StringComparison.OrdinalIgnoreCase))
            ?? props.FirstOrDefault(p => p.GetCustomAttribute<SugarColumn>() != null
                && SugarMapping.ColumnName(p).Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    public QueryCore GroupBy(LambdaExpression key) => new(this) { GroupKey = key };

    /// <summary>The query with its order keys applied.</summary>
    public IQueryable Effective
    {
        get
        {
            var query = Query;
            var first = true;
            foreach (var (key, desc) in Orders)
            {
                var rebound = Rebind(key);
                var method = first ? (desc ? OrderByDescMethod : OrderByMethod) : (desc ? ThenByDescMethod : ThenByMethod);
                query = Apply(query, method, [RowType, rebound.ReturnType], Expression.Quote(rebound));
                first = false;
            }
            return query;
        }
    }

    /// <summary>The rows as T1 (the first table).</summary>
    public IQueryable<T> Main<T>()
    {
        var query = Effective;
        if (Arity == 1) return (IQueryable<T>)query;
        var row = Expression.Parameter(RowType, "row");
        return (IQueryable<T>)Apply(query, SelectMethod, [RowType, Tables[0]], Expression.Quote(Expression.Lambda(Access(row, 0), row)));
    }

    public QueryCore Join(IQueryable inner, Type next, LambdaExpression condition, JoinType? joinType)
    {
        var tables = Tables.Append(next).ToArray();
        var newRow = RowTypeFor(tables);
        var r = Expression.Parameter(RowType, "r");
        var b = Expression.Parameter(next, "b");
        var bindings = new List<MemberBinding>();
        for (var i = 0; i < Arity; i++)
            bindings.Add(Expression.Bind(newRow.GetProperty("Item" + (i + 1))!, Access(r, i)));
        bindings.Add(Expression.Bind(newRow.GetProperty("Item" + tables.Length)!, b));
        var selector = Expression.Lambda(Expression.MemberInit(Expression.New(newRow), bindings), r, b);
        IQueryable query;
        if (joinType == null)
        {
            query = Apply(Query, JoinMethod(nameof(LinqExtensions.CrossJoin)), [RowType, next, newRow], inner.Expression, Expression.Quote(selector));
        }
        else
        {
            if (condition.Parameters.Count != Arity + 1)
                throw new NotSupportedException("A join condition must take one parameter per table, the new one last.");
            var map = new Dictionary<ParameterExpression, Expression>();
            for (var i = 0; i < Arity; i++) map[condition.Parameters[i]] = Access(r, i);
            map[condition.Parameters[Arity]] = b;
            var predicate = Expression.Lambda(ParameterRebinder.Replace(condition.Body, map), r, b);
            var name = joinType switch
            {
                JoinType.Left => nameof(LinqExtensions.LeftJoin),
                JoinType.Right => nameof(LinqExtensions.RightJoin),
                _ => nameof(LinqExtensions.InnerJoin),
            };
            query = Apply(Query, JoinMethod(name), [RowType, next, newRow], inner.Expression, Expression.Quote(predicate), Expression.Quote(selector));
        }
        return new QueryCore(this) { Query = query, Tables = tables, IsRawTable = false };
    }

    /// <summary>Projects with a lambda over (T1..Tk); after GroupBy the projection runs per group.</summary>
    public QueryCore Select(LambdaExpression selector, Type resultType)
    {
        var rebound = Rebind(selector);
        IQueryable query;
        if (GroupKey != null)
        {
            // The grouped branch starts from Query rather than Effective, and the new core has no
            // order keys, so OrderBy calls made before GroupBy are dropped from the result.
            // SqlSugar keeps them in the ORDER BY of the grouped SQL.
            var key = Rebind(GroupKey);
            var grouped = Apply(Query, GroupByMethod, [RowType, key.ReturnType], Expression.Quote(key));
            var g = Expression.Parameter(typeof(IGrouping<,>).MakeGenericType(key.ReturnType, RowType), "g");
            var body = new GroupSelectRewriter(rebound.Parameters[0], key, g).Visit(rebound.Body);
            query = Apply(grouped, SelectMethod, [g.Type, resultType], Expression.Quote(Expression.Lambda(Convert(body, resultType), g)));
        }
        else
        {
            query = Apply(Effective, SelectMethod, [RowType, resultType],
                Expression.Quote(Expression.Lambda(Convert(rebound.Body, resultType), rebound.Parameters)));
        }
        return new QueryCore(Client, query, [resultType]);
    }

    private static Expression Convert(Expression e, Type type) => e.Type == type ? e : Expression.Convert(e, type);

    /// <summary>Select&lt;TResult&gt;(): fills each settable TResult property from the first table that has a property of that
    /// name (case-insensitive).</summary>
    public QueryCore SelectAuto(Type resultType)
    {
        if (Arity == 1 && resultType == Tables[0] && GroupKey == null) return this;
        var parameters = Tables.Select((t, i) => Expression.Parameter(t, "t" + i)).ToArray();
        var bindings = new List<MemberBinding>();
        foreach (var target in resultType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!target.CanWrite || target.GetIndexParameters().Length > 0 || target.SetMethod?.IsPublic != true) continue;
            for (var i = 0; i < Tables.Length; i++)
            {
                var source = MappedProperty(Tables[i], target.Name);
                if (source == null) continue;
                var value = Adapt(Expression.Property(parameters[i], source), target.PropertyType);
                if (value == null) continue;
                bindings.Add(Expression.Bind(target, value));
                break;
            }
        }
        var lambda = Expression.Lambda(Expression.MemberInit(Expression.New(resultType), bindings), parameters);
        return Select(lambda, resultType);
    }

    /// <summary>A readable property that holds a column value: a mapped column of a Sugar entity, or any scalar property of
    /// another type (a DTO after Select/MergeTable).</summary>
    private static PropertyInfo MappedProperty(Type type, string name)
    {
        var prop = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && p.GetIndexParameters().Length == 0 && p.CanRead);
        if (prop == null) return null;
        if (type.GetCustomAttribute<SugarTable>(true) != null) return SugarMapping.IsColumn(prop) ? prop : null;
        return IsScalar(prop.PropertyType) ? prop : null;
    }

    internal static bool IsScalar(Type type)
    {
        var t = Nullable.GetUnderlyingType(type) ?? type;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
            || t == typeof(DateTimeOffset) || t == typeof(Guid) || t == typeof(TimeSpan);
    }

    /// <summary>Converts a column value to a DTO property type, or null when the types don't fit.</summary>
    private static Expression Adapt(Expression value, Type target)
    {
        if (value.Type == target) return value;
        var from = Nullable.GetUnderlyingType(value.Type) ?? value.Type;
        var to = Nullable.GetUnderlyingType(target) ?? target;
        if (!IsScalar(from) || !IsScalar(to)) return target.IsAssignableFrom(value.Type) ? Expression.Convert(value, target) : null;
        var numeric = (Type t) => t.IsPrimitive || t.IsEnum || t == typeof(decimal);
        if (from != to && !(numeric(from) && numeric(to))) return null;
        if (value.Type != from && target == to)
            value = Expression.Coalesce(value, Expression.Default(from)); // nullable column into a non-nullable property
        return Expression.Convert(value, target);
    }

    public QueryCore MergeTable() => new(Client, Apply(Effective, AsSubQueryMethod, [RowType]), Tables);

    public QueryCore Distinct() => With(Apply(Query, DistinctMethod, [RowType]));

    /// <summary>
    /// Take and Skip apply the pending order keys and start a new core with no order keys and no
    /// GroupBy key. So an OrderBy chained after them sorts only the rows already cut, and a GroupBy
    /// set before them is lost. SqlSugar keeps ordering, grouping and paging in one statement,
    /// where order keys given later still decide which rows are taken.
    /// </summary>
    public QueryCore Take(int count) => new(Client, Apply(Effective, TakeMethod, [RowType], Expression.Constant(count)), Tables);

    public QueryCore Skip(int count) => new(Client, Apply(Effective, SkipMethod, [RowType], Expression.Constant(count)), Tables);

    // ---------------------------------------------------------------- GroupBy + Select

    /// <summary>Inside a grouped Select: group-key expressions become g.Key(.Member), SqlFunc aggregates become
    /// aggregates over the group.</summary>
    private sealed class GroupSelectRewriter : ExpressionVisitor
    {
        private readonly ParameterExpression _row;
        private readonly ParameterExpression _group;
        private readonly List<(string Text, Expression Replacement)> _keys = [];

        public GroupSelectRewriter(ParameterExpression row, LambdaExpression key, ParameterExpression group)
        {
            _row = row;
            _group = group;
            var keyAccess = Expression.Property(group, "Key");
            var keyBody = ParameterRebinder.Replace(key.Body, key.Parameters[0], row);
            if (keyBody is NewExpression n && n.Members != null)
            {
                for (var i = 0; i < n.Arguments.Count; i++)
                    _keys.Add((StripConvert(n.Arguments[i]).ToString(), Expression.MakeMemberAccess(keyAccess, n.Members[i])));
            }
            else
            {
                _keys.Add((StripConvert(keyBody).ToString(), keyAccess));
            }
        }

        public override Expression Visit(Expression node)
        {
            if (node == null) return null;
            if (node is MemberExpression or ParameterExpression or UnaryExpression)
            {
                var text = StripConvert(node).ToString();
                foreach (var (keyText, replacement) in _keys)
                    if (keyText == text)
                        return Convert(replacement, node.Type);
            }
            return base.Visit(node);
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            if (node.Method.DeclaringType != typeof(SqlFunc) || !node.Method.Name.StartsWith("Aggregate", StringComparison.Ordinal))
                return base.VisitMethodCall(node);
            var r = Expression.Parameter(_row.Type, "r");
            var arg = ParameterRebinder.Replace(StripConvert(node.Arguments[0]), _row, r);
            var argType = arg.Type;
            var selected = Expression.Call(typeof(Enumerable), nameof(Enumerable.Select), [_row.Type, argType], _group, Expression.Lambda(arg, r));
            // Only the Count, DistinctCount, Max, Min and Sum aggregates are rewritten here. Any
            // other SqlFunc.Aggregate* call, such as AggregateAvg, throws NotSupportedException in
            // this stub, while SqlSugar translates it to SQL.
            Expression result = node.Method.Name switch
            {
                nameof(SqlFunc.AggregateDistinctCount) => Expression.Call(typeof(Enumerable), nameof(Enumerable.Count), [argType],
                    Expression.Call(typeof(Enumerable), nameof(Enumerable.Distinct), [argType], selected)),
                nameof(SqlFunc.AggregateCount) => Expression.Call(typeof(Enumerable), nameof(Enumerable.Count), [argType], selected),
                nameof(SqlFunc.AggregateMax) => Expression.Call(typeof(Enumerable), nameof(Enumerable.Max), [argType], selected),
                nameof(SqlFunc.AggregateMin) => Expression.Call(typeof(Enumerable), nameof(Enumerable.Min), [argType], selected),
                nameof(SqlFunc.AggregateSum) => Expression.Call(typeof(Enumerable), nameof(Enumerable.Sum), [], selected),
                _ => throw new NotSupportedException("SqlFunc." + node.Method.Name + " inside GroupBy/Select"),
            };
            return Convert(result, node.Type);
        }
    }

    // ---------------------------------------------------------------- trees (walked in memory)

    internal static string KeyText(object value) => value switch
    {
        null => null,
        Enum e => System.Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
        _ => System.Convert.ToString(value, CultureInfo.InvariantCulture),
    };
}

// Rows of joined queries: ItemN is the N-th table.
public sealed class JoinRow<T1, T2> { public T1 Item1 { get; set; } public T2 Item2 { get; set; } }
public sealed class JoinRow<T1, T2, T3> { public T1 Item1 { get; set; } public T2 Item2 { get; set; } public T3 Item3 { get; set; } }
public sealed class JoinRow<T1, T2, T3, T4>
{
    public T1 Item1 { get; set; } public T2 Item2 { get; set; } public T3 Item3 { get; set; } public T4 Item4 { get; set; }
}
public sealed class JoinRow<T1, T2, T3, T4, T5>
{
    public T1 Item1 { get; set; } public T2 Item2 { get; set; } public T3 Item3 { get; set; } public T4 Item4 { get; set; }
    public T5 Item5 { get; set; }
}
public sealed class JoinRow<T1, T2, T3, T4, T5, T6>
{
    public T1 Item1 { get; set; } public T2 Item2 { get; set; } public T3 Item3 { get; set; } public T4 Item4 { get; set; }
    public T5 Item5 { get; set; } public T6 Item6 { get; set; }
}
public sealed class JoinRow<T1, T2, T3, T4, T5, T6, T7>
{
    public T1 Item1 { get; set; } public T2 Item2 { get; set; } public T3 Item3 { get; set; } public T4 Item4 { get; set; }
    public T5 Item5 { get; set; } public T6 Item6 { get; set; } public T7 Item7 { get; set; }
}
