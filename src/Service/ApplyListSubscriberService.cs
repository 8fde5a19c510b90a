/*
 * Receives CAP messages for apply lists and hands each one to an IApplyListService resolved
 * through the base class's ExecuteAsync. Set, Sync, Delete and Withdraw pass the message straight
 * through. OuterAudit polls: it either publishes a finished audit to another topic or re-queues
 * itself an hour later. The daily-stat handler reads the previous day's usage, groups it by
 * project, and sends one summary batch per project to the hard-cost client.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using System.ComponentModel;

using DotNetCore.CAP;

using Furion;

using RenneVik.CAP;
using RenneVik.Request;
using RenneVik.HardCost.Client;
using RenneVik.HardCost.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录订阅服务类
/// </summary>
[Description("申领记录订阅服务类")]
[DisplayName("申领记录订阅服务类")]
public class ApplyListSubscriberService : BaseCapSubscribe<IApplyListService>, IApplyListSubscriberService
{
    /// <summary>
    /// Used only by the OuterAudit handler, both to publish the audit result and to schedule its
    /// own delayed retry.
    /// </summary>
    private readonly ICapPublisher _capPublisher;

    /// <summary>
    /// 申领记录订阅服务类构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="capPublisher"></param>
    public ApplyListSubscriberService(IServiceScopeFactory scopeFactory, ICapPublisher capPublisher) : base(scopeFactory)
    {
        _capPublisher = capPublisher;
    }

    /// <summary>
    /// 设置申领记录
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyList:Set", isPartial: false)]
    [Description("设置申领记录")]
    [Produces(typeof(SetApplyListRequest))]
    public virtual Task SetAsync(SetApplyListRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// 同步申领记录
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyList:Sync", isPartial: false)]
    [DisplayName("同步申领记录")]
    [Produces(typeof(SyncRequest<SetApplyListRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetApplyListRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));

    /// <summary>
    /// 删除申领记录
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyList:Delete", isPartial: false)]
    [Description("删除申领记录")]
    [Produces(typeof(KeyApplyListRequest))]
    public virtual Task DeleteAsync(KeyApplyListRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));

    /// <summary>
    /// 获取指定外部ID+物料ID的审核状态
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [CapSubscribe("RenneVik.Warehouse.ApplyList:OuterAudit", isPartial: false)]
    [Description("获取指定外部ID+物料ID的审核状态")]
    [Produces(typeof(OuterAuditResponse))]
    public virtual Task SyncOuterAuditAsync(ValueText<string, long> request, CancellationToken cancellationToken = default)
        => ExecuteAsync(async _service =>
        {
            // Looks up the audit state for the outer ID and material ID pair carried in the
            // request.
            ApplyListResponse? details = await _service.GetOuterAuditAsync(request, cancellationToken);
            // When HasVal reports no record, nothing is published and no retry is scheduled, so
            // polling for this pair stops here.
            if (details.HasVal())
            {
                // An AuditResult that is set means the audit has finished. Only the value 1 counts
                // as approved, so a result of 2 publishes IsApproved = false. A null result means
                // the audit is still pending, and the same request is republished to this topic
                // after one hour, repeating until a result appears or the record disappears.
                if (details.AuditResult.HasValue)
                {
                    // 发布审核结果
                    await _capPublisher.PublishAsync(
                        "RenneVik.Cbp.ProductionBatch:OuterAudit",
                        new OuterAuditResponse
                        {
                            OuterId = details.OuterId,
                            MaterialNameListId = details.MaterialNameListId,
                            IsApproved = details.AuditResult.Value == 1
                        }, cancellationToken: cancellationToken);
                }
                else
                {
                    // 延时1小时后再次发布审核请求
                    await _capPublisher.PublishDelayAsync(TimeSpan.FromHours(1), "RenneVik.Warehouse.ApplyList:OuterAudit", request, cancellationToken: cancellationToken);
                }
            }
        });

    /// <summary>
    /// 获取关联部分的物料统计
    /// </summary>
    /// <param name = "cancellationToken" ></ param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyList:useByDayStat", isPartial: false)]
    [Description("获取关联部分的物料统计")]
    public virtual Task WriteUseByDayStatAsync(CancellationToken cancellationToken = default)
        => ExecuteAsync(async _service =>
        {
            // The current local time minus one day. It keeps the time of day and is used both as
            // the query date and as StatDate on every row sent.
            var _dt = DateTime.Now.AddDays(-1);
            IEnumerable<MaterialsApplyStatResponse>? _items = await _service.GetUseByDayStatAsync(_dt, cancellationToken);
            // An absent or empty stat list ends the handler without calling the hard-cost client.
            if (!_items.HasVal())
            {
                return;
            }
            // Drops rows with an empty or "0" UseById, because UseById is later converted to the
            // BMMId number. This Where is deferred, so it runs again each time _items is
            // enumerated, including inside each per-project query below.
            _items = _items.Where(g => !string.IsNullOrEmpty(g.UseById) && g.UseById != "0");
            // If filtering removed every row, there is nothing to send.
            if (!_items.HasVal())
            {
                return;
            }
            // The distinct project IDs, one hard-cost call for each.
            var _ids = _items.GroupBy(g => g.ProjectId).Select(s => s.Key);
            // 调用硬成本接口，写入硬成本系统
            IMonthStatOfMaterialsClient _hardCostClient = App.GetRequiredService<IMonthStatOfMaterialsClient>();
            // The calls run one after another. An exception from one call ends the loop, so later
            // projects are not sent in that run.
            foreach (var projectId in _ids)
            {
                // Inside one project, rows are merged by user, material, code, name and unit, and
                // their AuditNum values are summed. For example, two project-7 rows for user "12"
                // and material 3, with AuditNum 5 and 2, become one request with BMMId 12 and
                // Quantity 7.
                await _hardCostClient.SetMaterialsDayStatAsync(_items.Where(g => g.ProjectId == projectId)
                                                                      .GroupBy(g => new { g.UseById, g.MaterialNameListId, g.MaterialCode, g.MaterialName, g.Unit })
                                                                      .Select(key => new MaterialsDayStatRequest
                                                                      {
                                                                          ProjectId = projectId,
                                                                          BMMId = key.Key.UseById.ToLong(),
                                                                          MaterialId = key.Key.MaterialNameListId,
                                                                          MaterialCode = key.Key.MaterialCode,
                                                                          MaterialName = key.Key.MaterialName,
                                                                          Unit = key.Key.Unit,
                                                                          Quantity = key.Sum(s => s.AuditNum),
                                                                          StatDate = _dt
                                                                      }), cancellationToken);
            }
        });

    /// <summary>
    /// 撤销申领
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyList:Withdraw", isPartial: false)]
    [Description("撤销申领")]
    public virtual Task WithdrawAsync(WithdrawApplyListRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.WithdrawAsync(request, cancellationToken));
}
