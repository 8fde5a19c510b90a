// Stand-in for SqlSugar (not served here): ISimpleClient<T> / SimpleClient<T>, the per-entity repository the
// platform's SqlSugarRepository<T> derives from. Only the members the code calls; they are virtual.
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Async;

namespace SqlSugar;

public interface ISimpleClient<T> where T : class, new()
{
    ISqlSugarClient Context { get; }

    ISugarQueryable<T> AsQueryable();
    ISqlSugarClient AsSugarClient();

    Task<bool> IsAnyAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default);
    bool IsAny(Expression<Func<T, bool>> whereExpression);
    /// <summary>The row with this primary key, or null.</summary>
    Task<T> GetByIdAsync(object id, CancellationToken cancellationToken = default);
    Task<T> GetFirstAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default);
    Task<List<T>> GetListAsync(CancellationToken cancellationToken = default);
    Task<List<T>> GetListAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default);
    Task<int> CountAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default);

    IUpdateable<T> AsUpdateable();
    IUpdateable<T> AsUpdateable(T updateObj);
    IUpdateable<T> AsUpdateable(List<T> updateObjs);
    IUpdateable<T> AsUpdateable(T[] updateObjs);
    IDeleteable<T> AsDeleteable();

    Task<bool> InsertAsync(T insertObj, CancellationToken cancellationToken = default);
    bool Insert(T insertObj);
    Task<bool> InsertRangeAsync(List<T> insertObjs, CancellationToken cancellationToken = default);
    Task<bool> InsertRangeAsync(IEnumerable<T> insertObjs, CancellationToken cancellationToken = default);
    Task<bool> InsertRangeAsync(T[] insertObjs, CancellationToken cancellationToken = default);
    /// <summary>Inserts a row of an identity-keyed entity, stores the new id in the entity and returns it.</summary>
    Task<long> InsertReturnBigIdentityAsync(T insertObj, CancellationToken cancellationToken = default);
    /// <summary>Rows whose primary key exists are updated, the others inserted.</summary>
    Task<bool> InsertOrUpdateAsync(List<T> data, CancellationToken cancellationToken = default);
    Task<bool> InsertOrUpdateAsync(T data, CancellationToken cancellationToken = default);

    Task<bool> UpdateAsync(T updateObj, CancellationToken cancellationToken = default);
    /// <summary>`UpdateAsync(it => new T { Col = v }, it => condition)`.</summary>
    Task<bool> UpdateAsync(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default);
    Task<bool> UpdateRangeAsync(List<T> updateObjs, CancellationToken cancellationToken = default);

    Task<bool> DeleteAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default);
    Task<bool> DeleteAsync(T deleteObj, CancellationToken cancellationToken = default);
    Task<bool> DeleteAsync(List<T> deleteObjs, CancellationToken cancellationToken = default);
    Task<bool> DeleteByIdAsync(object id, CancellationToken cancellationToken = default);

    /// <summary>Another repository type on the same client.</summary>
    TRepository ChangeRepository<TRepository>() where TRepository : class;
}

public class SimpleClient<T> : ISimpleClient<T> where T : class, new()
{
    public SimpleClient() { }

    public SimpleClient(ISqlSugarClient context) => Context = context;

    public virtual ISqlSugarClient Context { get; set; }

    /// <summary>Used by <see cref="ChangeRepository{TRepository}"/> when set: (repository type, client) → repository,
    /// e.g. a lookup in the service provider. Otherwise the type's (ISqlSugarClient) or () constructor is used.</summary>
    public static Func<Type, ISqlSugarClient, object> RepositoryFactory { get; set; }

    /// <summary>
    /// Methods that read this property, such as the key lookups and the inserts, throw
    /// InvalidOperationException here unless Context is a SqlSugarClient, whereas SqlSugar's
    /// SimpleClient works with any ISqlSugarClient, SqlSugarScope included.
    /// </summary>
    private SqlSugarClient Client => Context as SqlSugarClient
        ?? throw new InvalidOperationException("SimpleClient needs a SqlSugarClient as its Context.");

    private EntityInfo Info => EntityInfo.Of(Client.MappingSchema, typeof(T));

    private LinqToDB.Mapping.ColumnDescriptor Key => Info.Keys.FirstOrDefault()
        ?? throw new NotSupportedException($"{typeof(T).Name} has no primary key.");

    public virtual ISugarQueryable<T> AsQueryable() => Context.Queryable<T>();
    public virtual ISqlSugarClient AsSugarClient() => Context;

    public virtual Task<bool> IsAnyAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default) =>
        AsQueryable().AnyAsync(whereExpression, cancellationToken);

    public virtual bool IsAny(Expression<Func<T, bool>> whereExpression) => AsQueryable().Any(whereExpression);

    public virtual Task<T> GetByIdAsync(object id, CancellationToken cancellationToken = default) =>
        AsQueryable().Where(SimpleClientHelpers.KeyEquals<T>(Key, id)).FirstAsync(cancellationToken);

    public virtual Task<T> GetFirstAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default) =>
        AsQueryable().FirstAsync(whereExpression, cancellationToken);

    public virtual Task<List<T>> GetListAsync(CancellationToken cancellationToken = default) => AsQueryable().ToListAsync(cancellationToken);

    public virtual Task<List<T>> GetListAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default) =>
        AsQueryable().Where(whereExpression).ToListAsync(cancellationToken);

    public virtual Task<int> CountAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default) =>
        AsQueryable().CountAsync(whereExpression, cancellationToken);

    public virtual IUpdateable<T> AsUpdateable() => Context.Updateable<T>();
    public virtual IUpdateable<T> AsUpdateable(T updateObj) => Context.Updateable(updateObj);
    public virtual IUpdateable<T> AsUpdateable(List<T> updateObjs) => Context.Updateable(updateObjs);
    public virtual IUpdateable<T> AsUpdateable(T[] updateObjs) => Context.Updateable(updateObjs);
    public virtual IDeleteable<T> AsDeleteable() => Context.Deleteable<T>();

    public virtual async Task<bool> InsertAsync(T insertObj, CancellationToken cancellationToken = default) =>
        await Client.InsertEntityAsync(insertObj, cancellationToken).ConfigureAwait(false) > 0;

    public virtual bool Insert(T insertObj) => InsertAsync(insertObj).GetAwaiter().GetResult();

    public virtual Task<bool> InsertRangeAsync(List<T> insertObjs, CancellationToken cancellationToken = default) =>
        InsertRangeAsync((IEnumerable<T>)insertObjs, cancellationToken);

    public virtual Task<bool> InsertRangeAsync(T[] insertObjs, CancellationToken cancellationToken = default) =>
        InsertRangeAsync((IEnumerable<T>)insertObjs, cancellationToken);

    public virtual async Task<bool> InsertRangeAsync(IEnumerable<T> insertObjs, CancellationToken cancellationToken = default)
    {
        var list = insertObjs?.ToList() ?? [];
        if (list.Count == 0) return false;
        return await Client.InsertEntitiesAsync(list, cancellationToken).ConfigureAwait(false) > 0;
    }

    public virtual Task<long> InsertReturnBigIdentityAsync(T insertObj, CancellationToken cancellationToken = default) =>
        Client.InsertReturnIdentityAsync(insertObj, cancellationToken);

    public virtual Task<bool> InsertOrUpdateAsync(T data, CancellationToken cancellationToken = default) =>
        InsertOrUpdateAsync([data], cancellationToken);

    public virtual async Task<bool> InsertOrUpdateAsync(List<T> data, CancellationToken cancellationToken = default)
    {
        var items = data?.Where(d => d != null).ToList() ?? [];
        if (items.Count == 0) return false;
        var key = Key;
        var ids = items.Select(i => key.MemberAccessor.GetValue(i)).Where(v => v != null && !v.Equals(DefaultOf(key.MemberType))).ToList();
        var existing = new HashSet<string>();
        if (ids.Count > 0)
        {
            var p = Expression.Parameter(typeof(T), "it");
            var keySelector = Expression.Lambda<Func<T, object>>(Expression.Convert(Expression.MakeMemberAccess(p, key.MemberInfo), typeof(object)), p);
            foreach (var id in await Client.Table<T>().Where(SimpleClientHelpers.KeyIn<T>(key, ids)).Select(keySelector)
                         .ToListAsync(cancellationToken).ConfigureAwait(false))
                existing.Add(QueryCore.KeyText(id));
        }
        var toUpdate = items.Where(i => existing.Contains(QueryCore.KeyText(key.MemberAccessor.GetValue(i)))).ToList();
        var toInsert = items.Except(toUpdate).ToList();
        var count = 0;
        if (toInsert.Count > 0) count += await Client.InsertEntitiesAsync(toInsert, cancellationToken).ConfigureAwait(false);
        if (toUpdate.Count > 0) count += await Context.Updateable(toUpdate).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
        return count > 0;
    }

    private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

    public virtual Task<bool> UpdateAsync(T updateObj, CancellationToken cancellationToken = default) =>
        Context.Updateable(updateObj).ExecuteCommandHasChangeAsync(cancellationToken);

    public virtual Task<bool> UpdateAsync(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression,
        CancellationToken cancellationToken = default) =>
        Context.Updateable<T>().SetColumns(columns).Where(whereExpression).ExecuteCommandHasChangeAsync(cancellationToken);

    public virtual Task<bool> UpdateRangeAsync(List<T> updateObjs, CancellationToken cancellationToken = default) =>
        Context.Updateable(updateObjs).ExecuteCommandHasChangeAsync(cancellationToken);

    public virtual Task<bool> DeleteAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default) =>
        Context.Deleteable<T>().Where(whereExpression).ExecuteCommandHasChangeAsync(cancellationToken);

    public virtual Task<bool> DeleteAsync(T deleteObj, CancellationToken cancellationToken = default) =>
        Context.Deleteable(deleteObj).ExecuteCommandHasChangeAsync(cancellationToken);

    public virtual Task<bool> DeleteAsync(List<T> deleteObjs, CancellationToken cancellationToken = default) =>
        Context.Deleteable(deleteObjs).ExecuteCommandHasChangeAsync(cancellationToken);

    public virtual Task<bool> DeleteByIdAsync(object id, CancellationToken cancellationToken = default) =>
        Context.Deleteable<T>().Where(SimpleClientHelpers.KeyEquals<T>(Key, id)).ExecuteCommandHasChangeAsync(cancellationToken);

    public virtual TRepository ChangeRepository<TRepository>() where TRepository : class
    {
        if (RepositoryFactory?.Invoke(typeof(TRepository), Context) is TRepository fromFactory) return fromFactory;
        var withClient = typeof(TRepository).GetConstructor(BindingFlags.Public | BindingFlags.Instance, [typeof(ISqlSugarClient)]);
        if (withClient != null) return (TRepository)withClient.Invoke([Context]);
        var repository = Activator.CreateInstance<TRepository>();
        var contextProperty = typeof(TRepository).GetProperty(nameof(Context));
        if (contextProperty?.CanWrite == true) contextProperty.SetValue(repository, Context);
        return repository;
    }
}
