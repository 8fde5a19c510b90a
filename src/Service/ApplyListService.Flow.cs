/*
 * Runs the older approval flow for an ApplyList through the nucleus service.
 * CheckApplyManagerAsync decides from the bill's state and comma-separated id lists whether the
 * current user may act on it. HandleFlowAsync numbers the approval nodes, starts the flow, records
 * the initiator and first node, and then writes the reviewer columns back to the bill.
 * InsertNucleusAsync records one step and maps its action to a new bill state. All three read the
 * current user from _userManager.
 */
using RenneVik.CBP.Abstraction;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务类：旧审批流程（CBP nucleus 流程）的内部成员
/// </summary>
public partial class ApplyListService
{
    /// <summary>流程节点服务</summary>
    private ICurrentNucleusService _currentNucleusService => _provider.GetRequiredService<ICurrentNucleusService>();

    /// <summary>按审核路径取流程节点（各级依次）</summary>
    private Task<List<Nucleus>> FilterNucleusByPathAsync(string? path) => _currentNucleusService.GetByPathAsync(path);

    /// <summary>
    /// 当前用户能否以单据处于 state 时的负责人身份处理该单据：审核中/拒绝发起的单据由下一审核人（NextIdList）处理，
    /// 没有下一审核人或其他状态时由申领人或领用人处理
    /// </summary>
    private Task<bool> CheckApplyManagerAsync(ApplyList apply, ApplyStatus state)
    {
        var userId = _userManager.UserId;
        // A user id of zero or below can never be a manager, so the lists are not checked.
        if (userId <= 0) return Task.FromResult(false);
        // The "is" pattern binds tighter than "&&", so NextIdList is used only when the state is
        // UnderReview or RejectInitiate and NextIdList has a value. For example, "12, 34,," splits
        // into "12" and "34".
        IEnumerable<string?> managers = state is ApplyStatus.UnderReview or ApplyStatus.RejectInitiate && apply.NextIdList.HasVal()
            ? apply.NextIdList.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            : [apply.CreateUserId, apply.TakeUserId];
        // Ids are compared as text, so user 12 matches the entry "12".
        return Task.FromResult(managers.Any(id => id == userId.ToString()));
    }

    /// <summary>
    /// 开始单据的审批流程：流程从 level 级开始，nuclei 依次为各级节点（发起人为 level-1 级）；
    /// 单据进入审核中，下一审核人为第一级节点，上一审核人为发起人
    /// </summary>
    private async Task<bool> HandleFlowAsync(FlowType flowType, ApplyList apply, int level, List<Nucleus> nuclei, string? remark, string? billCode)
    {
        // Returns false without writing anything for any flow type other than ApprovalFlow, or
        // when there are no nodes.
        if (flowType != FlowType.ApprovalFlow || nuclei.IsEmpty()) return false;

        var subjectType = SubjectType;
        for (var i = 0; i < nuclei.Count; i++)
        {
            // Each node's level is level plus its position. With level 2 and three nodes, the
            // nodes get levels 2, 3 and 4, and the initiator below gets level 1.
            nuclei[i].Level = level + i;
            nuclei[i].SubjectType = subjectType;
            nuclei[i].SubjectTypeAction = SubjectTypeAction.ApplyIssued;
        }
        var initiator = new Nucleus
        {
            Id = _userManager.UserId.ToString(),
            NucleusName = _userManager.UserName,
            Leaders = _userManager.UserName,
            Level = level - 1,
            SubjectType = subjectType,
            SubjectTypeAction = SubjectTypeAction.InitiateReview,
        };

        // BillCode falls back to the bill's Id as text when no billCode is given.
        WorkFlow flow = new()
        {
            OriginId = apply.Id,
            BillCode = billCode.HasVal() ? billCode : apply.Id.ToString(),
            SubjectType = subjectType,
            SubjectTypeAction = SubjectTypeAction.InitiateReview,
            Remark = remark,
            Status = NucleusStatus.UnderReview
        };
        // The flow is started first, then the initiator is recorded, then the first node is
        // recorded as a current nucleus.
        await _provider.GetRequiredService<IFlowableService>().StartAsync(flow, nuclei, level).ConfigureAwait(false);
        await _currentNucleusService.SetNucleusAsync(initiator).ConfigureAwait(false);
        await _currentNucleusService.SetNucleusAsync(nuclei[0]).ConfigureAwait(false);

        // These fields change only in memory until the update below writes them.
        apply.ApplyState = ApplyStatus.UnderReview;
        apply.NucleusLevel = level;
        // The initiator becomes the previous reviewer and nuclei[0] becomes the next reviewer,
        // which CheckApplyManagerAsync then reads through NextIdList.
        apply.PreviousIdList = initiator.Id;
        apply.PreviousNameList = initiator.Leaders;
        apply.NextIdList = nuclei[0].Id;
        apply.NextNameList = nuclei[0].NucleusName;
        // Only these six columns are written. The method's result is whether the row changed.
        return await _repository.AsUpdateable(apply).UpdateColumns(it => new
        {
            it.ApplyState,
            it.NucleusLevel,
            it.PreviousIdList,
            it.PreviousNameList,
            it.NextIdList,
            it.NextNameList
        }).ExecuteCommandHasChangeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// 记录单据上的流程动作，并按动作移动单据状态：撤销→已撤销申领，拒绝发起→拒绝，再次入库→已入库，重新领取→审核中，确认领取→确认领取
    /// </summary>
    private async Task<bool> InsertNucleusAsync(InsertNucleusRequest request)
    {
        var apply = await _repository.GetByIdAsync(request.ApplyId).ConfigureAwait(false);
        // A missing bill returns false before any step is recorded.
        if (apply.IsEmpty()) return false;

        // The step is recorded before the state is moved, and it is stamped with local time.
        await _currentNucleusService.InsertAsync(new NucleusStep(request.ApplyId, request.Action, request.Remark,
            _userManager.UserId, _userManager.UserName, DateTime.Now)).ConfigureAwait(false);

        // Any action not listed here keeps the current state, but its step has still been
        // recorded.
        apply.ApplyState = request.Action switch
        {
            UpperAction.Withdraw => ApplyStatus.Withdraw,
            UpperAction.RejectInitiate => ApplyStatus.RejectInitiate,
            UpperAction.InStockAgain => ApplyStatus.InStock,
            UpperAction.Renew => ApplyStatus.UnderReview,
            UpperAction.ConfirmToTake => ApplyStatus.Confirmed,
            _ => apply.ApplyState
        };
        // Only ApplyState is written back.
        return await _repository.AsUpdateable(apply).UpdateColumns(it => it.ApplyState).ExecuteCommandHasChangeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// 流程节点同意后写回单据的列：单据状态（只有 else 节点 distinguish=2 会改变它）
    /// </summary>
    private static object _ApplyUpdate(ApplyList apply, int distinguish) => new { apply.ApplyState };
}
