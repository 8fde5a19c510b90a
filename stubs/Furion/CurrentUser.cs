// Stand-in for Furion (outside code not served here) AND for sign-in: sign-in is another platform service that is not
// rebuilt, so the caller is read from request headers instead of a token. Header values may be percent-encoded UTF-8.
// Headers: X-User-Id, X-User-Name, X-Project-Id, X-Project-Name, X-Team-Id, X-Team-Name, X-Role, X-Department-Id,
// X-Department-Name, X-Device-Id, X-Owner-Id, X-Corp-Id, X-Person-Id, X-CBP-Task-Id. No header (or no request): anonymous, id 0.
using Microsoft.AspNetCore.Http;

namespace Furion;

/// <summary>The caller of the current request, from the X-* headers.</summary>
public sealed class CurrentUser
{
    public const string UserIdHeader = "X-User-Id", UserNameHeader = "X-User-Name", ProjectIdHeader = "X-Project-Id",
        ProjectNameHeader = "X-Project-Name", TeamIdHeader = "X-Team-Id", TeamNameHeader = "X-Team-Name", RoleHeader = "X-Role",
        DepartmentIdHeader = "X-Department-Id", DepartmentNameHeader = "X-Department-Name", DeviceIdHeader = "X-Device-Id",
        OwnerIdHeader = "X-Owner-Id", CorpIdHeader = "X-Corp-Id", PersonIdHeader = "X-Person-Id", CBPTaskIdHeader = "X-CBP-Task-Id";

    /// <summary>An anonymous caller: ids 0, empty strings.</summary>
    public static readonly CurrentUser Anonymous = new(null);

    public CurrentUser(HttpContext context)
    {
        var h = context?.Request.Headers;
        string S(string name)
        {
            var v = h?[name].ToString();
            return string.IsNullOrEmpty(v) ? "" : Uri.UnescapeDataString(v.Trim());
        }
        long L(string name) => long.TryParse(S(name), out var v) ? v : 0;
        UserId = L(UserIdHeader); UserName = S(UserNameHeader);
        ProjectId = L(ProjectIdHeader); ProjectName = S(ProjectNameHeader);
        TeamId = L(TeamIdHeader); TeamName = S(TeamNameHeader);
        Role = S(RoleHeader);
        DepartmentId = L(DepartmentIdHeader); DepartmentName = S(DepartmentNameHeader);
        DeviceId = S(DeviceIdHeader);
        OwnerId = L(OwnerIdHeader); CorpId = L(CorpIdHeader); PersonId = L(PersonIdHeader); CBPTaskId = L(CBPTaskIdHeader);
    }

    /// <summary>The caller of the current request (cached per request), else <see cref="Anonymous"/>.</summary>
    public static CurrentUser Current
    {
        get
        {
            var context = App.HttpContext;
            if (context == null) return Anonymous;
            if (context.Items[typeof(CurrentUser)] is not CurrentUser user)
                context.Items[typeof(CurrentUser)] = user = new CurrentUser(context);
            return user;
        }
    }

    public long UserId { get; }
    public string UserName { get; }
    /// <summary>Same as <see cref="UserName"/>.</summary>
    public string RealName => UserName;
    public long ProjectId { get; }
    public string ProjectName { get; }
    public long TeamId { get; }
    public string TeamName { get; }
    public string Role { get; }
    public long DepartmentId { get; }
    public string DepartmentName { get; }
    public string DeviceId { get; }
    public long OwnerId { get; }
    public long CorpId { get; }
    public long PersonId { get; }
    public long CBPTaskId { get; }

    /// <summary>A claim by type: the team-name claim (".../teamname") gives TeamName; others give default.</summary>
    public T GetValue<T>(string claimType)
    {
        if (claimType != null && claimType.EndsWith("/teamname", StringComparison.OrdinalIgnoreCase))
            return TeamName is T t ? t : (T)Convert.ChangeType(TeamName, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        return default;
    }
}
