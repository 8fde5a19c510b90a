// Stand-ins for two other platform services the stock-in code calls, which can't be had here: the MQ producer
// (IMQProducer; keeps, Published, and logs every message it is asked to publish) and the warehouse authenticator
// (IWarehouseAuthenticator; the projects a caller may read: the caller's own project plus those granted through Grant,
// from platform-data.json's "projectGrants" or a test).
using System.Collections.Concurrent;
using Furion.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace RenneVik.CAP.Abstraction
{
    /// <summary>消息队列生产者（平台服务）</summary>
    public interface IMQProducer
    {
        void Publish(string channel, object message, string callbackName = null);
    }

    /// <summary>Stand-in for the platform MQ producer: keeps and logs every message it is asked to publish.</summary>
    public class MQProducer(ILogger<MQProducer> logger) : IMQProducer, ISingleton
    {
        public ConcurrentQueue<(string Channel, object Message)> Published { get; } = new();

        public void Publish(string channel, object message, string callbackName = null)
        {
            Published.Enqueue((channel, message));
            logger.LogInformation("MQ message on {Channel}: {Message}", channel, JsonConvert.SerializeObject(message));
        }
    }
}

namespace RenneVik.Project.Integration.Authenticate
{
    /// <summary>仓库数据权限：调用者可看的项目</summary>
    public interface IWarehouseAuthenticator
    {
        Task<List<long>> GetAllProjectIdAsync();
    }

    /// <summary>Stand-in for the warehouse authenticator: the caller's own project (X-Project-Id, 0 when absent) plus the
    /// projects granted to the caller through Grant.</summary>
    public class WarehouseAuthenticator : IWarehouseAuthenticator, ISingleton
    {
        private readonly ConcurrentDictionary<long, ConcurrentDictionary<long, bool>> _grants = new();

        /// <summary>Lets a user read the warehouse data of these projects.</summary>
        public void Grant(long userId, params long[] projectIds)
        {
            var set = _grants.GetOrAdd(userId, _ => new());
            foreach (var id in projectIds) set[id] = true;
        }

        public Task<List<long>> GetAllProjectIdAsync()
        {
            var user = App.User;
            var ids = new List<long> { user.ProjectId };
            if (_grants.TryGetValue(user.UserId, out var granted)) ids.AddRange(granted.Keys);
            return Task.FromResult(ids.Distinct().ToList());
        }
    }
}
