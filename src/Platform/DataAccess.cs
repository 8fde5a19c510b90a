/*
 * Connects SqlSugar to the platform through four pieces. A generic repository sits over
 * SimpleClient. A client factory installs an insert hook that fills primary keys and creation
 * stamps from the current user. A unit of work maps begin, commit and rollback onto the client's
 * transaction. Query extensions handle paging, whole-list post-processing and ordering. A
 * transaction begun by BeginAsync covers repository writes only when those repositories were given
 * the same ISqlSugarClient.
 */
using Furion;
using Furion.DatabaseAccessor;
using RenneVik.Request;
using SqlSugar;
using Yitter.IdGenerator;

namespace RenneVik.DataAccess.SqlSugar;

/// <summary>实体仓储</summary>
public interface ISqlSugarRepository<T> : ISimpleClient<T> where T : class, new()
{
    /// <summary>数据库客户端</summary>
    ISqlSugarClient Db => Context;

    /// <summary>仓储自身的附加筛选（未配置时不筛选）</summary>
    System.Linq.Expressions.Expression<Func<T, bool>> GetExpressionOr() => it => true;

    /// <summary>原生 SQL（参数化）</summary>
    IAdo Ado => Context.Ado;
}

/// <summary>实体仓储：每个请求（作用域）共用一个数据库客户端</summary>
public class SqlSugarRepository<T> : SimpleClient<T>, ISqlSugarRepository<T> where T : class, new()
{
    /// <summary>
    /// The client is handed to SimpleClient, whose Context is what Db and Ado expose.
    /// </summary>
    public SqlSugarRepository(ISqlSugarClient context) : base(context) { }
}

/// <summary>数据库客户端的平台设置：插入前补 Id 与创建信息；[UnitOfWork] 的事务</summary>
public class SqlSugarUnitOfWork(ISqlSugarClient client) : IUnitOfWork
{
    /// <summary>Creates the scoped client: ids and creation stamps are filled in before each insert.</summary>
    public static ISqlSugarClient CreateClient(string connectionString) => new SqlSugarClient(connectionString) { OnInserting = BeforeInsert };

    /// <summary>
    /// Runs for every entity the client inserts, before the row is written. It only fills values
    /// that are still unset.
    /// </summary>
    private static void BeforeInsert(object entity)
    {
        // A null key means the type has no mapped primary key, and then id generation is skipped.
        var key = SugarMapping.PrimaryKey(entity.GetType());
        // A primary key property must carry a SugarColumn attribute, because First throws when
        // none is found.
        var column = key?.GetCustomAttributes(typeof(SugarColumn), true).Cast<SugarColumn>().First();
        // Only a long key that is not database-generated and is still 0 gets a new id. For
        // example, an entity with Id 0 receives YitIdHelper.NextId(), while one with Id 42 keeps
        // 42.
        if (key is not null && !column!.IsIdentity && key.PropertyType == typeof(long) && (long)key.GetValue(entity)! == 0)
            key.SetValue(entity, YitIdHelper.NextId());
        // The current user is read once and used for every stamp below.
        var user = App.User;
        // A default CreateTime, or any value not later than the cutoff written here, is treated as
        // unset and replaced with local DateTime.Now.
        if (entity is ICreateTime created && created.CreateTime <= new DateTime(1753, 1, 1)) created.CreateTime = DateTime.Now;
        // A null or empty string counts as unset, so a creator set before insert is kept. The
        // numeric UserId is written as text.
        if (entity is ICreateUserId createUserId && string.IsNullOrEmpty(createUserId.CreateUserId)) createUserId.CreateUserId = user.UserId.ToString();
        if (entity is ICreateUserName createUserName && string.IsNullOrEmpty(createUserName.CreateUserName)) createUserName.CreateUserName = user.UserName;
        // For the numeric creator field, 0 counts as unset.
        if (entity is ICreateBy createBy && createBy.CreateBy == 0) createBy.CreateBy = user.UserId;
        // A ProjectId of 0 is replaced with the current user's project, so rows inserted without a
        // project still belong to one.
        if (entity is IProjectId project && project.ProjectId == 0) project.ProjectId = user.ProjectId;
    }

    /// <summary>
    /// The cancellation token is not passed on to the transaction calls. The same holds for commit
    /// and rollback.
    /// </summary>
    public Task BeginAsync(CancellationToken ct) => client.Ado.BeginTranAsync();
    public Task CommitAsync(CancellationToken ct) => client.Ado.CommitTranAsync();
    public Task RollbackAsync(CancellationToken ct) => client.Ado.RollbackTranAsync();
}

/// <summary>分页与排序</summary>
public static class SugarQueryableExtensions
{
    /// <summary>按请求分页，并把实体投影为 TResult</summary>
    public static async Task<IPagedList<TResult>> ToPagedListAsync<TEntity, TResult>(this ISugarQueryable<TEntity> query, PageRequest request,
        CancellationToken cancellationToken = default) =>
        await query.Select<TResult>().ToPagedListAsync(request, cancellationToken).ConfigureAwait(false);

    /// <summary>按请求分页</summary>
    public static Task<IPagedList<T>> ToPagedListAsync<T>(this ISugarQueryable<T> query, PageRequest request, CancellationToken cancellationToken = default) =>
        query.ToPagedListAsync(request.Page, request.Size, cancellationToken);

    /// <summary>分页（页码从 1 开始）</summary>
    public static async Task<IPagedList<T>> ToPagedListAsync<T>(this ISugarQueryable<T> query, int page, int size, CancellationToken cancellationToken = default)
    {
        // Page numbers below 1 become 1 and sizes below 1 become 20. For example, page 0 with size
        // 0 returns the first 20 rows.
        page = page < 1 ? 1 : page;
        size = size < 1 ? 20 : size;
        // RefAsync receives the total row count of the whole query while the page is fetched.
        RefAsync<int> total = 0;
        var items = await query.ToPageListAsync(page, size, total, cancellationToken).ConfigureAwait(false);
        // The total includes rows outside the returned page, so callers can compute the page
        // count.
        return new PagedList<T>(items, total, page, size);
    }

    /// <summary>读出全部行，再把整批交给 action 补充数据（action 收到行、取消标记和客户端）</summary>
    public static async Task<List<T>> BatchDataBindActionAsync<T>(this ISugarQueryable<T> query, Func<List<T>, CancellationToken, ISqlSugarClient, Task<bool>> action,
        CancellationToken cancellationToken = default)
    {
        // Every matching row is loaded into memory before the action runs, so this is meant for
        // result sets small enough to hold at once.
        var items = await query.ToListAsync(cancellationToken).ConfigureAwait(false);
        // The action's bool result is ignored. The rows it changed are returned as they are, and
        // an exception from the action propagates.
        await action(items, cancellationToken, query.Context).ConfigureAwait(false);
        return items;
    }

    /// <summary>按给定键升序排序</summary>
    public static ISugarQueryable<T> OrderBuilder<T>(this ISugarQueryable<T> query, System.Linq.Expressions.Expression<Func<T, object>> selector) =>
        query.OrderBy(selector);

    /// <summary>排序：按默认字段（selector）排序</summary>
    public static ISugarQueryable<T> OrderBuilder<T>(this ISugarQueryable<T> query, PageRequest request, string selector, bool defaultOrderAsc = false) =>
        query.OrderBuilder(request, "", selector, defaultOrderAsc);

    /// <summary>排序：按默认字段（defaultSortField）排序，defaultSortOrder 为 true 时升序</summary>
    public static ISugarQueryable<T> OrderBuilder<T>(this ISugarQueryable<T> query, PageRequest request, bool defaultSortOrder, string defaultSortField) =>
        query.OrderBuilder(request, "", defaultSortField, defaultSortOrder);

    /// <summary>排序：请求未给排序时按默认字段（buildFieldName）排序</summary>
    public static ISugarQueryable<T> OrderBuilder<T>(this ISugarQueryable<T> query, PageRequest request, string prefix = "",
        string buildFieldName = null, bool defaultOrderAsc = false) =>
        string.IsNullOrWhiteSpace(buildFieldName)
            ? query
            : query.OrderBy($"{(string.IsNullOrEmpty(prefix) ? "" : prefix + ".")}{buildFieldName} {(defaultOrderAsc ? "asc" : "desc")}");

    /// <summary>排序：请求未给排序时按默认字段（defaultOrderFiled）排序，defaultOrderDesc 为 true 时降序</summary>
    public static ISugarQueryable<T> OrderBuilder<T>(this ISugarQueryable<T> query, PageRequest request, string defaultOrderFiled,
        bool defaultOrderDesc, string prefix = "") =>
        query.OrderBuilder(request, prefix, defaultOrderFiled, !defaultOrderDesc);
}

/// <summary>实体的保存</summary>
public static class SugarEntityExtensions
{
    /// <summary>按主键更新整个实体（当前请求的仓储）</summary>
    public static Task<bool> SaveAsync<T>(this T entity) where T : class, new() => App.GetRequiredService<ISqlSugarRepository<T>>().UpdateAsync(entity);
}
