/*
 * Withdraws a material application by returning its locked quantity to the available stock and
 * then deleting the lock records tied to it. The stock update runs first; if it changes no rows,
 * the method returns false and leaves the lock records in place.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.ComponentModel;
using System.Linq.Expressions;
using RenneVik.Abstractions;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 申领记录服务类
    /// </summary>
    [Audit((long)SubjectType.Apply)]
    public partial class ApplyListService : BaseService, IDynamicApiController, IApplyListService, RenneVik.Service.IService, ITransient, IPrivateDependency, IAuditSubjectService
    {
        /// <summary>
        /// Returns true when nothing needed changing, or when each step that ran changed rows.
        /// </summary>
        public async Task<bool> BatchWithdraw(long applyId,
            CancellationToken cancellationToken)
        {
            var flag = true;
            var realTimeSummaryRepository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();

            // Only rows of type Apply match; any other id gives null.
            var item = await _repository.AsQueryable()
                .Where(it => it.Id == applyId && it.ApplyType == ApplyType.Apply)
                .Select(it => new { MaterialId = it.MaterialNameListId, it.ApplyNum, it.OuterId })
                .FirstAsync(cancellationToken)
                .ConfigureAwait(false);

            // A missing record or a non-positive material id or quantity skips the stock step, but
            // lock cleanup still runs.
            if (item != null && item.MaterialId > 0 && item.ApplyNum > 0)
            {
                var materialId = item.MaterialId;
                var applyNum = item.ApplyNum;
                // With ApplyNum 5, AvailableNum 10 and LockNum 8, the row becomes 15 available and
                // 3 locked.
                flag = await realTimeSummaryRepository.AsUpdateable()
                    .SetColumns(it => it.AvailableNum == it.AvailableNum + applyNum)
                    .SetColumns(it => it.LockNum == it.LockNum - applyNum)
                    .Where(it => it.MaterialNameListId == materialId)
                    .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
                if (flag == false)
                {
                    return false;
                }
            }

            var lockRepository = _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>();
            Expression<Func<LockRealtime, bool>> where = it => it.OriginId == applyId && it.EventType == EventType.Apply;
            // The existence check keeps a missing lock from counting as failure.
            if (await lockRepository.IsAnyAsync(where, cancellationToken).ConfigureAwait(false))
            {
                flag = await lockRepository.DeleteAsync(where, cancellationToken).ConfigureAwait(false);
                if (flag == false)
                {
                    return false;
                }
            }

            // Here flag is still true, or holds the last successful step's result.
            return flag;
        }
    }
}
