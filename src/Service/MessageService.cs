/*
 * Sends typed in-app notifications for warehouse workflows: inbound records, material take
 * requests and their audits, purchase plans and purchase orders. Each public method follows the
 * same path. It checks the request, loads the records by id and picks the recipients. Recipients
 * come from the record's creator, from users the auth client returns for given menus or
 * permissions, or from configured auditors chosen by sequence. It then builds a
 * SendTypeNotificationRequest holding a type code, template Params, a Query with the record id,
 * the recipient and the project, and awaits the notification client once per recipient. Error
 * handling differs by method: some turn failures into false, while others let exceptions propagate
 * and return true when there is nothing to send.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Furion;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SqlSugar;
using RenneVik.Authentification.Client;
using RenneVik.Core;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Message.Client;
using RenneVik.Message.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;
public partial class MessageService : BaseService,IMessageService
{
    /// <summary>
    /// Root provider passed to the base class and used to resolve repositories, the auth client and
    /// the auditor service on each call rather than at construction.
    /// </summary>
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Every notification in this class goes out through this client, one awaited SendAsync per
    /// recipient.
    /// </summary>
    private readonly INotificationClient _client;
    private readonly ILogger _logger;
    /// <summary>
    /// Read only by the take-audit-passed overload, to get the permission codes whose holders
    /// receive outbound-counting notices.
    /// </summary>
    private readonly IConfiguration _configuration;

    public MessageService(IServiceProvider provider, INotificationClient client, ILogger<MessageService> logger, IConfiguration configuration) : base(provider)
    {
        _provider = provider;
        _client = client;
        _logger = logger;
        _configuration = configuration;
    }
    /// <summary>
    /// 发送入库记录消息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送入库记录消息")]
    [NonAction]
    public async Task<bool> SendAsync(SendInRecordMessageRequest request, CancellationToken cancellationToken = default)
    {
        // Validation, the apply lookup and error handling all live in SendMsgAsync; this overload
        // only supplies its type code.
        return await SendMsgAsync(request, 3006001, cancellationToken);
    }
    /// <summary>
    /// 出库申领待登记通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<bool> SendMsgOutAsync(SendInRecordMessageRequest request, CancellationToken cancellationToken = default)
    {
        // Same path as the inbound-record overload above, differing only in the type code handed
        // to SendMsgAsync.
        return await SendMsgAsync(request, 5005, cancellationToken);
    }

    /// <summary>
    /// 项目经理出库审核完，拒绝，发送通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("项目经理出库审核完，拒绝，发送通知")]
    [NonAction]
    public async Task<bool> SendMsg4TakeAuditRejectedAsync(SendRejectedMessageRequest request, CancellationToken cancellationToken = default)
    {
        // Here a bad request gives false rather than true, so the caller can tell a rejected
        // request from one with nothing to send; a non-positive ProjectId rejects the call even
        // though each message takes its project from the loaded apply.
        if (request == null || request.Ids.IsEmpty() || request.ProjectId <= 0)
        {
            return false;
        }
        try {
            // Ids are treated as apply ids; when none of them load, the call counts as success
            // with nothing sent.
            var applyList=await GetAppliesAsync(request.Ids, cancellationToken).ConfigureAwait(false);
            if (applyList.IsEmpty()) {
                return true;
            }
            // Sends are awaited one after another, so an exception partway stops the loop after
            // earlier recipients were notified, and the catch below then reports false.
            SendTypeNotificationRequest? _messageRequest = null;
            foreach (var item in applyList)
            {
                if (item == null || item.Id <= 0) {
                    continue;
                }
                // One message per apply, addressed to its creator with the auditor's name and
                // reason; MaterialName is built as name followed by the code in parentheses, so
                // material "Cement" with code "C01" gives "Cement(C01)".
                _messageRequest = new SendTypeNotificationRequest
                {
                    Type = 5006,
                    Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Name",item.CreateUserName},
                        {"MaterialName",$"{item.MaterialName}({item.Code})"},
                        {"AuditName",request.AuditName},
                        {"Reason",request.Reason}
                    },
                    Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Id",$"{item.Id}"}
                    },
                    UserId = item.CreateUserId,
                    ProjectId = item.ProjectId,
                    SendDate = DateTime.Now
                };
                await _client.SendAsync(_messageRequest, cancellationToken).ConfigureAwait(false);
            }
            return true;
        }
        catch (OperationCanceledException) {
            throw;
        }
        catch {
            return false;
        }
    }
    /// <summary>
    /// 发送采购需求给采购计划编制人通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送采购需求给采购计划编制人通知")]
    [NonAction]
    public async Task<bool> SendPurchasePlanAsync(SendPurchasePlanRequest request, CancellationToken cancellationToken = default)
    {
        // An empty or null requisition list is treated as success, returning true without
        // contacting the auth client.
        if (request == null || request.Requisitions.IsEmpty())
        {
            return true;
        }
        var planner = _provider.GetRequiredService<IAuthClient>();
        // Recipients are the users the auth client returns for this single menu id; with none,
        // nothing is sent and the result is still true.
        var users = await planner.GetUsersWithMenusAsync([2010969258883883009], 0, cancellationToken).ConfigureAwait(false);
        if (users.IsEmpty())
        {
            return true;
        }
        // Every requisition is sent to every valid user, so 3 requisitions and 4 users give 12
        // notifications; exceptions from the client are not caught here.
        foreach (var item in request.Requisitions)
        {
            if (item == null)
            {
                continue;
            }
            foreach (var user in users)
            {
                if (user == null || user.Id <= 0)
                {
                    continue;
                }

               await _client.SendAsync(new SendTypeNotificationRequest
                {
                    Type = 6001,
                    Params = new Dictionary<string, string>
                    {
                        {"Name",user.Name},
                        {"MaterialName",$"{item.MaterialName}({item.MaterialCode})"}
                    },
                    Query = new Dictionary<string, string>
                    {
                        {"Id",$"{item.Id}"}
                    },
                    UserId = user.Id,
                    ProjectId = request.ProjectId,
                    SendDate = DateTime.Now
                }, cancellationToken).ConfigureAwait(false);
            }
        }
        return true;
    }
    /// <summary>
    /// 发送采购计划审核通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送采购计划审核通知")]
    [NonAction]
    public async Task<bool> SendPurchasePlanAuditAsync(SendAuditMessageRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null || request.Ids.IsEmpty())
        {
            return true;
        }
        // Ids are purchase plan ids; each loaded plan is announced to the next auditor stage.
        var purchasePlans = await GetPurchasePlansAsync(request.Ids, cancellationToken).ConfigureAwait(false);
        
        IDictionary<string, string> _params;
        foreach (var item in purchasePlans)
        {
            if (item == null)
            {
                continue;
            }
            // 获取下一个审核人
            var auditors = await GetAuditorsBySequenceAsync((int)SubjectType.PurchaseBatch,request.Sequence, cancellationToken).ConfigureAwait(false);
            if (auditors.IsEmpty())
            {
                continue;
            }
            foreach (var auditor in auditors)
            {
                if (auditor == null || auditor.Id <= 0)
                {
                    continue;
                }
                // 跳过当前审核人
                if (request.AuditId > 0 && request.AuditId == auditor.Id)
                {
                    continue;
                }
                // A fresh dictionary is built per auditor because AuditName is added only
                // conditionally; with a blank AuditName the template receives just Name and
                // BatchNo.
                _params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "Name", auditor.Name },
                    {"BatchNo",item.BatchNo}
                };
                // Whitespace-only or null auditor names are left out rather than sent as empty
                // values.
                if (!string.IsNullOrWhiteSpace(request.AuditName))
                {
                    _params.Add("AuditName", request.AuditName);
                }
                // The message links to the plan through a lowercase "id" query key and is filed
                // under the plan's own project.
                await _client.SendAsync(new SendTypeNotificationRequest
                {
                    Type = 6006,
                    Params =_params,
                    Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "id", $"{item.Id}" }
                    },
                    UserId = auditor.Id,
                    ProjectId = item.ProjectId,
                    SendDate = DateTime.Now
                }, cancellationToken).ConfigureAwait(false);

            }
        }
        return true;
    }
    /// <summary>
    /// 发送采购计划未通过给计划编制人通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送采购计划未通过给计划编制人通知")]
    [NonAction]
    public async Task<bool> SendPurchasePlanRejectAsync(SendRejectedMessageRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null || request.Ids.IsEmpty()) {
            return true;
        }
        // Ids are purchase plan ids; each rejected plan notifies its creator.
        var purchasePlans = await GetPurchasePlansAsync(request.Ids, cancellationToken).ConfigureAwait(false);
        if (purchasePlans.IsEmpty()) {
            return true;
        }
        SendTypeNotificationRequest? messageRequest = null;
        foreach (var item in purchasePlans)
        {
            if (item == null)
            {
                continue;
            }
            // Name, BatchNo, AuditName and Reason all go into the template, and the plan's creator
            // is the recipient.
            messageRequest = new SendTypeNotificationRequest
            {
                Type = 6002,
                Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Name",item.CreateUserName},
                    {"BatchNo",item.BatchNo},
                    {"AuditName",request.AuditName},
                    {"Reason",request.Reason}
                },
                Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Id",$"{item.Id}"}
                },
                UserId = item.CreateUserId,
                ProjectId = item.ProjectId,
                SendDate = DateTime.Now
            };
            await _client.SendAsync(messageRequest, cancellationToken).ConfigureAwait(false);
        }
        return true;
    }
    /// <summary>
    /// 发送采购计划审批通过通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送采购计划审批通过通知")]
    [NonAction]
    public async Task<bool> SendPurchasePlanApprovedAsync(SendAuditMessageRequest request, CancellationToken cancellationToken = default) {
        if (request == null || request.Ids.IsEmpty())
        {
            return true;
        }
        var purchasePlans = await GetPurchasePlansAsync(request.Ids, cancellationToken).ConfigureAwait(false);
        if (purchasePlans.IsEmpty())
        {
            return true;
        }
        // Purchase-group users are fetched before the loop; if none come back, the method returns
        // true before any message is sent, including the planner's.
        var authClient = _provider.GetRequiredService<IAuthClient>();
        var users = await authClient.GetUsersWithMenusAsync([2010970500297203713], 0, cancellationToken).ConfigureAwait(false);
        if (users.IsEmpty())
        {
            return true;
        }
        foreach (var item in purchasePlans)
        {
            if (item == null)
            {
                continue;
            }
            // The planner is notified only when the plan records a positive creator id.
            if (item.CreateUserId > 0) {
                //通知计划员
                await _client.SendAsync(new SendTypeNotificationRequest
                {
                    Type = 6003,
                    Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Name",item.CreateUserName},
                        {"BatchNo",item.BatchNo},
                        {"AuditName",request.AuditName}
                    },
                    Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Id",$"{item.Id}"}
                    },
                    UserId = item.CreateUserId,
                    ProjectId = item.ProjectId,
                    SendDate = DateTime.Now
                }, cancellationToken).ConfigureAwait(false);
            }
            foreach (var user in users) {
                // Skipping the planner here keeps a planner who is also in the purchase group down
                // to one message: planner 7 with group {7, 9} gives 7 the planner message and 9
                // the group message.
                if (user == null || user.Id <= 0 || user.Id == item.CreateUserId) {
                    continue;
                }
                //通知采购组
                await _client.SendAsync(new SendTypeNotificationRequest
                {
                    Type = 6003,
                    Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Name",user.Name},
                        {"BatchNo",item.BatchNo},
                        {"AuditName",request.AuditName}
                    },
                    Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Id",$"{item.Id}"}
                    },
                    UserId = user.Id,
                    ProjectId = item.ProjectId,
                    SendDate = DateTime.Now
                }, cancellationToken).ConfigureAwait(false);
            }
        }
        return true;
    }
    /// <summary>
    /// 发送采购订单审核通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送采购订单审核通知")]
    [NonAction]
    public async Task<bool> SendPurchaseOrderAuditAsync(SendAuditMessageRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null || request.Ids.IsEmpty())
        {
            return true;
        }
        // Ids are purchase order ids; the auditor lookup below uses the purchase-order scene at
        // request.Sequence, which is the same for every order, so each order notifies the same
        // stage.
        var purchaseOrders = await GetPurchaseOrdersAsync(request.Ids, cancellationToken).ConfigureAwait(false);
        IDictionary<string, string> _params;
        foreach (var item in purchaseOrders)
        {
            if (item == null)
            {
                continue;
            }
            // 获取下一个审核人
            var auditors = await GetAuditorsBySequenceAsync((int)SubjectType.采购订单,request.Sequence, cancellationToken).ConfigureAwait(false);
            if (auditors.IsEmpty())
            {
                continue;
            }
            foreach (var auditor in auditors)
            {
                if (auditor == null || auditor.Id <= 0)
                {
                    continue;
                }
                // 跳过当前审核人
                if (request.AuditId > 0 && request.AuditId == auditor.Id)
                {
                    continue;
                }
                // Built per auditor so the optional AuditName entry is added only when the request
                // carries a non-blank auditor name.
                _params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "Name", auditor.Name },
                    {"OrderNo",item.OrderNo}
                };
                if (!string.IsNullOrWhiteSpace(request.AuditName))
                {
                    _params.Add("AuditName", request.AuditName);
                }
                await _client.SendAsync(new SendTypeNotificationRequest
                {
                    Type = 6007,
                    Params = _params,
                    Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "id", $"{item.Id}" }
                    },
                    UserId = auditor.Id,
                    ProjectId = item.ProjectId,
                    SendDate = DateTime.Now
                }, cancellationToken).ConfigureAwait(false);

            }
        }
        return true;
    }
    /// <summary>
    /// 发送采购订单未通过给发起采购单的人通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送采购订单未通过给发起采购单的人通知")]
    [NonAction]
    public async Task<bool> SendPurchaseOrderRejectAsync(SendRejectedMessageRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null || request.Ids.IsEmpty())
        {
            return true;
        }
        // Ids are purchase order ids; each rejected order notifies the user recorded in its
        // CreateBy field.
        var purchaseOrders = await GetPurchaseOrdersAsync(request.Ids, cancellationToken).ConfigureAwait(false);
        if (purchaseOrders.IsEmpty())
        {
            return true;
        }
        SendTypeNotificationRequest? messageRequest;
        foreach (var item in purchaseOrders)
        {
            if (item == null)
            {
                continue;
            }
            // Params include the auditor's name and the rejection reason; the recipient comes from
            // CreateBy rather than a creator-user-id field.
            messageRequest = new SendTypeNotificationRequest
            {
                Type = 6005,
                Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Name",item.CreateUserName},
                    {"OrderNo",item.OrderNo},
                    {"AuditName",request.AuditName},
                    {"Reason",request.Reason}
                },
                Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Id",$"{item.Id}"}
                },
                UserId = item.CreateBy,
                ProjectId = item.ProjectId,
                SendDate = DateTime.Now
            };
            await _client.SendAsync(messageRequest, cancellationToken).ConfigureAwait(false);
        }
        return true;
    }
    /// <summary>
    /// 发送采购订单审批通过给申领人通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送采购订单审批通过给申领人通知")]
    [NonAction]
    public async Task<bool> SendPurchaseOrderApprovedAsync(SendAuditMessageRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null || request.Ids.IsEmpty())
        {
            return true;
        }
        // Despite the variable name, the ids are loaded as applies, so each notice goes to the
        // person who raised the apply, with the apply's material name and code.
        var purchaseOrders = await GetAppliesAsync(request.Ids, cancellationToken).ConfigureAwait(false);
        if (purchaseOrders.IsEmpty())
        {
            return true;
        }
        foreach (var item in purchaseOrders) {
            // Applies without a positive creator id have nobody to notify and are skipped.
            if (item == null || item.CreateUserId <= 0) {
                continue;
            }
            await _client.SendAsync(new SendTypeNotificationRequest
            {
                Type = 6004,
                Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Name",item.CreateUserName},
                    {"MaterialName", $"{item.MaterialName}({item.Code})"}
                },
                Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Id",$"{item.Id}"}
                },
                UserId = item.CreateUserId,
                ProjectId = item.ProjectId,
                SendDate = DateTime.Now
            }, cancellationToken).ConfigureAwait(false);
        }
        return true;
    }
    /// <summary>
    /// 发送采购深化通知
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送采购深化通知")]
    [NonAction]
    public async Task<bool> SendMsg4purchaseDeepenAsync(IEnumerable<ValueText<long,long>> request,CancellationToken cancellationToken=default) {

        // Uses the buyer auditor with sequence 1; if none is configured, GetBuyerAuditorAsync
        // throws and the exception reaches the caller.
        BuyerAuditor _buyerAuditor = await GetBuyerAuditorAsync(1, cancellationToken);
        // PersonId is a string; if it does not parse, _userId stays 0 and the messages are still
        // sent with UserId 0.
        _=long.TryParse(_buyerAuditor.PersonId,out long _userId);
        // The link base is the current HTTP request's Referer header, so this needs an active
        // request; the relative path is appended with no separator added, so the Referer must end
        // with a slash for the link to form correctly.
        string _url = App.HttpContext.Request.Headers["Referer"].ToString();

        // In each pair, Value is the purchase id placed in the link's id parameter and Text is the
        // project id; every item goes to the same buyer.
        foreach (var item in request) {
            //通知采购员采购深化

            await _client.SendAsync(new SendTypeNotificationRequest
            {
                Type = 3001001,
                Params = new Dictionary<string, string>
                {
                    {"Name",_buyerAuditor.PersonName},
                    {"Url",$"{_url}warehouse/purchaseList/purchaseDeepen?id={item.Value}"}
                },
                UserId = _userId,
                ProjectId = item.Text,
                SendDate = DateTime.Now
            }, cancellationToken).ConfigureAwait(false);
        }
        return true;
    }
    /// <summary>
    /// 发送发起提料通知
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送发起提料通知")]
    [NonAction]
    public async Task<bool> SendMsg4TakeMaterialAsync(long id, CancellationToken cancellationToken=default)
    {
        var client = _provider.GetRequiredService<IAuthClient>();
        // Recipients are the users the auth client returns for either of these two menu ids.
        var users = await client.GetUsersWithMenusAsync([1929360403882876929, 1929373912867840001], 0, cancellationToken).ConfigureAwait(false);
        if (users.IsEmpty()) {
            return true;
        }
        // A single apply loaded by id; when it does not exist, nothing is sent and the result is
        // true.
        var applyList= await GetApplyAsync(id, cancellationToken).ConfigureAwait(false);
        if (applyList.IsEmpty()) {
            return true;
        }
        foreach (var item in users) {
            // The apply's creator is skipped so they are not notified of their own take request.
            if (item.Id == applyList.CreateUserId.ToLong())
            {
                continue;
            }
            //通知采购员
            await _client.SendAsync(new SendTypeNotificationRequest
            {
                Type = 5002,
                Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Name",applyList.CreateUserName},
                    {"MaterialName",$"{applyList.MaterialName}({applyList.Code})"},
                    { "TakeName", applyList.CreateUserName }
                },
                Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"id",$"{id}"}
                },
                UserId = item.Id,
                ProjectId = applyList.ProjectId,
                SendDate = DateTime.Now
            }, cancellationToken).ConfigureAwait(false);

        }
        return true;
    }
    /// <summary>
    /// 发送领用审核通知（申领ID与审核顺序一一配对）
    /// </summary>
    /// <param name="request">键=申领ID，值=审核顺序</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送领用审核通知")]
    [NonAction]
    public async Task<bool> SendMsg4TakeAuditAsync(IDictionary<long, int> request, CancellationToken cancellationToken = default)
    {
        // Keys are apply ids and values are the audit sequence each should move to; non-positive
        // keys are dropped before the lookup. For example, {12: 1, 15: 2} loads applies 12 and 15.
        var ids = request.Where(i => i.Key > 0).Select(i => i.Key).Distinct().ToArray();
        var applies = await GetAppliesAsync(ids, cancellationToken).ConfigureAwait(false);
        foreach (var item in applies)
        {
            if (item == null)
            {
                continue;
            }
            //通知审核人采购组
            var auditors = await GetAuditorsBySequenceAsync((int)SubjectType.Apply, request[item.Id], cancellationToken).ConfigureAwait(false);
            if (auditors.IsEmpty())
            {
                continue;
            }
            foreach (var user in auditors)
            {
                await _client.SendAsync(new SendTypeNotificationRequest
                {
                    Type = 5003,
                    Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Name",user.Name},
                        {"MaterialName",$"{item.MaterialName}({item.Code})"},
                        {"TakeName",item.CreateUserName}
                    },
                    Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"id",$"{item.Id}"}
                    },
                    UserId = user.Id,
                    ProjectId = item.ProjectId,
                    SendDate = DateTime.Now
                }, cancellationToken).ConfigureAwait(false);
            }
        }
        return true;
    }

    /// <summary>
    /// 发送拒绝申领
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发送拒绝申领")]
    [NonAction]
    public async Task<bool> SendAsync(SendTakeAuditRejectedRequest request, CancellationToken cancellationToken = default) {
        // Returns false for a non-positive apply id, a missing apply or one without a creator, and
        // for any exception.
        var applyId = request.ApplyId;
        if (applyId<=0)
        {
            return false;
        }
        try {
            var apply = await GetApplyAsync(request.ApplyId, cancellationToken).ConfigureAwait(false);
            // The rejection goes to the apply's creator, so without a positive creator id there is
            // no recipient.
            if (apply == null || apply.CreateUserId<=0) {
                return false;
            }
            // ReviewerName comes from the request's sender name, and the apply id is echoed in the
            // Query.
            var _messageRequest = new SendTypeNotificationRequest
            {
                Type = 3007002,
                Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Name",apply.CreateUserName},
                    {"MaterialNameCode",$"{apply.MaterialName}({apply.Code})"},
                    {"ReviewerName",request.SendUserName}
                },
                Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Id",$"{applyId}"}
                },
                UserId = apply.CreateUserId.ToLong(),
                ProjectId = apply.ProjectId.ToLong(),
                SendDate = DateTime.Now
            };
            await _client.SendAsync(_messageRequest, cancellationToken).ConfigureAwait(false);
            return true;
        }
        catch {
            return false;
        }
    }

    /// <summary>
    /// 通过申领后给库管员(出库清点)发送通知消息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("通过申领后给库管员(出库清点)发送通知消息")]
    [NonAction]
    public async Task<bool> SendAsync(SendTakeAuditPassedRequest request, CancellationToken cancellationToken = default)
    {
        var applyId = request.ApplyId;
        if (applyId <= 0)
        {
            return false;
        }
        try
        {
            // Recipients are the holders of the permission codes configured under
            // Permissions:OutboundCounting; a missing or empty section means nobody to notify,
            // reported as true.
            var permissions = _configuration.GetSection("Permissions:OutboundCounting").Get<string[]>();
            if (permissions.IsEmpty()) {
                return true;
            }
            // GetService returns null when no auth client is registered, and that case is also
            // treated as nothing to send.
            var authClient=_provider.GetService<IAuthClient>();
            if (authClient==null) {
                return true;
            }
            var users = await authClient.GetUsersWithPermissionsAsync(permissions,0, cancellationToken);
            if (users.IsEmpty())
            {
                return true;
            }
            // The apply is loaded only after recipients are known; a missing apply returns true
            // rather than false.
            var apply = await GetApplyAsync(request.ApplyId, cancellationToken).ConfigureAwait(false);
            if (apply == null) {
                return true;
            }
            // Each valid permission holder gets one message carrying the material and the taker's
            // name.
            foreach (var item in users)
            {
                if (item == null || item.Id <= 0)
                {
                    continue;
                }
                var _messageRequest = new SendTypeNotificationRequest
                {
                    Type = 5004,
                    Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Name",item.Name},
                        {"MaterialName",$"{apply.MaterialName}({apply.Code})"},
                        {"TakeName",apply.CreateUserName}
                    },
                    Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        {"Id",$"{applyId}"}
                    },
                    UserId = item.Id,
                    ProjectId = apply.ProjectId.ToLong(),
                    SendDate = DateTime.Now
                };
                await _client.SendAsync(_messageRequest, cancellationToken).ConfigureAwait(false);
            }
           
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 采购订单入库发送通知消息给申领人
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("采购订单入库发送通知消息给申领人")]
    [NonAction]
    public async Task<bool> SendPurchaseOrderStockInToTakerAsync(SendMessageRequest request, CancellationToken cancellationToken = default)
    {
        if (request.Ids.IsEmpty())
        {
            return true;
        }
        // Ids are apply ids; each stocked-in apply notifies its creator.
        var applies= await GetAppliesAsync(request.Ids, cancellationToken).ConfigureAwait(false);
        if (applies.IsEmpty()) {
            return true;
        }

        foreach (var item in applies)
        {
            if (item == null)
            {
                continue;
            }
            //入库通知
            await _client.SendAsync(new SendTypeNotificationRequest
            {
                Type = 5008,
                Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Name",item.CreateUserName},
                    {"MaterialName",$"{item.MaterialName}({item.Code})"}
                },
                Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    {"id",$"{item.Id}"}
                },
                UserId = item.CreateUserId,
                ProjectId = item.ProjectId ,
                SendDate = DateTime.Now
            }, cancellationToken).ConfigureAwait(false);
        }
        return true;
    }


    #region private
    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="typeCode"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> SendMsgAsync(SendInRecordMessageRequest request,int typeCode, CancellationToken cancellationToken=default)
    {
        // A null request or a non-positive ApplyId or ProjectId is rejected with false.
        if (request == null || request.ApplyId<=0 || request.ProjectId <= 0)
        {
            return false;
        }
        try {
            var apply =await GetApplyAsync(request.ApplyId,cancellationToken).ConfigureAwait(false);
            // A missing apply or one without a creator returns true here, so the caller sees no
            // error when there is nobody to notify.
            if (apply == null || apply.CreateUserId<=0) {
                return true;
            }
            // Both public overloads that delegate here share this template: the creator's name
            // plus material name and code, with the apply id in the Query.
            var _messageRequest = new SendTypeNotificationRequest
            {
                Type = typeCode,
                Params = new Dictionary<string, string>
                {
                    {"Name",apply.CreateUserName},
                    {"MaterialNameCode",$"{apply.MaterialName}({apply.Code})"}
                },
                Query = new Dictionary<string, string>
                {
                    {"Id",$"{request.ApplyId}"}
                },
                UserId =apply.CreateUserId,
                ProjectId = request.ProjectId>0? request.ProjectId : apply.ProjectId,
                SendDate = DateTime.Now
            };
            //入库通知
            await _client.SendAsync(_messageRequest,cancellationToken).ConfigureAwait(false);
            return true;
        }
        catch (OperationCanceledException) {
            throw;
        }
        catch {
            return false;
        }
    }
    /// <summary>
    /// 获取采购审核人员
    /// </summary>
    /// <param name="sequence"></param>
    /// <returns></returns>
    /// <exception cref="FriendlyException"></exception>
    private async Task<BuyerAuditor> GetBuyerAuditorAsync(long sequence, CancellationToken cancellationToken = default)
    {
        // WhereIF adds the sequence filter only when sequence is positive, so 0 or below takes the
        // first row of the table.
        var _buyerAuditor = await _provider.GetRequiredService<ISqlSugarRepository<BuyerAuditor>>().AsQueryable()
        .WhereIF(sequence > 0, g => g.Sequence == sequence)
        .FirstAsync(cancellationToken);
        // When no row is found, a friendly exception with a localized message is thrown instead of
        // returning null.
        if (!_buyerAuditor.HasVal())
        {
            throw Oops.Oh(L.Get("BuyerAuditorServiceImpl_NotSet", "物资->流程配置->【采购审核人员】未配置"));
        }
        return _buyerAuditor;
    }

    /// <summary>
    /// Loads one apply with its material's code and name through a left join, so an apply whose
    /// material row is missing still loads, with null Code and MaterialName. CreateUserId is
    /// converted to Int64 in the query. Callers check the result for null, which is the case when
    /// no apply has the id.
    /// </summary>
    private Task<SimpleApplyItem> GetApplyAsync(long id, CancellationToken cancellationToken = default)
    {
        return _provider.GetRequiredService<ISqlSugarRepository<ApplyList>>().AsQueryable()
            .LeftJoin<MaterialNameList>((a, m) => a.MaterialNameListId == m.Id)
            .Where((a, m) => a.Id == id)
            .Select((a, m) => new SimpleApplyItem
            {
                Id = a.Id,
                ProjectId = a.ProjectId,
                Code = m.Code,
                MaterialName = m.Name,
                CreateUserId = SqlFunc.ToInt64(a.CreateUserId),
                CreateUserName = a.CreateUserName
            })
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// Returns the auditors of the first configured stage at or after the requested sequence, as id
    /// and name pairs.
    /// </summary>
    private async Task<IEnumerable<IdName>> GetAuditorsBySequenceAsync(int sceneId,int sequence = 1, CancellationToken cancellationToken = default)
    {
        var auditors = await _provider.GetRequiredService<IAuditorsService>().GetListAsync(sceneId, cancellationToken).ConfigureAwait(false);
        if (auditors.IsEmpty())
        {
            return Enumerable.Empty<IdName>();
        }
        // Sequences below 1 are raised to 1, so 0 or a negative value starts from the first stage.
        sequence = Math.Max(1, sequence);
        // Picks the smallest configured sequence not below the requested one. With stages {1, 1,
        // 3}, a request of 2 selects 3. A request of 4 finds none and falls back to 0, which
        // matches only auditors whose Sequence is 0.
        sequence = auditors.Where(a => a.Sequence >= sequence).OrderBy(a => a.Sequence).Select(a => a.Sequence).FirstOrDefault();
        // The result is a deferred query over the fetched list, so it is evaluated when the caller
        // enumerates it.
        return auditors.Where(a => a.Sequence == sequence).Select(a =>
        {
            var idName = new IdName();
            idName.Id = a.Id;
            idName.Name = a.Name;
            return idName;
        });
    }
    /// <summary>
    /// Same shape as the sequence lookup, but it keeps every auditor of the scene whose RoleId
    /// equals roleId, with no stage selection.
    /// </summary>
    private async Task<IEnumerable<IdName>> GetAuditorsByRoleIdAsync(int sceneId, long roleId, CancellationToken cancellationToken = default)
    {
        var auditors = await _provider.GetRequiredService<IAuditorsService>().GetListAsync(sceneId, cancellationToken).ConfigureAwait(false);
        if (auditors.IsEmpty())
        {
            return Enumerable.Empty<IdName>();
        }
        return auditors.Where(a => a.RoleId == roleId).Select(a =>
        {
            var idName = new IdName();
            idName.Id = a.Id;
            idName.Name = a.Name;
            return idName;
        });
    }
#endregion
}
