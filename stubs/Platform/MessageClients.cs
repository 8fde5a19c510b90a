// Stand-ins for other platform services that can't be had here: the notification centre (INotificationClient) and
// the sign-in service's user directory (IAuthClient). The notification stand-in keeps every notification it is given
// (Sent) and logs one line for each; the directory answers the users granted a menu or permission through Grant
// (platform-data.json's "grants", or a test).
using System.Collections.Concurrent;
using Furion.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace RenneVik.Message.Request
{
    /// <summary>按模板发送的通知</summary>
    public class SendTypeNotificationRequest
    {
        public int Type { get; set; }
        public IDictionary<string, string> Params { get; set; } = new Dictionary<string, string>();
        public IDictionary<string, string> Query { get; set; } = new Dictionary<string, string>();
        public long UserId { get; set; }
        public long ProjectId { get; set; }
        public DateTime SendDate { get; set; }
        public long CorpId { get; set; }
        public long OwnerId { get; set; }
    }
}

namespace RenneVik.Message.Client
{
    using RenneVik.Message.Request;

    /// <summary>通知中心</summary>
    public interface INotificationClient
    {
        Task SendAsync(SendTypeNotificationRequest request, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in for the notification centre: keeps and logs what it is asked to send.</summary>
    public class NotificationClient(ILogger<NotificationClient> logger) : INotificationClient, ISingleton
    {
        public ConcurrentQueue<SendTypeNotificationRequest> Sent { get; } = new();

        public Task SendAsync(SendTypeNotificationRequest request, CancellationToken cancellationToken = default)
        {
            Sent.Enqueue(request);
            logger.LogInformation("Notification {Type} to user {UserId}: {Params}", request.Type, request.UserId, JsonConvert.SerializeObject(request.Params));
            return Task.CompletedTask;
        }
    }
}

namespace RenneVik.Authentification.Client
{
    /// <summary>用户</summary>
    public class UserItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>用户目录：按菜单或权限找用户</summary>
    public interface IAuthClient
    {
        Task<IEnumerable<UserItem>> GetUsersWithMenusAsync(long[] menuIds, int type = 0, CancellationToken cancellationToken = default);
        Task<IEnumerable<UserItem>> GetUsersWithPermissionsAsync(string[] permissions, int type = 0, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in for the user directory: answers the users granted a menu or permission through Grant.</summary>
    public class AuthClient : IAuthClient, ISingleton
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<long, UserItem>> _grants = new();

        /// <summary>Grants a menu id or permission (as text) to a user.</summary>
        public void Grant(string menuOrPermission, long userId, string name) =>
            _grants.GetOrAdd(menuOrPermission, _ => new())[userId] = new UserItem { Id = userId, Name = name };

        private IEnumerable<UserItem> Users(IEnumerable<string> keys) =>
            keys.SelectMany(k => _grants.TryGetValue(k, out var users) ? users.Values : []).DistinctBy(u => u.Id).ToList();

        public Task<IEnumerable<UserItem>> GetUsersWithMenusAsync(long[] menuIds, int type = 0, CancellationToken cancellationToken = default) =>
            Task.FromResult(Users((menuIds ?? []).Select(m => m.ToString())));

        public Task<IEnumerable<UserItem>> GetUsersWithPermissionsAsync(string[] permissions, int type = 0, CancellationToken cancellationToken = default) =>
            Task.FromResult(Users(permissions ?? []));
    }
}
