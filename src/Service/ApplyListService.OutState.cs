namespace RenneVik.Warehouse.Service;

public partial class ApplyListService
{
    /// <summary>
    /// 按出库单号更新申领状态：该单号下已出库记录所对应、仍为"通过"状态的申领记录改为"已出库"。
    /// The caller does not await it (it runs inside the outbound's unit of work, on the same connection), so the work
    /// is finished before the task is handed back.
    /// </summary>
    [NonAction]
    public Task<bool> UpdateApplyApplyState(string orderNo, CancellationToken cancellationToken = default) =>
        Task.FromResult(UpdateApplyStateByOrderNoAsync(orderNo, cancellationToken).GetAwaiter().GetResult());

    private async Task<bool> UpdateApplyStateByOrderNoAsync(string orderNo, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(orderNo)) return false;
        var applyIds = await _provider.GetRequiredService<ISqlSugarRepository<OutRecord>>().AsQueryable()
            .Where(it => it.OrderNo == orderNo && it.Type == OutRecordType.出库 && it.IsDelete == 0 && it.ApplyListId > 0)
            .Select(it => it.ApplyListId.Value)
            .ToListAsync(cancellationToken).ConfigureAwait(false);
        if (applyIds.Count == 0) return true;
        applyIds = applyIds.Distinct().ToList();
        await _repository.AsUpdateable()
            .SetColumns(it => it.ApplyState == ApplyStatus.AllIssued)
            .Where(it => applyIds.Contains(it.Id) && it.ApplyState == ApplyStatus.Passed)
            .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
        return true;
    }
}
