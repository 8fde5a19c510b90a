/*
 * Provides the Warehouse web API for audit role rows, each belonging to a scene, with paged and
 * filtered listing, a single fetch, an upsert, a delete and a non-routed sync entry. Within one
 * SceneId, Name and Sequence each act as a natural key. SetAsync and SyncAsync use these keys to
 * find an existing row's Id when none is given, or to redirect a sync onto the matching row. The
 * private AddAsync and UpdateAsync refuse with D6009 any write that would duplicate either key.
 * Successful syncs publish a SyncResult with the local row Id through the inherited MessageCenter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Data;
using System.Net.Http;

using Newtonsoft.Json;
using Mapster;
using SqlSugar;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

using Furion;
using Furion.DynamicApiController;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.UnifyResult;
using DotNetCore.CAP;

using RenneVik;
using RenneVik.Enums;
using RenneVik.Core;
using RenneVik.Extensions;
using RenneVik.Security;
using RenneVik.Harness;
using RenneVik.Model;
using RenneVik.Request;
using RenneVik.AspNetCore;
using RenneVik.CBP.Operate;
using RenneVik.CBP.Enums;
using RenneVik.CAP;
using RenneVik.Process;
using RenneVik.Process.AElements;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Caching;
using RenneVik.Caching.Abstractions;
using RenneVik.DependencyInjection;
using RenneVik.Localization;
using RenneVik.Packager;
using RenneVik.Validator;
using RenneVik.Resources.Extensions;
using RenneVik.Office;
using RenneVik.Office.Excel;
using RenneVik.Render;
using RenneVik.Encrypter;
using RenneVik.SchemeConfigure;
using RenneVik.Authentification.Abstraction;
using RenneVik.Project.Abstraction;
using RenneVik.HardCost.Abstraction;
using RenneVik.Employee.Abstraction;
using RenneVik.WorkReport.Abstraction;
using RenneVik.EmployeeSchedule.Abstraction;
using RenneVik.PayRoll.Abstraction;
using RenneVik.ClockRecord.Abstraction;
using RenneVik.ForeIntfWarn.Abstraction;
using RenneVik.ConstructionSite.Abstraction;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 审核人员角色服务类
    /// </summary>
    [Description("审核人员角色服务类"), DisplayName("审核人员角色服务类")]
    [ApiDescriptionSettings("Warehouse", Module = "wh")]
    public class AuditRolesService : BaseService, IAuditRolesService
    {
        /// <summary>
        /// 服务提供者
        /// </summary>
        private readonly IServiceProvider _provider;
        /// <summary>
        /// 仓储接口
        /// </summary>
        private readonly ISqlSugarRepository<AuditRoles> _repository;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="provider">服务提供者</param>
        /// <param name="repository">仓储接口</param>
        public AuditRolesService(IServiceProvider provider, ISqlSugarRepository<AuditRoles> repository) : base(provider)
        {
            _provider = provider;
            // All reads and writes of audit role rows go through this repository.
            _repository = repository;
        }

        /// <summary>
        /// 获取审核人员角色分页列表
        /// </summary>
        [DisplayName("获取审核人员角色分页列表"), HttpPost, ApiDescriptionSettings(Name = "page")]
        public virtual async Task<IPagedList<AuditRolesItemResponse>> PageAsync(PageAuditRolesRequest request, CancellationToken cancellationToken = default)
        {
            // The SceneId filter here always applies, so a SceneId of 0 matches only rows stored
            // with SceneId 0. Sorting comes from OrderBuilder, with Id passed as the column name,
            // and paging and mapping come from ToPagedListAsync.
            return await _repository.AsQueryable().Where(x => x.SceneId == request.SceneId).OrderBuilder(
                request, string.Empty, nameof(AuditRoles.Id), true)
                .ToPagedListAsync<AuditRoles, AuditRolesItemResponse>(request, cancellationToken);
        }

        /// <summary>
        /// 获取审核人员角色列表
        /// </summary>
        [DisplayName("获取审核人员角色列表"), HttpPost, ApiDescriptionSettings(Name = "list")]
        public virtual async Task<IEnumerable<AuditRolesItemResponse>> GetListAsync(ListAuditRolesRequest request, CancellationToken cancellationToken = default)
        {
            // WhereIF adds the scene filter only when SceneId is positive, so SceneId 0 lists the
            // roles of every scene. Results are ordered by Sequence and are not paged.
            return await _repository.AsQueryable()
                .WhereIF(request.SceneId > 0, x => x.SceneId == request.SceneId)
                .OrderBy(x=>x.Sequence)
                .Select<AuditRolesItemResponse>()
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取单条审核人员角色对象实例
        /// </summary>
        [DisplayName("获取单条审核人员角色对象实例"), HttpGet, ApiDescriptionSettings(Name = "Get")]
        public virtual Task<AuditRolesResponse> GetAsync([FromQuery] KeyAuditRolesRequest request, CancellationToken cancellationToken = default)
        {
            // GetAsync is not async, so a null request throws at call time. An Id with no row
            // yields null from FirstAsync rather than an error.
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<AuditRolesResponse>()
                .FirstAsync(cancellationToken);
        }

        /// <summary>
        /// 设置审核人员角色
        /// </summary>
        [DisplayName("设置审核人员角色"), HttpPost, ApiDescriptionSettings(Name = "Set")]
        public virtual async Task<bool> SetAsync(SetAuditRolesRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            bool isComplete = false;
            // 场景Id-名称数据库获取Id
            if (request.Id == 0 && request.SceneId.HasVal() && request.Name.HasVal())
            {
                // When no row matches, FirstAsync returns the default 0, so Id stays 0 and the
                // Sequence lookup below still gets its chance.
                request.Id = await _repository.AsQueryable()
                    .Where(x => x.SceneId == request.SceneId && x.Name == request.Name).Select(x => x.Id).FirstAsync(cancellationToken);
            }
            // 场景Id-序号从数据库获取Id
            if (request.Id == 0 && request.SceneId.HasVal() && request.Sequence.HasVal())
            {
                // This runs only if the Name lookup found nothing. For example, SceneId 3 with
                // Sequence 2 matching row 18 sets Id to 18.
                request.Id = await _repository.AsQueryable()
                    .Where(x => x.SceneId == request.SceneId && x.Sequence == request.Sequence).Select(x => x.Id).FirstAsync(cancellationToken);
            }
            // Example: Id 0, SceneId 3 and Name A matching row 17 resolve Id 17 and update that
            // row. If another row in scene 3 already holds the request's Sequence, UpdateAsync
            // throws D6009.
            if (request.Id > 0)
            {
                isComplete = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
            }
            if (isComplete)
            {
                isComplete = await UpdateAsync(request, cancellationToken);
            }
            else
            {
                // This is reached for Id 0 after both lookups failed, or for a positive Id with no
                // row. AddAsync still rejects a clash on SceneId with Name or Sequence.
                isComplete = (await AddAsync(request, cancellationToken)).Item1;
            }
            return isComplete;
        }

        /// <summary>
        /// 同步审核人员角色
        /// </summary>
        [DisplayName("同步审核人员角色"), NonAction]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetAuditRolesRequest> request, CancellationToken cancellationToken = default)
        {
            // A message fitting neither branch, such as a delete with BusinessId 0 or an upsert
            // with no Data, keeps this Fail result and returns false.
            var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            if (request.IsDeleted && request.BusinessId > 0)
            {
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
                // A row that is already absent counts as deleted. The short-circuit also keeps
                // DeleteAsync, which throws D5005 on a missing row, from running in that case.
                result = !exists || await DeleteAsync(new KeyAuditRolesRequest { Id = request.BusinessId }, cancellationToken) ?
                    SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
                    SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if (!request.IsDeleted && request.Data.HasVal())
            {
                // 如果包含业务ID，强制赋值
                if (request.BusinessId > 0)
                {
                    // BusinessId is only a starting point, because a natural-key match below
                    // replaces Data.Id. For example, BusinessId 5 with a SceneId and Name matching
                    // row 9 ends up updating row 9 and reporting BusinessId 9.
                    request.Data.Id = request.BusinessId;
                }

                bool exist = false;
                bool isGetId = false;
                // 场景Id-名称数据库获取Id
                if (!isGetId && request.Data.SceneId.HasVal() && request.Data.Name.HasVal())
                {
                    // The SceneId and Name pair is tried first. A match both marks the row as
                    // existing and fetches its Id.
                    exist = await _repository.IsAnyAsync(x =>
                        x.SceneId == request.Data.SceneId && x.Name == request.Data.Name,
                        cancellationToken);
                    if (exist)
                    {
                        request.Data.Id = await _repository.AsQueryable()
                            .Where(x => x.SceneId == request.Data.SceneId && x.Name == request.Data.Name).Select(x => x.Id).FirstAsync(cancellationToken);
                        if (request.Data.Id > 0)
                        {
                            request.BusinessId = request.Data.Id;
                            // isGetId skips the Sequence lookup once the Name pair has resolved an
                            // Id, so Name wins when the two keys point at different rows.
                            isGetId = true;
                        }
                    }
                }
                // 场景Id-序号从数据库获取Id
                if (!isGetId && request.Data.SceneId.HasVal() && request.Data.Sequence.HasVal())
                {
                    // This is reached only when the Name pair did not resolve an Id, and it
                    // overwrites exist from the Name check.
                    exist = await _repository.IsAnyAsync(x =>
                        x.SceneId == request.Data.SceneId && x.Sequence == request.Data.Sequence,
                        cancellationToken);
                    if (exist)
                    {
                        request.Data.Id = await _repository.AsQueryable()
                            .Where(x => x.SceneId == request.Data.SceneId && x.Sequence == request.Data.Sequence).Select(x => x.Id).FirstAsync(cancellationToken);
                        if (request.Data.Id > 0)
                        {
                            request.BusinessId = request.Data.Id;
                            isGetId = true;
                        }
                    }
                }
                // The plain Id check runs only when neither natural key matched, so a forced
                // BusinessId is used just when the key fields find nothing.
                if (!exist && request.Data.Id > 0)
                {
                    exist = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
                }
                if (exist)
                {
                    // BusinessId is set to the row actually written, so the published result
                    // carries the local Id.
                    request.BusinessId = request.Data.Id;
                    // D6009 thrown by UpdateAsync, and likewise by AddAsync below, is not turned
                    // into a Fail result here. It propagates out of SyncAsync as an exception.
                    result = (await UpdateAsync(request.Data, cancellationToken)) ?
                        SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
                        SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else
                {
                    var tuple = await AddAsync(request.Data, cancellationToken);
                    if (tuple.Item1)
                    {
                        // The new row's Id from AddAsync becomes BusinessId for the published
                        // result.
                        request.BusinessId = tuple.Item2;
                    }
                    result = (tuple.Item1) ?
                        SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
                        SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }
            // True is returned only for a successful sync with a non-blank ResultEventId, after
            // the result has been published. Otherwise the method returns false, even if data was
            // written.
            if (result != null && result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除审核人员角色
        /// </summary>
        [DisplayName("删除审核人员角色"), HttpDelete, ApiDescriptionSettings(Name = "Delete")]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyAuditRolesRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            if (!(await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken)))
            {
                // A missing row throws D5005 instead of returning false.
                throw Oops.Oh(ErrorCode.D5005);
            }
            return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="request">数据对象</param>
        /// <param name="cancellationToken">==取消操作通知==</param>
        /// <returns>是否操作成功</returns>
        private async Task<(bool, long)> AddAsync(SetAuditRolesRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            // Any existing row in the same scene with the same Name, or (in the next check) the
            // same Sequence, blocks the insert with D6009. For example, adding scene 3 with
            // Sequence 2 throws when row 18 already has scene 3 and Sequence 2.
            if (await _repository.IsAnyAsync(x => x.SceneId == request.SceneId && x.Name == request.Name, cancellationToken))
            {
                throw Oops.Oh(ErrorCode.D6009);
            }
            if (await _repository.IsAnyAsync(x => x.SceneId == request.SceneId && x.Sequence == request.Sequence, cancellationToken))
            {
                throw Oops.Oh(ErrorCode.D6009);
            }
            // Mapster copies the request onto a new entity, so an Id set on the request goes into
            // the insert.
            var entity = request.Adapt<AuditRoles>();
            bool result = false;
            if (entity.HasVal())
            {
                // Success needs a true insert and a positive entity.Id afterwards; otherwise
                // (false, 0) comes back.
                if (await _repository.InsertAsync(entity, cancellationToken))
                {
                    result = entity.Id > 0;
                }
            }
            return (result, result ? entity.Id : 0);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="request">数据对象</param>
        /// <param name="cancellationToken">==取消操作通知==</param>
        /// <returns>是否操作成功</returns>
        private async Task<bool> UpdateAsync(SetAuditRolesRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            // These are the same uniqueness checks as in AddAsync, but rows with the request's own
            // Id are excluded, so keeping a row's current Name or Sequence passes.
            if (await _repository.IsAnyAsync(x => x.SceneId == request.SceneId && x.Name == request.Name && x.Id != request.Id, cancellationToken))
            {
                throw Oops.Oh(ErrorCode.D6009);
            }
            if (await _repository.IsAnyAsync(x => x.SceneId == request.SceneId && x.Sequence == request.Sequence && x.Id != request.Id, cancellationToken))
            {
                throw Oops.Oh(ErrorCode.D6009);
            }
            var entity = request.Adapt<AuditRoles>();
            bool result = false;
            if (entity.HasVal())
            {
                // IgnoreColumns skips null properties of the mapped entity, so fields left out
                // keep their stored values. The entity's Id picks the row, and success means at
                // least one row changed.
                result = (await _repository.AsUpdateable(entity).IgnoreColumns(true, false, false)
                    .ExecuteCommandAsync(cancellationToken)) > 0;
            }
            return result;
        }

    }
}
