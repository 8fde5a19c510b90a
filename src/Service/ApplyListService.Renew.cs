/*
 * Lets the assigned taker renew a rejected or issued application for collection. It checks the
 * caller and the application, then picks the state to return to from the process history. It
 * resets the linked outbound record or purchase detail, rewrites the application row, relocks
 * inventory and finally writes a process entry. Each write runs only if the one before it reported
 * a change, so one failure skips all later steps and the method returns false.
 */
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.DataAccess;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Warehouse.DataEntity;
using Furion.FriendlyException;
using Mapster;
using Microsoft.Extensions.Logging;
using SqlSugar;
using RenneVik.Caching.Abstractions;
using RenneVik.CBP.Abstraction;
using RenneVik.Warehouse.Request;
namespace RenneVik.Warehouse.Service;
public partial class ApplyListService : BaseService, IDynamicApiController, IApplyListService, IAuditSubjectService
{
    public async Task<bool> RenewAsync(RenewRequest request, CancellationToken cancellationToken)
    {
        if (User.UserId == 0)
            throw Oops.Oh(Code.C0014_Unable_to_obtain_user_information);
        if (request == null || request.Id <= 0)
            throw Oops.Oh(Code.C0015_Not_Null);
        var item = await _repository.GetByIdAsync(request.Id, cancellationToken).ConfigureAwait(false);
        if (item == null)
            throw Oops.Oh(Code.CS0005_Invalid_Application_for_Collection);
        // TakeUserId is a string compared with the numeric user id as text after trimming; a null
        // TakeUserId yields null, which never matches, so unassigned applications are refused.
        if (item.TakeUserId?.Trim() != User.UserId.ToString())
            throw Oops.Oh(Code.C0016_Application_Not_Assigned);
        // Defaults to Submitted; if the history holds any entry whose state orders at or below
        // Prepared, the newest such entry by CreateTime wins, e.g. a history of Submitted then
        // Prepared restores Prepared.
        var applyState = ApplyStatus.Submitted;
        var _processRep = _provider.GetRequiredService<ISqlSugarRepository<ApplyListProcess>>();
        if (await _processRep.IsAnyAsync(it => it.ApplyListId == request.Id && it.ApplyState <= ApplyStatus.Prepared, cancellationToken).ConfigureAwait(false))
            applyState = await _processRep.AsQueryable().Where(it => it.ApplyListId == request.Id && it.ApplyState <= ApplyStatus.Prepared).OrderByDescending(it => it.CreateTime).Select(it => it.ApplyState).FirstAsync(cancellationToken).ConfigureAwait(false);
        var time = DateTime.Now;
        // Only Rejected or Issued applications can be renewed; this check comes after the history
        // lookup, so those queries still run for applications that then fail here.
        if (item.ApplyState != ApplyStatus.Rejected && item.ApplyState != ApplyStatus.Issued)
            throw Oops.Oh(Code.C0123_No_Valid_Options);
        // Success flag chained through every write with &&; once false, each remaining update and
        // the history entry are skipped.
        bool existing = true;
        // A positive ApplyNum replaces the stored quantity, while zero or negative keeps the old
        // one; the chosen value feeds every later update and the stock check.
        if (request.ApplyNum > decimal.Zero)
            item.ApplyNum = request.ApplyNum;
        if (item.ApplyType == ApplyType.Inventory)
        {
            // Uses the first summary row for the material; no row, or AvailableNum below the
            // quantity, aborts before any write.
            var info = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>().AsQueryable().Where(g => g.MaterialNameListId == item.MaterialNameListId).FirstAsync(cancellationToken).ConfigureAwait(false);
            if (info == null || info.AvailableNum < item.ApplyNum)
                throw Oops.Oh(L.Get("Not_Enough_Stock", "可用数量不足"));
            var _outRecordRep = _provider.GetRequiredService<ISqlSugarRepository<OutRecord>>();
            var outRecord = await _outRecordRep.GetFirstAsync(it => it.ApplyListId == item.Id, cancellationToken);
            // An outbound record already awaiting review or past first audit blocks renewal.
            if (outRecord != null)
            {
                if (outRecord.Type == OutRecordType.FirstAuditPassed || outRecord.Type == OutRecordType.ToBeExamined)
                    throw Oops.Oh(Code.C0123_No_Valid_Options);
            }
            // An OutStock record is sent back to ToBeExamined with the new quantity; optional
            // fields change only when the request supplies them, and the team id only when
            // numeric. With no outbound record nothing is updated here and the flag stays true.
            if (outRecord != null && outRecord.Type == OutRecordType.OutStock)
            { 
                existing = existing &&
                await _outRecordRep.AsUpdateable()
                            .SetColumns(it => it.Type == OutRecordType.ToBeExamined)
                            .SetColumns(it => it.Num == item.ApplyNum)
                            .SetColumnsIF(request.UseBy.HasVal(), it => it.UseBy == request.UseBy)
                            .SetColumnsIF(request.TakeUserTeamId.HasVal() && request.TakeUserTeamId.IsNumeric(), it => it.TakeUserTeamId == request.TakeUserTeamId)
                            .SetColumnsIF(request.TakeUserTeamName.HasVal(), it => it.TakeUserTeamName == request.TakeUserTeamName)
                            .Where(it => it.Id == outRecord.Id)
                            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            }
        }
        else if(item.ApplyType == ApplyType.Procurement)
        {
            var _purchaseDeepenRep = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();
            // Only when an Issued purchase detail exists are all details of this application reset
            // to Prepared, with all three quantity columns set to the new ApplyNum.
            if (await _purchaseDeepenRep.IsAnyAsync(it => it.ApplyListId == item.Id && it.ApplyState == ApplyStatus.Issued))
            {
                existing = existing &&
                  await _purchaseDeepenRep.AsUpdateable()
                        .SetColumns(it => it.ApplyState == ApplyStatus.Prepared)
                        .SetColumns(it => it.PurchaseNum == item.ApplyNum)
                        .SetColumns(it => it.RealPurchaseNum == item.ApplyNum)
                        .SetColumns(it => it.AuditPurchaseNum == item.ApplyNum)
                        .SetColumnsIF(request.Usage.HasVal(), it => it.Usage == request.Usage)
                        .Where(it => it.ApplyListId == item.Id)
                        .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            }
        }
        if (existing)
        {
            // Writes the quantity and restored state to the application row; if no row changes,
            // the relock and history entry do not run.
            existing = existing &&
                await _repository.AsUpdateable()
                           .SetColumns(it => it.ApplyNum == item.ApplyNum)
                           .SetColumns(it => it.ApplyState == applyState)
                           .SetColumnsIF(request.Usage.HasVal(), it => it.Usage == request.Usage)
                           .SetColumnsIF(request.UseBy.HasVal(), it => it.UseBy == request.UseBy)
                           .SetColumnsIF(request.UseById.HasVal() && request.UseById.IsNumeric(), it => it.UseById == request.UseById)
                           .SetColumnsIF(request.TakeUserTeamId.HasVal() && request.TakeUserTeamId.IsNumeric(), it => it.TakeUserTeamId == request.TakeUserTeamId)
                           .SetColumnsIF(request.TakeUserTeamName.HasVal(), it => it.TakeUserTeamName == request.TakeUserTeamName)
                           .Where(it => it.Id == item.Id)
                           .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            // Relocking happens only after the row update succeeded, and its result decides
            // whether a history entry is written.
            if (existing)
                existing = existing && await RelockInventoryAsync(item.Id, cancellationToken).ConfigureAwait(false);
        }
        if (existing)
        {
            var _applyListProcessService = _provider.GetRequiredService<IApplyListProcessService>();
            // Logs the transition with the same state; a blank Result or Remark falls back to a
            // fixed bilingual text.
            existing = existing && await _applyListProcessService.SetAsync(new SetApplyListProcessRequest()
            {
                ApplyListId = item.Id,
                ApplyState = applyState,
                Result = request.Result.HasVal() ? request.Result.Trim() : "重新领取(Renew Apply)",
                Remark = request.Remark.HasVal() ? request.Remark.Trim() : "重新领取(Renew Apply)",
            }, cancellationToken).ConfigureAwait(false);
        }
        // True only when every attempted write reported a change.
        return existing;
    }
}
