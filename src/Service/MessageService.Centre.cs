/*
 * Fills in the message's project, sender and send time from the current user and the clock when
 * the caller left them unset, then passes the request to the message-centre client.
 */
using RenneVik.Message.Client;

namespace RenneVik.Warehouse.Service;

public partial class MessageService
{
    /// <summary>发送站内消息（消息中心）：补上项目、发送人与时间</summary>
    [NonAction]
    public Task<bool> SendMessageAsync(AddMessageRequest request, CancellationToken cancellationToken = default)
    {
        if (request.ProjectId <= 0) request.ProjectId = User.ProjectId;
        if (request.SendUserId <= 0) request.SendUserId = User.UserId;
        if (request.SendTime == default) request.SendTime = DateTime.Now;
        return _provider.GetRequiredService<IMessageCentreClient>().AddAsync(request, cancellationToken);
    }
}
