/*
 * Withdraws an application on behalf of the user who submitted it. It first checks the login, the
 * request id, that the record exists and belongs to the caller, and that it is not already
 * withdrawn. For outbound applications it marks the linked out record as withdrawn; for purchase
 * applications it withdraws the first non-withdrawn purchase detail and subtracts its estimated
 * price from its purchase batch. It then sets the application to Withdraw and writes a process
 * entry. Outbound applications also get their inventory unlocked. Each write runs only if every
 * earlier write reported a change.
 */
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.ComponentModel;
using System.Linq.Expressions;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Message.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务类
/// </summary>
[Audit((long)SubjectType.Apply)]
public partial class ApplyListService : RenneVik.BaseService, IDynamicApiController, IApplyListService, IAuditSubjectService
{
    /// <summary>
    /// 撤销
    /// </summary>
    [DisplayName("撤销")]
    public async Task<bool> WithdrawAsync(WithdrawApplyListRequest request, CancellationToken cancellationToken = default)
    {
        // A user id of 0 means the request carries no login information.
        if (User.UserId == 0)
        {
            throw Oops.Oh(ErrorCode.no_login_information);
        }

        if (request == null || request.Id <= 0)
        {
            throw Oops.Oh(ErrorCode.missing_application_ID);
        }

        // The shared repository is cast to the ApplyList client; the record's id comes straight
        // from the request.
        var item = await (_repository as ISimpleClient<ApplyList>).GetByIdAsync(request.Id, cancellationToken).ConfigureAwait(false);
        if (item == null)
        {
            throw Oops.Oh(ErrorCode.data_does_not_exist);
        }
        else if (!string.Equals(item.TakeUserId?.Trim(), User.UserId.ToString()))
        {
            // The stored TakeUserId is trimmed and compared with the caller's id as a string, so a
            // null TakeUserId never matches and is rejected.
            throw Oops.Oh(ErrorCode.non_user_application);
        }

        var applyState = ApplyStatus.Withdraw;

        // Withdrawing an already withdrawn application is an error rather than a no-op.
        if (item.ApplyState == applyState)
        {
            throw Oops.Oh(ErrorCode.latest_state);
        }

        // Holds the combined success of every update; once it is false, the later steps are
        // skipped and false is returned.
        bool isTran = true;
        // Remembered so inventory is unlocked only for outbound applications, after the state
        // changes succeed.
        bool isOutbound = false;
        if (item.ApplyType == ApplyType.Outbound)
        {
            isOutbound = true;
            var outRecordRepository = this._provider.GetRequiredService<ISqlSugarRepository<OutRecord>>();

            // 判断是否有反向出库记录
            var outRecord = await outRecordRepository.GetFirstAsync(it => it.ApplyListId == item.Id, cancellationToken);
            // 已经出库不能撤销
            if (outRecord != null)
            {
                // A Return or Withdraw out record means the outbound was already reversed. If no
                // out record exists, nothing is updated and isTran stays true.
                if (outRecord.Type == OutRecordType.Return || outRecord.Type == OutRecordType.Withdraw)
                {
                    throw Oops.Oh(ErrorCode.latest_state);
                }
            }

            // 反向出库
            if (outRecord != null)
                isTran = isTran & await outRecordRepository.AsUpdateable()
                    .SetColumns(it => it.Type == OutRecordType.Withdraw)
                    .Where(it => it.Id == outRecord.Id)
                    .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }
        else if (item.ApplyType == ApplyType.Purchase)
        {
            var applyDeepenRepository = this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();

            // Any purchase detail whose status has reached Approval or beyond blocks the
            // withdrawal.
            if (await applyDeepenRepository.IsAnyAsync(Expressionable.Create<PurchaseDeepen>().And(it => it.ApplyListId == item.Id).And(it => it.Status >= ApplyDeepenStatus.Approval).ToExpression(), cancellationToken))
            {
                throw Oops.Oh(ErrorCode.latest_state);
            }

            // Only the first detail not yet withdrawn is picked and reversed.
            var deepenItem = await applyDeepenRepository.AsQueryable()
                .Where(it => it.ApplyListId == item.Id
                    && it.ApplyState != applyState)
                .Select(it => new { it.Id, it.EstimatedTotalPrice, it.PurchaseBatchId })
                .FirstAsync(cancellationToken)
                .ConfigureAwait(false);

            if (deepenItem != null)
            {
                isTran = isTran & await applyDeepenRepository.AsUpdateable()
                    .SetColumns(it => it.ApplyState == applyState)
                    .Where(it => it.Id == deepenItem.Id)
                    .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

                // 减少总额
                var purchaseBatchId = deepenItem.PurchaseBatchId.GetValueOrDefault();
                var estimatedTotalPrice = deepenItem.EstimatedTotalPrice.GetValueOrDefault();
                // Example: a batch total of 500 with a detail price of 120 becomes 380. A missing
                // batch id or price defaults to 0 and skips the subtraction.
                if (isTran && purchaseBatchId > 0 && estimatedTotalPrice > 0)
                {
                    var purchaseRepository = this._provider.GetRequiredService<ISqlSugarRepository<PurchaseBatch>>();
                    isTran = isTran & await purchaseRepository.AsUpdateable()
                        .SetColumns(it => it.EstimatedTotalPrice == it.EstimatedTotalPrice - estimatedTotalPrice)
                        .Where(it => it.Id == purchaseBatchId)
                        .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
                }
            }
        }

        // 反向申领
        if (isTran)
        {
            // The application's own state changes only after the type-specific reversals
            // succeeded.
            isTran = isTran & await (_repository as ISimpleClient<ApplyList>).AsUpdateable()
                .SetColumns(it => it.ApplyState == applyState)
                .Where(it => it.Id == item.Id)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }

        // 反向流程
        if (isTran)
        {
            var setApplyListProcessService = this._provider.GetRequiredService<IApplyListProcessService>();
            // When Result or Remark is null, a fixed withdraw text is recorded instead.
            isTran = isTran & await setApplyListProcessService.SetAsync(new SetApplyListProcessRequest
            {
                ApplyListId = item.Id,
                ApplyState = applyState,
                Result = request.Result ?? "撤销申领(Withdraw Apply)",
                Remark = request.Remark ?? "撤销申领(Withdraw Apply)",
            }, cancellationToken).ConfigureAwait(false);
        }

        //  解锁库存
        if (isTran & isOutbound)
        {
            // request.Id equals item.Id here, so the lock for this application is released.
            isTran = isTran & await UnlockInventoryAsync(request.Id, cancellationToken);
        }

        return isTran;
    }
}
