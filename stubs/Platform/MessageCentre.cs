// Stand-in for the platform's message centre (its in-app notices, not rebuilt here): the notice request and enums the
// stock-out code sends, and a client that keeps (Sent) and logs every notice it is given. MessageService.SendMessageAsync
// hands the notices to it.
using System.Collections.Concurrent;
using Furion.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace RenneVik.Enums
{
    /// <summary>消息类型</summary>
    public enum MessageEnum
    {
        [Description("库存变更通知")] 库存变更通知 = 1, // value guessed
    }

    /// <summary>消息所属区域</summary>
    public enum MessageNoticeArea
    {
        [Description("库存管理")] 库存管理 = 1, // value guessed
    }

    /// <summary>消息区域内的分类</summary>
    public enum MessageNoticeAreaTypeEnum
    {
        [Description("已审批")] 已审批 = 1, // value guessed
    }
}

namespace RenneVik
{
    /// <summary>消息内容模板编号</summary>
    public static class JsonConsts
    {
        /// <summary>库存变更通知的内容模板</summary>
        public const string WC_B_003 = "WC_B_003";
    }
}

namespace RenneVik.Request
{
    /// <summary>站内消息</summary>
    public class AddMessageRequest
    {
        public MessageEnum Type { get; set; }
        public MessageNoticeArea NoticeArea { get; set; }
        public MessageNoticeAreaTypeEnum NoticeAreaType { get; set; }
        public int AreaBusinessId { get; set; }
        /// <summary>消息数据（如物料 id 与变更数量）</summary>
        public object Datas { get; set; }
        public string Title { get; set; }
        /// <summary>内容或内容模板编号</summary>
        public string Content { get; set; }
        public long ProjectId { get; set; }
        public long SendUserId { get; set; }
        public DateTime SendTime { get; set; }
    }
}

namespace RenneVik.Message.Client
{
    using RenneVik.Request;

    /// <summary>消息中心</summary>
    public interface IMessageCentreClient
    {
        Task<bool> AddAsync(AddMessageRequest request, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in for the message centre: keeps and logs what it is asked to send.</summary>
    public class MessageCentreClient(ILogger<MessageCentreClient> logger) : IMessageCentreClient, ISingleton
    {
        public ConcurrentQueue<AddMessageRequest> Sent { get; } = new();

        public Task<bool> AddAsync(AddMessageRequest request, CancellationToken cancellationToken = default)
        {
            Sent.Enqueue(request);
            logger.LogInformation("Message-centre notice {Type} to project {ProjectId}: {Title} {Content} {Datas}", request.Type, request.ProjectId, request.Title, request.Content, JsonConvert.SerializeObject(request.Datas));
            return Task.FromResult(true);
        }
    }
}
