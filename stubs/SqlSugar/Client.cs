// Stand-in for SqlSugar (not served here): the client (ISqlSugarClient) over one linq2db DataConnection,
// its Ado part (raw SQL and transactions) and the Storageable/Insertable helpers. Only the members the code calls.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;

namespace SqlSugar;

public interface ISqlSugarClient : IDisposable
{
    /// <summary>The linq2db connection every query of this client runs on.</summary>
    DataConnection Connection { get; }

    MappingSchema MappingSchema { get; }

    IAdo Ado { get; }

    /// <summary>Called with each entity just before it is inserted (ids and creation stamps are assigned here).</summary>
    Action<object> OnInserting { get; set; }

    ISugarQueryable<T> Queryable<T>() where T : class;
    ISugarQueryable<T1, T2> Queryable<T1, T2>(Expression<Func<T1, T2, bool>> joinExpression) where T1 : class where T2 : class;
    ISugarQueryable<T1, T2> Queryable<T1, T2>(Expression<Func<T1, T2, SugarJoinInfo>> joinExpression) where T1 : class where T2 : class;
    ISugarQueryable<T1, T2, T3> Queryable<T1, T2, T3>(Expression<Func<T1, T2, T3, bool>> joinExpression) where T1 : class where T2 : class where T3 : class;
    ISugarQueryable<T1, T2, T3, T4> Queryable<T1, T2, T3, T4>(Expression<Func<T1, T2, T3, T4, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class where T4 : class;
    ISugarQueryable<T1, T2, T3, T4, T5> Queryable<T1, T2, T3, T4, T5>(Expression<Func<T1, T2, T3, T4, T5, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class;
    ISugarQueryable<T1, T2, T3, T4, T5, T6> Queryable<T1, T2, T3, T4, T5, T6>(Expression<Func<T1, T2, T3, T4, T5, T6, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class;
    ISugarQueryable<T1, T2, T3, T4, T5, T6, T7> Queryable<T1, T2, T3, T4, T5, T6, T7>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class;

    /// <summary>Wraps a linq2db query of this connection (for the platform's own query helpers).</summary>
    ISugarQueryable<T> AsSugarQueryable<T>(IQueryable<T> query);

    ISugarQueryable<T> Union<T>(params ISugarQueryable<T>[] queryables);
    ISugarQueryable<T> Union<T>(List<ISugarQueryable<T>> queryables);
    ISugarQueryable<T> UnionAll<T>(params ISugarQueryable<T>[] queryables);
    ISugarQueryable<T> UnionAll<T>(List<ISugarQueryable<T>> queryables);

    IUpdateable<T> Updateable<T>() where T : class, new();
    IUpdateable<T> Updateable<T>(T updateObj) where T : class, new();
    IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new();
    IUpdateable<T> Updateable<T>(T[] updateObjs) where T : class, new();

    IDeleteable<T> Deleteable<T>() where T : class, new();
    IDeleteable<T> Deleteable<T>(T deleteObj) where T : class, new();
    IDeleteable<T> Deleteable<T>(List<T> deleteObjs) where T : class, new();

    IInsertable<T> Insertable<T>(T insertObj) where T : class, new();
    IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new();

    IStorageable<T> Storageable<T>(List<T> dataList) where T : class, new();
    IStorageable<T> Storageable<T>(T data) where T : class, new();
}

public interface IAdo
{
    /// <summary>Token used by calls that take none (the tree walks).</summary>
    CancellationToken CancellationToken { get; set; }

    /// <summary>Runs raw SQL; parameters come from the public properties of <paramref name="parameters"/> (lists go as arrays);
    /// result columns are matched to properties case-insensitively (underscores ignored).</summary>
    Task<List<T>> SqlQueryAsync<T>(string sql, object parameters = null);
    List<T> SqlQuery<T>(string sql, object parameters = null);
    Task<int> ExecuteCommandAsync(string sql, object parameters = null);

    bool IsInTransaction { get; }
    Task BeginTranAsync();
    Task CommitTranAsync();
    Task RollbackTranAsync();
    void BeginTran();
    void CommitTran();
    void RollbackTran();
}

public class SqlSugarClient : ISqlSugarClient
{
    private readonly bool _ownsConnection;

    /// <summary>
    /// This stub always opens a PostgreSQL connection through linq2db, using SugarMapping.Schema
    /// when no schema is passed, and disposes that connection with the client. SqlSugar's own
    /// SqlSugarClient is built from a ConnectionConfig, whose DbType chooses the database.
    /// </summary>
    public SqlSugarClient(string connectionString, MappingSchema mappingSchema = null)
        : this(new DataConnection(new DataOptions().UsePostgreSQL(connectionString).UseMappingSchema(mappingSchema ?? SugarMapping.Schema)), true)
    {
    }

    public SqlSugarClient(DataConnection connection, bool ownsConnection = false)
    {
        Connection = connection;
        _ownsConnection = ownsConnection;
        Ado = new SugarAdo(this);
    }

    public DataConnection Connection { get; }
    public MappingSchema MappingSchema => Connection.MappingSchema;
    public IAdo Ado { get; }
    public Action<object> OnInserting { get; set; }

    internal CancellationToken DefaultToken => Ado.CancellationToken;

    internal void RaiseInserting(object entity) => OnInserting?.Invoke(entity);

    internal ITable<T> Table<T>() where T : class => Connection.GetTable<T>();

    internal SugarQueryable<T> Create<T>(QueryCore core) => new(core);

    public ISugarQueryable<T> Queryable<T>() where T : class =>
        new SugarQueryable<T>(QueryCore.ForTable(this, Table<T>(), typeof(T)));

    public ISugarQueryable<T> AsSugarQueryable<T>(IQueryable<T> query) =>
        new SugarQueryable<T>(QueryCore.ForQuery(this, query, typeof(T)));

    public ISugarQueryable<T1, T2> Queryable<T1, T2>(Expression<Func<T1, T2, bool>> joinExpression) where T1 : class where T2 : class =>
        new SugarQueryable<T1, T2>(QueryCore.Implicit(this, joinExpression, typeof(T1), typeof(T2)));

    public ISugarQueryable<T1, T2> Queryable<T1, T2>(Expression<Func<T1, T2, SugarJoinInfo>> joinExpression) where T1 : class where T2 : class
    {
        if (joinExpression.Body is not NewExpression { Arguments.Count: 2 } info)
            throw new NotSupportedException("Queryable<T1,T2>: the lambda must be `new SugarJoinInfo(condition, JoinType.X)`.");
        var joinType = (JoinType)QueryCore.Evaluate(info.Arguments[1]);
        var condition = Expression.Lambda(info.Arguments[0], joinExpression.Parameters);
        var first = QueryCore.ForTable(this, Table<T1>(), typeof(T1));
        return new SugarQueryable<T1, T2>(first.Join(Table<T2>(), typeof(T2), condition, joinType));
    }

    public ISugarQueryable<T1, T2, T3> Queryable<T1, T2, T3>(Expression<Func<T1, T2, T3, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class =>
        new SugarQueryable<T1, T2, T3>(QueryCore.Implicit(this, joinExpression, typeof(T1), typeof(T2), typeof(T3)));

    public ISugarQueryable<T1, T2, T3, T4> Queryable<T1, T2, T3, T4>(Expression<Func<T1, T2, T3, T4, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class where T4 : class =>
        new SugarQueryable<T1, T2, T3, T4>(QueryCore.Implicit(this, joinExpression, typeof(T1), typeof(T2), typeof(T3), typeof(T4)));

    public ISugarQueryable<T1, T2, T3, T4, T5> Queryable<T1, T2, T3, T4, T5>(Expression<Func<T1, T2, T3, T4, T5, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class =>
        new SugarQueryable<T1, T2, T3, T4, T5>(QueryCore.Implicit(this, joinExpression, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5)));

    public ISugarQueryable<T1, T2, T3, T4, T5, T6> Queryable<T1, T2, T3, T4, T5, T6>(Expression<Func<T1, T2, T3, T4, T5, T6, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class =>
        new SugarQueryable<T1, T2, T3, T4, T5, T6>(QueryCore.Implicit(this, joinExpression, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6)));

    public ISugarQueryable<T1, T2, T3, T4, T5, T6, T7> Queryable<T1, T2, T3, T4, T5, T6, T7>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, bool>> joinExpression)
        where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class =>
        new SugarQueryable<T1, T2, T3, T4, T5, T6, T7>(QueryCore.Implicit(this, joinExpression,
            typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7)));

    public ISugarQueryable<T> Union<T>(params ISugarQueryable<T>[] queryables) => SetOperation(queryables, all: false);
    public ISugarQueryable<T> Union<T>(List<ISugarQueryable<T>> queryables) => SetOperation(queryables, all: false);
    public ISugarQueryable<T> UnionAll<T>(params ISugarQueryable<T>[] queryables) => SetOperation(queryables, all: true);
    public ISugarQueryable<T> UnionAll<T>(List<ISugarQueryable<T>> queryables) => SetOperation(queryables, all: true);

    private ISugarQueryable<T> SetOperation<T>(IReadOnlyList<ISugarQueryable<T>> queryables, bool all)
    {
        if (queryables == null || queryables.Count == 0) throw new ArgumentException("Union needs at least one query.");
        var query = queryables[0].Queryable;
        for (var i = 1; i < queryables.Count; i++)
            query = all ? query.Concat(queryables[i].Queryable) : query.Union(queryables[i].Queryable);
        // SqlSugar wraps a union in a sub-query, so the filters added afterwards apply to the union as a whole.
        return AsSugarQueryable(LinqExtensions.AsSubQuery(query));
    }

    public IUpdateable<T> Updateable<T>() where T : class, new() => new SugarUpdateable<T>(this, null);
    public IUpdateable<T> Updateable<T>(T updateObj) where T : class, new() => new SugarUpdateable<T>(this, [updateObj]);
    public IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new() => new SugarUpdateable<T>(this, updateObjs ?? []);
    public IUpdateable<T> Updateable<T>(T[] updateObjs) where T : class, new() => new SugarUpdateable<T>(this, updateObjs?.ToList() ?? []);

    public IDeleteable<T> Deleteable<T>() where T : class, new() => new SugarDeleteable<T>(this, null);
    public IDeleteable<T> Deleteable<T>(T deleteObj) where T : class, new() => new SugarDeleteable<T>(this, [deleteObj]);
    public IDeleteable<T> Deleteable<T>(List<T> deleteObjs) where T : class, new() => new SugarDeleteable<T>(this, deleteObjs ?? []);

    public IInsertable<T> Insertable<T>(T insertObj) where T : class, new() => new SugarInsertable<T>(this, [insertObj]);
    public IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new() => new SugarInsertable<T>(this, insertObjs ?? []);

    public IStorageable<T> Storageable<T>(List<T> dataList) where T : class, new() => new SugarStorageable<T>(this, dataList ?? []);
    public IStorageable<T> Storageable<T>(T data) where T : class, new() => new SugarStorageable<T>(this, [data]);

    // ---- entity writes shared by SimpleClient, Insertable and Storageable ----

    internal async Task<int> InsertEntityAsync<T>(T entity, CancellationToken ct) where T : class
    {
        RaiseInserting(entity);
        return await Connection.InsertAsync(entity, token: ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Each entity gets its own INSERT, with OnInserting raised before it, and the affected-row
    /// counts are added up. A list of three rows therefore takes three round trips. SqlSugar's
    /// Insertable over a list sends the rows as one batched insert instead.
    /// </summary>
    internal async Task<int> InsertEntitiesAsync<T>(IEnumerable<T> entities, CancellationToken ct) where T : class
    {
        var count = 0;
        foreach (var entity in entities)
            count += await InsertEntityAsync(entity, ct).ConfigureAwait(false);
        return count;
    }

    internal async Task<long> InsertReturnIdentityAsync<T>(T entity, CancellationToken ct) where T : class
    {
        RaiseInserting(entity);
        var id = await Connection.InsertWithInt64IdentityAsync(entity, token: ct).ConfigureAwait(false);
        var identity = EntityInfo.Of(MappingSchema, typeof(T)).Identity;
        if (identity != null)
            identity.MemberAccessor.SetValue(entity, Convert.ChangeType(id, Nullable.GetUnderlyingType(identity.MemberType) ?? identity.MemberType));
        return id;
    }

    public void Dispose()
    {
        if (_ownsConnection) Connection.Dispose();
        GC.SuppressFinalize(this);
    }
}

/// <summary>Column facts of a mapped entity, from the linq2db mapping.</summary>
internal sealed class EntityInfo
{
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<(MappingSchema, Type), EntityInfo> Cache = new();

    private EntityInfo(MappingSchema schema, Type type)
    {
        Descriptor = schema.GetEntityDescriptor(type);
        Columns = Descriptor.Columns;
        Keys = Columns.Where(c => c.IsPrimaryKey).ToList();
        Identity = Columns.FirstOrDefault(c => c.IsIdentity);
    }

    public static EntityInfo Of(MappingSchema schema, Type type) => Cache.GetOrAdd((schema, type), k => new EntityInfo(k.Item1, k.Item2));

    public EntityDescriptor Descriptor { get; }
    public IReadOnlyList<ColumnDescriptor> Columns { get; }
    public List<ColumnDescriptor> Keys { get; }
    public ColumnDescriptor Identity { get; }

    public ColumnDescriptor Column(string memberName) => Columns.FirstOrDefault(c => c.MemberName == memberName);
}

internal sealed class SugarAdo : IAdo
{
    private readonly SqlSugarClient _client;
    private int _tranDepth;

    public SugarAdo(SqlSugarClient client) => _client = client;

    public CancellationToken CancellationToken { get; set; }

    public bool IsInTransaction => _client.Connection.Transaction != null;

    /// <summary>
    /// Nested calls are counted here. Only the outermost begin opens a transaction, and only the
    /// matching outermost commit commits it, so Begin, Begin, Commit leaves the transaction open
    /// until a second Commit. SqlSugar's Ado begins only when no transaction is open, but its first
    /// CommitTran commits and ends the transaction. CommitTran below counts the same way, and
    /// either rollback resets the count.
    /// </summary>
    public async Task BeginTranAsync()
    {
        if (_tranDepth++ == 0 && _client.Connection.Transaction == null)
            await _client.Connection.BeginTransactionAsync(CancellationToken.None).ConfigureAwait(false);
    }

    public async Task CommitTranAsync()
    {
        if (_tranDepth > 0 && --_tranDepth > 0) return;
        if (_client.Connection.Transaction != null)
            await _client.Connection.CommitTransactionAsync(CancellationToken.None).ConfigureAwait(false);
    }

    public async Task RollbackTranAsync()
    {
        _tranDepth = 0;
        if (_client.Connection.Transaction != null)
            await _client.Connection.RollbackTransactionAsync(CancellationToken.None).ConfigureAwait(false);
    }

    public void BeginTran()
    {
        if (_tranDepth++ == 0 && _client.Connection.Transaction == null) _client.Connection.BeginTransaction();
    }

    public void CommitTran()
    {
        if (_tranDepth > 0 && --_tranDepth > 0) return;
        if (_client.Connection.Transaction != null) _client.Connection.CommitTransaction();
    }

    public void RollbackTran()
    {
        _tranDepth = 0;
        if (_client.Connection.Transaction != null) _client.Connection.RollbackTransaction();
    }

    public List<T> SqlQuery<T>(string sql, object parameters = null) => SqlQueryAsync<T>(sql, parameters).GetAwaiter().GetResult();

    public async Task<List<T>> SqlQueryAsync<T>(string sql, object parameters = null)
    {
        await using var command = await CreateCommandAsync(sql, parameters).ConfigureAwait(false);
        await using var reader = await command.ExecuteReaderAsync(CancellationToken).ConfigureAwait(false);
        var result = new List<T>();
        var type = typeof(T);
        var scalar = IsScalar(type);
        PropertyInfo[] targets = null;
        while (await reader.ReadAsync(CancellationToken).ConfigureAwait(false))
        {
            if (scalar)
            {
                result.Add((T)ConvertValue(reader.IsDBNull(0) ? null : reader.GetValue(0), type));
                continue;
            }
            if (targets == null)
            {
                var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToList();
                targets = new PropertyInfo[reader.FieldCount];
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var name = Normalize(reader.GetName(i));
                    targets[i] = props.FirstOrDefault(p => Normalize(p.Name) == name)
                        ?? props.FirstOrDefault(p => Normalize(SugarMapping.ColumnName(p)) == name);
                }
            }
            var item = Activator.CreateInstance<T>();
            for (var i = 0; i < targets.Length; i++)
            {
                if (targets[i] == null || reader.IsDBNull(i)) continue;
                targets[i].SetValue(item, ConvertValue(reader.GetValue(i), targets[i].PropertyType));
            }
            result.Add(item);
        }
        return result;
    }

    public async Task<int> ExecuteCommandAsync(string sql, object parameters = null)
    {
        await using var command = await CreateCommandAsync(sql, parameters).ConfigureAwait(false);
        return await command.ExecuteNonQueryAsync(CancellationToken).ConfigureAwait(false);
    }

    private async Task<DbCommand> CreateCommandAsync(string sql, object parameters)
    {
        var connection = await _client.Connection.OpenDbConnectionAsync(CancellationToken).ConfigureAwait(false);
        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Transaction = _client.Connection.Transaction;
        if (parameters != null)
        {
            foreach (var prop in parameters.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var p = command.CreateParameter();
                p.ParameterName = prop.Name;
                p.Value = ToDbValue(prop.GetValue(parameters));
                command.Parameters.Add(p);
            }
        }
        return command;
    }

    private static object ToDbValue(object value)
    {
        switch (value)
        {
            case null: return DBNull.Value;
            case string or byte[]: return value;
            case Enum e: return Convert.ToInt32(e, CultureInfo.InvariantCulture);
            case Array: return value;
            case IEnumerable enumerable:
            {
                var elementType = value.GetType().GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    ?.GetGenericArguments()[0] ?? typeof(object);
                var items = enumerable.Cast<object>().ToList();
                var array = Array.CreateInstance(elementType, items.Count);
                for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            default: return value;
        }
    }

    private static string Normalize(string name) => name.Replace("_", "").ToLowerInvariant();

    private static bool IsScalar(Type type)
    {
        var t = Nullable.GetUnderlyingType(type) ?? type;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
            || t == typeof(DateTimeOffset) || t == typeof(Guid) || t == typeof(TimeSpan) || t == typeof(byte[]);
    }

    internal static object ConvertValue(object value, Type target)
    {
        if (value == null) return target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null;
        var t = Nullable.GetUnderlyingType(target) ?? target;
        if (t.IsInstanceOfType(value)) return value;
        if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
        if (t == typeof(Guid)) return Guid.Parse(value.ToString()!);
        if (t == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
        return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
    }
}

public interface IInsertable<T> where T : class, new()
{
    Task<int> ExecuteCommandAsync(CancellationToken cancellationToken = default);
    int ExecuteCommand();
}

internal sealed class SugarInsertable<T> : IInsertable<T> where T : class, new()
{
    private readonly SqlSugarClient _client;
    private readonly List<T> _items;

    public SugarInsertable(SqlSugarClient client, List<T> items)
    {
        _client = client;
        _items = items;
    }

    public Task<int> ExecuteCommandAsync(CancellationToken cancellationToken = default) =>
        _client.InsertEntitiesAsync(_items, cancellationToken);

    public int ExecuteCommand() => ExecuteCommandAsync().GetAwaiter().GetResult();
}

public interface IStorageable<T> where T : class, new()
{
    /// <summary>Columns that identify an existing row (instead of the primary key).</summary>
    IStorageable<T> WhereColumns(Expression<Func<T, object>> columns);
    Task<StorageableResult<T>> ToStorageAsync();
    StorageableResult<T> ToStorage();
}

/// <summary>Rows split into those to insert (no stored row with the same keys) and those to update.</summary>
public class StorageableResult<T> where T : class, new()
{
    internal StorageableResult(IInsertable<T> insertable, IUpdateable<T> updateable, List<T> insertList, List<T> updateList)
    {
        AsInsertable = insertable;
        AsUpdateable = updateable;
        InsertList = insertList;
        UpdateList = updateList;
    }

    public IInsertable<T> AsInsertable { get; }
    public IUpdateable<T> AsUpdateable { get; }
    public List<T> InsertList { get; }
    public List<T> UpdateList { get; }
}

internal sealed class SugarStorageable<T> : IStorageable<T> where T : class, new()
{
    private readonly SqlSugarClient _client;
    private readonly List<T> _items;
    private List<ColumnDescriptor> _keys;

    public SugarStorageable(SqlSugarClient client, List<T> items)
    {
        _client = client;
        _items = items;
    }

    public IStorageable<T> WhereColumns(Expression<Func<T, object>> columns)
    {
        var info = EntityInfo.Of(_client.MappingSchema, typeof(T));
        _keys = QueryCore.MemberNames(columns).Select(n => info.Column(n)
            ?? throw new NotSupportedException($"WhereColumns: {typeof(T).Name}.{n} is not a mapped column.")).ToList();
        return this;
    }

    public StorageableResult<T> ToStorage() => ToStorageAsync().GetAwaiter().GetResult();

    public async Task<StorageableResult<T>> ToStorageAsync()
    {
        var info = EntityInfo.Of(_client.MappingSchema, typeof(T));
        var keys = _keys ?? info.Keys;
        var existing = new HashSet<string>();
        if (_items.Count > 0 && keys.Count > 0)
        {
            // Load the stored key tuples whose first key is among the items' values, then match all keys in memory.
            var first = keys[0];
            var values = _items.Select(i => first.MemberAccessor.GetValue(i)).Distinct().ToList();
            var p = Expression.Parameter(typeof(T), "it");
            var member = Expression.MakeMemberAccess(p, first.MemberInfo);
            var list = typeof(Enumerable).GetMethod(nameof(Enumerable.Cast))!.MakeGenericMethod(first.MemberType).Invoke(null, [values]);
            list = typeof(Enumerable).GetMethod(nameof(Enumerable.ToList))!.MakeGenericMethod(first.MemberType).Invoke(null, [list]);
            var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), [first.MemberType],
                Expression.Constant(list), member);
            var query = _client.Table<T>().Where(Expression.Lambda<Func<T, bool>>(contains, p));
            foreach (var row in await LinqToDB.Async.AsyncExtensions.ToListAsync(query, _client.DefaultToken).ConfigureAwait(false))
                existing.Add(KeyOf(row, keys));
        }
        var toInsert = new List<T>();
        var toUpdate = new List<T>();
        foreach (var item in _items)
            (existing.Contains(KeyOf(item, keys)) ? toUpdate : toInsert).Add(item);
        var updateable = new SugarUpdateable<T>(_client, toUpdate);
        if (_keys != null) updateable.SetKeyColumns(_keys);
        return new StorageableResult<T>(new SugarInsertable<T>(_client, toInsert), updateable, toInsert, toUpdate);
    }

    private static string KeyOf(T item, List<ColumnDescriptor> keys) =>
        string.Join("\u001f", keys.Select(k => Convert.ToString(k.MemberAccessor.GetValue(item), CultureInfo.InvariantCulture)));
}
