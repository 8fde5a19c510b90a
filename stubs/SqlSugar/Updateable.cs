// Stand-in for SqlSugar (not served here): IUpdateable<T> and IDeleteable<T> over linq2db. IUpdateable is a mutable builder
// (each call changes this object and returns it), since the code configures it through Action<IUpdateable<T>>.
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Async;
using LinqToDB.Linq;
using LinqToDB.Mapping;

namespace SqlSugar;

public interface IUpdateable<T> where T : class, new()
{
    /// <summary>`it => it.Col == value` (the value may read columns); several calls add up.</summary>
    IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns);
    /// <summary>`it => new T { Col = value, … }`.</summary>
    IUpdateable<T> SetColumns(Expression<Func<T, T>> columns);
    IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, bool>> columns);
    /// <summary>Entity updates: only these columns (`it => it.X` or `it => new { it.X, it.Y }`).</summary>
    IUpdateable<T> UpdateColumns(Expression<Func<T, object>> expression);
    /// <summary>Entity updates: leave out columns by their value in each entity.</summary>
    IUpdateable<T> IgnoreColumns(bool ignoreAllNullColumns = false, bool isOffIdentity = false, bool ignoreAllDefaultValue = false,
        bool ignoreNullColumn = false, bool ignoreNowTime = false, bool ignoreEmptyStringAndWhiteSpace = false, bool ignoreAllTime = false);
    /// <summary>Entity updates: leave out these columns.</summary>
    IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns);
    /// <summary>Builder updates: the rows to change. Entity updates: replaces the primary-key condition.</summary>
    IUpdateable<T> Where(Expression<Func<T, bool>> expression);
    /// <summary>Entity updates: match rows on these columns instead of the primary key.</summary>
    IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns);
    /// <summary>Entity updates: runs on each entity before the update is built.</summary>
    IUpdateable<T> ReSetValue(Action<T> setValueExpression);

    Task<int> ExecuteCommandAsync(CancellationToken cancellationToken = default);
    Task<bool> ExecuteCommandHasChangeAsync(CancellationToken cancellationToken = default);
    /// <summary>Runs the update and returns the changed rows as stored afterwards.</summary>
    Task<List<T>> ExecuteReturnEntityAsync(CancellationToken cancellationToken = default);
    int ExecuteCommand();
    bool ExecuteCommandHasChange();
}

internal sealed class SugarUpdateable<T> : IUpdateable<T> where T : class, new()
{
    private readonly SqlSugarClient _client;
    private readonly List<T> _entities; // null for builder updates
    private readonly List<(LambdaExpression Column, LambdaExpression Value)> _sets = [];
    private readonly List<Expression<Func<T, bool>>> _wheres = [];
    private readonly List<Action<T>> _resets = [];
    private HashSet<string> _onlyColumns;
    private readonly HashSet<string> _ignoredColumns = [];
    private List<ColumnDescriptor> _keyColumns;
    private bool _ignoreNull, _ignoreDefault, _ignoreEmptyString, _ignoreAllTime;

    public SugarUpdateable(SqlSugarClient client, List<T> entities)
    {
        _client = client;
        _entities = entities;
    }

    private EntityInfo Info => EntityInfo.Of(_client.MappingSchema, typeof(T));

    internal void SetKeyColumns(List<ColumnDescriptor> keys) => _keyColumns = keys;

    public IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns)
    {
        var body = QueryCore.StripConvert(columns.Body);
        if (body is not BinaryExpression { NodeType: ExpressionType.Equal } eq)
            throw new NotSupportedException("SetColumns expects `it => it.Col == value`: " + columns);
        var left = QueryCore.StripConvert(eq.Left);
        if (left is not MemberExpression member || member.Expression != columns.Parameters[0])
            throw new NotSupportedException("SetColumns: the left side must be a column of the entity: " + columns);
        var right = eq.Right;
        // `(int)it.Status == (int)status`: bring the value back to the column's type.
        var memberType = member.Type;
        right = QueryCore.StripConvert(right) is var stripped && stripped.Type == memberType ? stripped : Expression.Convert(right, memberType);
        _sets.Add((Expression.Lambda(member, columns.Parameters), Expression.Lambda(right, columns.Parameters)));
        return this;
    }

    public IUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
    {
        if (columns.Body is not MemberInitExpression init)
            throw new NotSupportedException("SetColumns expects `it => new T { Col = value }`: " + columns);
        foreach (var binding in init.Bindings.OfType<MemberAssignment>())
        {
            var member = Expression.MakeMemberAccess(columns.Parameters[0], binding.Member);
            var value = binding.Expression.Type == member.Type ? binding.Expression : Expression.Convert(binding.Expression, member.Type);
            _sets.Add((Expression.Lambda(member, columns.Parameters), Expression.Lambda(value, columns.Parameters)));
        }
        return this;
    }

    public IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, bool>> columns) => isUpdateColumns ? SetColumns(columns) : this;

    public IUpdateable<T> UpdateColumns(Expression<Func<T, object>> expression)
    {
        _onlyColumns ??= [];
        foreach (var name in QueryCore.MemberNames(expression)) _onlyColumns.Add(name);
        return this;
    }

    public IUpdateable<T> IgnoreColumns(bool ignoreAllNullColumns = false, bool isOffIdentity = false, bool ignoreAllDefaultValue = false,
        bool ignoreNullColumn = false, bool ignoreNowTime = false, bool ignoreEmptyStringAndWhiteSpace = false, bool ignoreAllTime = false)
    {
        _ignoreNull = ignoreAllNullColumns || ignoreNullColumn;
        _ignoreDefault = ignoreAllDefaultValue;
        _ignoreEmptyString = ignoreEmptyStringAndWhiteSpace;
        _ignoreAllTime = ignoreAllTime;
        // isOffIdentity: identity columns are never updated anyway. ignoreNowTime: no server-time columns are mapped.
        return this;
    }

    public IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns)
    {
        foreach (var name in QueryCore.MemberNames(columns)) _ignoredColumns.Add(name);
        return this;
    }

    public IUpdateable<T> Where(Expression<Func<T, bool>> expression)
    {
        _wheres.Add(expression);
        return this;
    }

    public IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns)
    {
        _keyColumns = QueryCore.MemberNames(columns).Select(n => Info.Column(n)
            ?? throw new NotSupportedException($"WhereColumns: {typeof(T).Name}.{n} is not a mapped column.")).ToList();
        return this;
    }

    public IUpdateable<T> ReSetValue(Action<T> setValueExpression)
    {
        _resets.Add(setValueExpression);
        return this;
    }

    public int ExecuteCommand() => ExecuteCommandAsync().GetAwaiter().GetResult();
    public bool ExecuteCommandHasChange() => ExecuteCommand() > 0;

    public async Task<bool> ExecuteCommandHasChangeAsync(CancellationToken cancellationToken = default) =>
        await ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;

    public async Task<int> ExecuteCommandAsync(CancellationToken cancellationToken = default)
    {
        if (_entities == null) return await ExecuteBuilderAsync(cancellationToken).ConfigureAwait(false);
        var count = 0;
        foreach (var entity in _entities)
        {
            if (entity == null) continue;
            foreach (var reset in _resets) reset(entity);
            var updatable = BuildEntityUpdate(entity);
            if (updatable != null) count += await updatable.UpdateAsync(cancellationToken).ConfigureAwait(false);
        }
        return count;
    }

    public async Task<List<T>> ExecuteReturnEntityAsync(CancellationToken cancellationToken = default)
    {
        var key = Info.Keys.FirstOrDefault() ?? throw new NotSupportedException($"{typeof(T).Name} has no primary key.");
        if (_entities != null)
        {
            await ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
            var ids = _entities.Where(e => e != null).Select(e => key.MemberAccessor.GetValue(e)).ToList();
            return await FetchByKeysAsync(key, ids, cancellationToken).ConfigureAwait(false);
        }
        // Builder update: remember which rows match before the update changes them, then read them back.
        var p = Expression.Parameter(typeof(T), "it");
        var keySelector = Expression.Lambda(Expression.Convert(Expression.MakeMemberAccess(p, key.MemberInfo), typeof(object)), p);
        var matched = await Filtered().Select((Expression<Func<T, object>>)keySelector).ToListAsync(cancellationToken).ConfigureAwait(false);
        if (matched.Count == 0) return [];
        await ExecuteBuilderAsync(cancellationToken).ConfigureAwait(false);
        return await FetchByKeysAsync(key, matched, cancellationToken).ConfigureAwait(false);
    }

    private Task<List<T>> FetchByKeysAsync(ColumnDescriptor key, List<object> ids, CancellationToken ct) =>
        _client.Table<T>().Where(SimpleClientHelpers.KeyIn<T>(key, ids)).ToListAsync(ct);

    private IQueryable<T> Filtered()
    {
        IQueryable<T> query = _client.Table<T>();
        foreach (var where in _wheres) query = query.Where(where);
        return query;
    }

    private async Task<int> ExecuteBuilderAsync(CancellationToken ct)
    {
        if (_sets.Count == 0) return 0;
        if (_wheres.Count == 0)
            throw new InvalidOperationException($"Updateable<{typeof(T).Name}>() without Where would change every row.");
        object updatable = Filtered();
        foreach (var (column, value) in _sets)
            updatable = SetExpression(updatable, column, value);
        return await ((IUpdatable<T>)updatable).UpdateAsync(ct).ConfigureAwait(false);
    }

    private static readonly MethodInfo SetOnQueryWithExpr = FindSet(typeof(IQueryable<>), valueIsExpression: true);
    private static readonly MethodInfo SetOnUpdatableWithExpr = FindSet(typeof(IUpdatable<>), valueIsExpression: true);
    private static readonly MethodInfo SetOnQueryWithValue = FindSet(typeof(IQueryable<>), valueIsExpression: false);
    private static readonly MethodInfo SetOnUpdatableWithValue = FindSet(typeof(IUpdatable<>), valueIsExpression: false);

    private static MethodInfo FindSet(Type source, bool valueIsExpression) => typeof(LinqExtensions).GetMethods()
        .Single(m =>
        {
            if (m.Name != nameof(LinqExtensions.Set) || m.GetGenericArguments().Length != 2) return false;
            var ps = m.GetParameters();
            if (ps.Length != 3 || !ps[0].ParameterType.IsGenericType || ps[0].ParameterType.GetGenericTypeDefinition() != source) return false;
            var third = ps[2].ParameterType;
            if (!valueIsExpression) return third.IsGenericParameter;
            // Expression<Func<T, TV>>
            return third.IsGenericType && third.GetGenericTypeDefinition() == typeof(Expression<>)
                && third.GetGenericArguments()[0].GetGenericArguments().Length == 2;
        });

    private static object SetExpression(object source, LambdaExpression column, LambdaExpression value)
    {
        var method = (source is IUpdatable<T> ? SetOnUpdatableWithExpr : SetOnQueryWithExpr).MakeGenericMethod(typeof(T), column.ReturnType);
        var columnLambda = Expression.Lambda(typeof(Func<,>).MakeGenericType(typeof(T), column.ReturnType), column.Body, column.Parameters);
        var valueLambda = Expression.Lambda(typeof(Func<,>).MakeGenericType(typeof(T), column.ReturnType),
            ParameterRebinder.Replace(value.Body, value.Parameters[0], column.Parameters[0]), column.Parameters);
        return method.Invoke(null, [source, columnLambda, valueLambda])!;
    }

    private static object SetValue(object source, ColumnDescriptor column, object value)
    {
        var method = (source is IUpdatable<T> ? SetOnUpdatableWithValue : SetOnQueryWithValue).MakeGenericMethod(typeof(T), column.MemberType);
        var p = Expression.Parameter(typeof(T), "it");
        var columnLambda = Expression.Lambda(typeof(Func<,>).MakeGenericType(typeof(T), column.MemberType),
            Expression.MakeMemberAccess(p, column.MemberInfo), p);
        return method.Invoke(null, [source, columnLambda, value])!;
    }

    /// <summary>UPDATE … SET (chosen columns) WHERE key = entity's key (or the Where given), or null when nothing is set.</summary>
    private IUpdatable<T> BuildEntityUpdate(T entity)
    {
        var info = Info;
        var keys = _keyColumns ?? info.Keys;
        IQueryable<T> query;
        if (_wheres.Count > 0)
        {
            query = Filtered();
        }
        else
        {
            if (keys.Count == 0) throw new NotSupportedException($"{typeof(T).Name} has no primary key to update by.");
            query = _client.Table<T>();
            var p = Expression.Parameter(typeof(T), "it");
            Expression condition = null;
            foreach (var key in keys)
            {
                var value = key.MemberAccessor.GetValue(entity);
                var holder = Activator.CreateInstance(typeof(ValueHolder<>).MakeGenericType(key.MemberType), value)!;
                var equal = Expression.Equal(Expression.MakeMemberAccess(p, key.MemberInfo),
                    Expression.Field(Expression.Constant(holder), "Value"));
                condition = condition == null ? equal : Expression.AndAlso(condition, equal);
            }
            query = query.Where(Expression.Lambda<Func<T, bool>>(condition!, p));
        }

        object updatable = query;
        var any = false;
        if (_sets.Count > 0)
        {
            foreach (var (column, value) in _sets)
                updatable = SetExpression(updatable, column, value);
            return (IUpdatable<T>)updatable;
        }
        foreach (var column in info.Columns)
        {
            if (column.IsPrimaryKey || column.IsIdentity || column.SkipOnUpdate) continue;
            if (keys.Contains(column)) continue;
            if (_onlyColumns != null && !_onlyColumns.Contains(column.MemberName)) continue;
            if (_ignoredColumns.Contains(column.MemberName)) continue;
            var value = column.MemberAccessor.GetValue(entity);
            if (_ignoreNull && value == null) continue;
            if (_ignoreDefault && IsDefault(value, column.MemberType)) continue;
            if (_ignoreEmptyString && value is string s && string.IsNullOrWhiteSpace(s)) continue;
            if (_ignoreAllTime && (Nullable.GetUnderlyingType(column.MemberType) ?? column.MemberType) == typeof(DateTime)) continue;
            updatable = SetValue(updatable, column, value);
            any = true;
        }
        return any ? (IUpdatable<T>)updatable : null;
    }

    private static bool IsDefault(object value, Type type)
    {
        if (value == null) return true;
        var t = Nullable.GetUnderlyingType(type) ?? type;
        if (t == typeof(DateTime)) return (DateTime)value == DateTime.MinValue;
        return t.IsValueType && value.Equals(Activator.CreateInstance(t));
    }
}

/// <summary>Holds a value so linq2db sends it as a query parameter instead of inlining it.</summary>
internal sealed class ValueHolder<TV>
{
    public ValueHolder(TV value) => Value = value;
    public TV Value;
}

public interface IDeleteable<T> where T : class, new()
{
    IDeleteable<T> Where(Expression<Func<T, bool>> expression);
    /// <summary>Also deletes, depth first, the rows the deleted rows hold through their OneToMany navigations.</summary>
    IDeleteable<T> EnableCascadeDelete();
    Task<int> ExecuteCommandAsync(CancellationToken cancellationToken = default);
    Task<bool> ExecuteCommandHasChangeAsync(CancellationToken cancellationToken = default);
    int ExecuteCommand();
    bool ExecuteCommandHasChange();
}

internal sealed class SugarDeleteable<T> : IDeleteable<T> where T : class, new()
{
    private readonly SqlSugarClient _client;
    private readonly List<T> _entities;
    private readonly List<Expression<Func<T, bool>>> _wheres = [];

    public SugarDeleteable(SqlSugarClient client, List<T> entities)
    {
        _client = client;
        _entities = entities;
    }

    public IDeleteable<T> Where(Expression<Func<T, bool>> expression)
    {
        _wheres.Add(expression);
        return this;
    }

    private bool _cascade;

    public IDeleteable<T> EnableCascadeDelete()
    {
        _cascade = true;
        return this;
    }

    public int ExecuteCommand() => ExecuteCommandAsync().GetAwaiter().GetResult();
    public bool ExecuteCommandHasChange() => ExecuteCommand() > 0;

    public async Task<bool> ExecuteCommandHasChangeAsync(CancellationToken cancellationToken = default) =>
        await ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;

    public async Task<int> ExecuteCommandAsync(CancellationToken cancellationToken = default)
    {
        IQueryable<T> query = _client.Table<T>();
        if (_entities != null)
        {
            // Deleting by entity matches rows on the first primary-key column only in this stub.
            // SqlSugar matches on every primary-key column when an entity type has a composite
            // key.
            var key = EntityInfo.Of(_client.MappingSchema, typeof(T)).Keys.FirstOrDefault()
                ?? throw new NotSupportedException($"{typeof(T).Name} has no primary key to delete by.");
            var ids = _entities.Where(e => e != null).Select(e => key.MemberAccessor.GetValue(e)).ToList();
            if (ids.Count == 0) return 0;
            query = query.Where(SimpleClientHelpers.KeyIn<T>(key, ids));
        }
        else if (_wheres.Count == 0)
        {
            throw new InvalidOperationException($"Deleteable<{typeof(T).Name}>() without Where would delete every row.");
        }
        foreach (var where in _wheres) query = query.Where(where);
        if (_cascade) await CascadeDelete.ChildrenOfAsync(_client, typeof(T), await query.ToListAsync(cancellationToken).ConfigureAwait(false), cancellationToken).ConfigureAwait(false);
        return await query.DeleteAsync(cancellationToken).ConfigureAwait(false);
    }
}

/// <summary>Cascading deletes along OneToMany navigations ([Navigate(OneToMany, foreign key)] of List&lt;TChild&gt;).</summary>
internal static class CascadeDelete
{
    /// <summary>Deletes the children of <paramref name="parents"/> (of <paramref name="type"/>), and theirs first.</summary>
    public static async Task ChildrenOfAsync(SqlSugarClient client, Type type, System.Collections.IEnumerable parents, CancellationToken ct)
    {
        var key = EntityInfo.Of(client.MappingSchema, type).Keys.FirstOrDefault();
        if (key == null) return;
        var keys = parents.Cast<object>().Select(key.MemberAccessor.GetValue).ToList();
        if (keys.Count == 0) return;
        foreach (var property in type.GetProperties())
        {
            var navigate = property.GetCustomAttribute<Navigate>(true);
            if (navigate?.NavigateType != NavigateType.OneToMany || !property.PropertyType.IsGenericType) continue;
            var child = property.PropertyType.GetGenericArguments()[0];
            var delete = typeof(CascadeDelete).GetMethod(nameof(DeleteAsync), BindingFlags.NonPublic | BindingFlags.Static)!.MakeGenericMethod(child);
            await ((Task)delete.Invoke(null, [client, navigate.Name, keys, ct])!).ConfigureAwait(false);
        }
    }

    private static async Task DeleteAsync<TChild>(SqlSugarClient client, string foreignKey, List<object> parentKeys, CancellationToken ct) where TChild : class
    {
        var column = EntityInfo.Of(client.MappingSchema, typeof(TChild)).Column(foreignKey);
        if (column == null) return;
        var query = client.Table<TChild>().Where(SimpleClientHelpers.KeyIn<TChild>(column, parentKeys));
        await ChildrenOfAsync(client, typeof(TChild), await query.ToListAsync(ct).ConfigureAwait(false), ct).ConfigureAwait(false);
        await query.DeleteAsync(ct).ConfigureAwait(false);
    }
}

internal static class SimpleClientHelpers
{
    /// <summary>it => ids.Contains(it.Key)</summary>
    public static Expression<Func<T, bool>> KeyIn<T>(ColumnDescriptor key, IEnumerable<object> ids)
    {
        var p = Expression.Parameter(typeof(T), "it");
        var typed = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(key.MemberType))!;
        foreach (var id in ids) typed.Add(SugarAdoConvert(id, key.MemberType));
        var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), [key.MemberType],
            Expression.Constant(typed), Expression.MakeMemberAccess(p, key.MemberInfo));
        return Expression.Lambda<Func<T, bool>>(contains, p);
    }

    /// <summary>it => it.Key == id</summary>
    public static Expression<Func<T, bool>> KeyEquals<T>(ColumnDescriptor key, object id)
    {
        var p = Expression.Parameter(typeof(T), "it");
        var holder = Activator.CreateInstance(typeof(ValueHolder<>).MakeGenericType(key.MemberType), SugarAdoConvert(id, key.MemberType))!;
        var equal = Expression.Equal(Expression.MakeMemberAccess(p, key.MemberInfo), Expression.Field(Expression.Constant(holder), "Value"));
        return Expression.Lambda<Func<T, bool>>(equal, p);
    }

    private static object SugarAdoConvert(object value, Type type) => SugarAdo.ConvertValue(value, type);
}
