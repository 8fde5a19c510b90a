/*
 * Exposes the current caller to services. UserManager answers IUserManager by reading App.User on
 * every property access. BaseService gives derived services the same user, plus the request's
 * cancellation token, repositories resolved from the injected provider and an Excel download
 * helper.
 */
using Furion;
using RenneVik.Authentification.Abstraction;

namespace RenneVik.Authentification.Abstraction
{
    /// <summary>当前登录用户</summary>
    public interface IUserManager
    {
        long UserId { get; }
        string UserName { get; }
        long TeamId { get; }
        T GetValue<T>(string claimType);
        Task<ProjectInfo> GetCurrentProjectAsync();
    }

    /// <summary>当前项目</summary>
    public class ProjectInfo
    {
        public long Id { get; set; }
        public string Name { get; set; }

        /// <summary>单号前缀（出库单：项目管理域名 + "Out"）</summary>
        public string OrderNoPrefix { get; set; }
    }
}

namespace RenneVik
{
    /// <summary>
    /// IUserManager over the current caller (Furion.CurrentUser, which stands in for sign-in by reading request headers).
    /// </summary>
    public class UserManager : IUserManager, Furion.DependencyInjection.IScoped
    {
        /// <summary>
        /// The user is not cached, so each read reflects the user bound at the moment of the call.
        /// </summary>
        private static CurrentUser User => App.User;

        public long UserId => User.UserId;
        public string UserName => User.UserName;
        public long TeamId => User.TeamId;
        public T GetValue<T>(string claimType) => User.GetValue<T>(claimType);
        /// <summary>
        /// Builds the project from the user's project id and name without awaiting anything.
        /// OrderNoPrefix is not set here and stays null.
        /// </summary>
        public Task<ProjectInfo> GetCurrentProjectAsync() => Task.FromResult(new ProjectInfo { Id = User.ProjectId, Name = User.ProjectName });
    }

    /// <summary>服务基类：提供当前用户</summary>
    public abstract class BaseService
    {
        protected BaseService(IServiceProvider provider) => Provider = provider;

        /// <summary>
        /// Repository&lt;T&gt; resolves from this provider, so the repositories share the lifetime
        /// of whatever scope supplied it.
        /// </summary>
        protected IServiceProvider Provider { get; }

        /// <summary>当前用户（匿名时 UserId 为 0）</summary>
        protected CurrentUser User => App.User;

        /// <summary>当前用户（同 <see cref="User"/>）</summary>
        protected CurrentUser _user => App.User;

        /// <summary>当前请求中止时取消</summary>
        protected CancellationToken GlobalCancellationToken => App.HttpContext?.RequestAborted ?? default;

        /// <summary>当前请求的上下文（当前用户）</summary>
        protected ServiceContext Context => new(App.User);

        /// <summary>实体仓储（从当前请求的作用域取）</summary>
        protected ISqlSugarRepository<T> Repository<T>() where T : class, new() =>
            Provider.GetRequiredService<RenneVik.DataAccess.SqlSugar.ISqlSugarRepository<T>>();

        /// <summary>导出为 Excel 文件</summary>
        protected FileResult Excel<T>(IEnumerable<T> rows, string sheetName = "Sheet1")
        {
            // The download name comes from the row type, so rows of a class named OutRecord
            // download as OutRecord.xlsx.
            return new FileStreamResult(rows.ToExcelMemoryStream(sheetName), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") { FileDownloadName = $"{typeof(T).Name}.xlsx" };
        }
    }

    /// <summary>服务的请求上下文</summary>
    public sealed class ServiceContext(CurrentUser user)
    {
        /// <summary>当前用户</summary>
        public CurrentUser User { get; } = user;
    }
}
