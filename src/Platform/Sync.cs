/*
 * Carries cross-service sync messages over CAP. A SyncRequest<T> envelope names the sender's
 * record, its table and the topic to answer on, and the handler reports the outcome as a
 * SyncResult. MessageCenter publishes that result to the requested topic. BaseCapSubscribe gives
 * each incoming message its own DI scope, so scoped services resolved for one message are disposed
 * once its handler finishes.
 */
using DotNetCore.CAP;
using Furion;
using RenneVik.Enums;

namespace RenneVik.Enums
{
    /// <summary>同步状态；各成功写法为同一值</summary>
    public enum SyncStatus
    {
        Fail = 0,
        Success = 1,
        /// <summary>
        /// All these aliases equal 1, so any of them compares equal to Success, and Fail is the
        /// only named member with 0.
        /// </summary>
        Synchronized = Success,
        SUCCESS = Success,
        OK = Success,
        Complete = Success,
        Sync = Success,
        成功 = Success,
    }
}

namespace RenneVik.Request
{
    /// <summary>跨服务数据同步信封</summary>
    public class SyncRequest<T>
    {
        /// <summary>发起方记录 id</summary>
        public long Id { get; set; }

        /// <summary>发起方表名</summary>
        public string TableName { get; set; }

        /// <summary>本服务的记录 id（0 表示尚无）</summary>
        public long BusinessId { get; set; }

        /// <summary>是否为删除</summary>
        public bool IsDeleted { get; set; }

        /// <summary>回传结果的主题</summary>
        public string ResultEventId { get; set; }

        public T Data { get; set; }
    }
}

namespace RenneVik
{
    /// <summary>同步结果</summary>
    public class SyncResult
    {
        public string TableName { get; set; }
        public long Id { get; set; }
        public long BusinessId { get; set; }
        public SyncStatus SyncStatus { get; set; }

        /// <summary>
        /// Both factories echo the sender's table name and record id along with the local
        /// BusinessId, so the requester can match the reply to its record. They differ only in
        /// SyncStatus.
        /// </summary>
        public static SyncResult Success(string tableName, long id, long businessId) =>
            new() { TableName = tableName, Id = id, BusinessId = businessId, SyncStatus = SyncStatus.Success };

        public static SyncResult Fail(string tableName, long id, long businessId) =>
            new() { TableName = tableName, Id = id, BusinessId = businessId, SyncStatus = SyncStatus.Fail };
    }
}

namespace RenneVik.CAP
{
    /// <summary>消息中心：把同步结果发回请求指定的主题</summary>
    public static class MessageCenter
    {
        public static async Task<bool> PublishSyncResultAsync(string resultEventId, SyncResult result, CancellationToken cancellationToken = default)
        {
            // The publisher is resolved from App on each call because the class is static. A
            // failed publish throws, and true is returned only after the publish completes.
            var publisher = App.GetRequiredService<ICapPublisher>();
            await publisher.PublishAsync(resultEventId, result, cancellationToken: cancellationToken).ConfigureAwait(false);
            return true;
        }
    }

    /// <summary>
    /// 订阅基类：每条消息开一个作用域，从中取出 TService 交给处理方法
    /// </summary>
    public abstract class BaseCapSubscribe<TService> : ICapSubscribe where TService : notnull
    {
        private readonly IServiceScopeFactory _scopeFactory;

        protected BaseCapSubscribe(IServiceScopeFactory scopeFactory) => _scopeFactory = scopeFactory;

        protected async Task ExecuteAsync(Func<TService, Task> action)
        {
            // Disposals unwind in reverse order. The App.UseScope handle is released first, then
            // the scope along with every scoped service resolved for this message.
            await using var scope = _scopeFactory.CreateAsyncScope();
            using var _ = App.UseScope(scope.ServiceProvider);
            await action(scope.ServiceProvider.GetRequiredService<TService>()).ConfigureAwait(false);
        }
    }
}
