/*
 * Handles warehouse approval of an apply record and lists the quantities attached to one apply
 * record. Approval checks the record's state against WaitAccept and may rewrite the audited
 * quantity. It then records the process step and sends a take-audit message for the next sequence,
 * all inside a method marked as a unit of work.
 */
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.ComponentModel;
using RenneVik.Enums;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务类
/// </summary>
[Audit((long)SubjectType.Apply)]
public partial class ApplyListService : BaseService, IApplyListService, IAuditSubjectService
{
	#region 审核

	/// <summary>
	/// 同意审核
	/// <para>为什么返回旧的状态，因为可能会自动跳过某些环节</para>
	/// </summary>
	[Description("同意审核")]
	[UnitOfWork]
	[ApplyAcceptEvent]
	public virtual async Task<(bool, int)> AgreeAuditAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default)
	{
		if (request.UserId <= 0) request.UserId = User?.UserId ?? 0;
		// status is both the comparison threshold and the state returned in every outcome.
		// Comparisons use the enum's integer values, so they depend on the declared order of
		// ApplyStatus.
		var status = ApplyStatus.WaitAccept;
		var success = false;
		var predicate = Expressionable.Create<ApplyList>()
			.And(it => it.Id == request.Id && (int)it.ApplyState <= (int)status)
			.ToExpression();
		// A record that is missing or already past WaitAccept skips all work and yields (false,
		// WaitAccept).
		if (await _repository.IsAnyAsync(predicate, cancellationToken).ConfigureAwait(false))
		{
			predicate = Expressionable.Create<ApplyList>()
				.And(it => it.Id == request.Id && (int)it.ApplyState < (int)status)
				.ToExpression();
			// Only a record still before WaitAccept has its quantity read or changed. A record
			// exactly at WaitAccept goes straight to writing the process step.
			if (await _repository.IsAnyAsync(predicate, cancellationToken).ConfigureAwait(false))
			{
				var oldAuditNum = (await _repository.AsQueryable().Where(predicate).Select(it => it.AuditNum).FirstAsync(cancellationToken).ConfigureAwait(false)).GetValueOrDefault();
				// This fails only when neither quantity is positive. For example, stored 0 with
				// requested 5 passes, and 5 is then written.
				if (oldAuditNum <= decimal.Zero && request.AuditNum <= decimal.Zero)
				{
					throw Oops.Oh(L.Get("Apply_Audit_Num_Error", "仓库审核数量必须大于零。"));
				}
				// A non-positive or unchanged requested quantity keeps the stored value.
				if (request.AuditNum > decimal.Zero && oldAuditNum != request.AuditNum)
				{
					// 仓库审核修改数量
					success = await _repository.AsUpdateable()
						.SetColumns(it => it.AuditNum == request.AuditNum)
						.Where(predicate)
						.ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

					// When no row changed, this returns failure before any process step is
					// written.
					if (success == false) return new(false, status.ToInt32());
				}
			}

			success = await WriteProcessAsync(request, status, cancellationToken).ConfigureAwait(false);
			if (success == false) return new(false, status.ToInt32());

			await _provider.GetRequiredService<IMessageService>()
				.SendMsg4TakeAuditAsync(new Dictionary<long, int> { { request.Id, request.Sequence + 1 } }, cancellationToken).ConfigureAwait(false);
		}
		return new(success, status.ToInt32());
	}
	#endregion

	#region 进度
	/// <summary>
	/// 批量查询
	/// </summary>
	/// <param name="request"></param>
	/// <param name="cancellationToken"></param>
	/// <returns></returns>
	public async Task<IEnumerable<ApplyNumResponse>> GetApplyNumsByIds(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
	{
		// Key is the apply record id. Value picks the display text: user name when true, team name
		// when false.
		if (!request.HasVal() || request.Key <= 0)
			throw Oops.Oh(ErrorCode.Parameter);

		return await _applyObjectRepository.AsQueryable().Where(g => g.ApplyListId == request.Key)
			.Select(g => new ApplyNumResponse
			{
				Value = g.Id,
				Text = request.Value ? g.UserName : g.TeamName,
				ApplyNum = g.ApplyNum
			}).ToListAsync(cancellationToken).ConfigureAwait(false);
	}
	#endregion
}
