/*
 * Exposes ApplyObject rows as a Warehouse web API with paged and full listing, a single fetch, an
 * upsert and a delete, plus a non-routed sync entry for replicated changes. SetAsync and SyncAsync
 * both choose between the private UpdateAsync and AddAsync by checking whether a row with the
 * given Id already exists. Both helpers map the request onto an ApplyObject entity with Mapster
 * before writing. SyncAsync reuses DeleteAsync for delete messages and, on success, publishes a
 * SyncResult carrying the local row Id through the inherited MessageCenter. All database access
 * goes through the one injected repository.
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
    /// ApplyObject服务类
    /// </summary>
    [Description("ApplyObject服务类"), DisplayName("ApplyObject服务类")]
    [ApiDescriptionSettings("Warehouse", Module = "wh")]
    public class ApplyObjectService : BaseService, IApplyObjectService
    {
        /// <summary>
        /// 服务提供者
        /// </summary>
        private readonly IServiceProvider _provider;
        /// <summary>
        /// 仓储接口
        /// </summary>
        private readonly ISqlSugarRepository<ApplyObject> _repository;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="provider">服务提供者</param>
        /// <param name="repository">仓储接口</param>
        public ApplyObjectService(IServiceProvider provider, ISqlSugarRepository<ApplyObject> repository) : base(provider)
        {
            _provider = provider;
            // Every read and write in this class runs through this repository, and no other data
            // source is used.
            _repository = repository;
        }

        /// <summary>
        /// 获取ApplyObject分页列表
        /// </summary>
        [DisplayName("获取ApplyObject分页列表"), HttpPost, ApiDescriptionSettings(Name = "page")]
        public virtual async Task<IPagedList<ApplyObjectItemResponse>> PageAsync(PageApplyObjectRequest request, CancellationToken cancellationToken = default)
        {
            // Sorting is built by OrderBuilder from the request, with the Id column name passed
            // in. ToPagedListAsync then applies the request's paging and maps each ApplyObject to
            // ApplyObjectItemResponse.
            return await _repository.AsQueryable().OrderBuilder(
                request, string.Empty, nameof(ApplyObject.Id), true)
                .ToPagedListAsync<ApplyObject, ApplyObjectItemResponse>(request, cancellationToken);
        }

        /// <summary>
        /// 获取ApplyObject列表
        /// </summary>
        [DisplayName("获取ApplyObject列表"), HttpPost, ApiDescriptionSettings(Name = "list")]
        public virtual async Task<IEnumerable<ApplyObjectItemResponse>> GetListAsync(ListApplyObjectRequest request, CancellationToken cancellationToken = default)
        {
            // Returns every ApplyObject row projected to the item response, with no filter,
            // ordering or paging, so the result grows with the table.
            return await _repository.AsQueryable().Select<ApplyObjectItemResponse>()
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取单条ApplyObject对象实例
        /// </summary>
        [DisplayName("获取单条ApplyObject对象实例"), HttpGet, ApiDescriptionSettings(Name = "Get")]
        public virtual Task<ApplyObjectResponse> GetAsync([FromQuery] KeyApplyObjectRequest request, CancellationToken cancellationToken = default)
        {
            // GetAsync is not async, so a null request throws as soon as the method is called
            // rather than inside the returned task.
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            // SqlSugar's FirstAsync yields the default value when no row matches, so an unknown Id
            // produces null instead of an error, unlike DeleteAsync.
            return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<ApplyObjectResponse>()
                .FirstAsync(cancellationToken);
        }

        /// <summary>
        /// 设置ApplyObject
        /// </summary>
        [DisplayName("设置ApplyObject"), HttpPost, ApiDescriptionSettings(Name = "Set")]
        public virtual async Task<bool> SetAsync(SetApplyObjectRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            bool isComplete = false;
            // Only a positive Id is looked up; an Id of 0 or below goes straight to AddAsync.
            if (request.Id > 0)
            {
                isComplete = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
            }
            // Example: Id 42 with row 42 present updates that row. Id 42 with no such row falls to
            // AddAsync, with the mapped entity still carrying 42. Id 0 inserts a new row.
            if (isComplete)
            {
                isComplete = await UpdateAsync(request, cancellationToken);
            }
            else
            {
                // Only the success flag of AddAsync's tuple is returned here; the new Id in the
                // second slot is dropped, while SyncAsync keeps it.
                isComplete = (await AddAsync(request, cancellationToken)).Item1;
            }
            return isComplete;
        }

        /// <summary>
        /// 同步ApplyObject
        /// </summary>
        [DisplayName("同步ApplyObject"), NonAction]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetApplyObjectRequest> request, CancellationToken cancellationToken = default)
        {
            // Starting from Fail means a message that matches neither branch below, including an
            // upsert with no Data, leaves a Fail result and makes the method return false without
            // publishing.
            var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            // A delete needs a positive BusinessId; a delete flag with BusinessId zero writes
            // nothing, even when data is present.
            if (request.IsDeleted && request.BusinessId > 0)
            {
                // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
                // Because of the short-circuit, DeleteAsync only runs when the row exists, so its
                // D5005 not-found throw is not reached from here. A false result from the
                // repository delete gives Fail.
                result = !exists || await DeleteAsync(new KeyApplyObjectRequest { Id = request.BusinessId }, cancellationToken) ?
                    SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
                    SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if (!request.IsDeleted && request.Data.HasVal())
            {
                // 如果包含业务ID，强制赋值
                if (request.BusinessId > 0)
                {
                    // Data.Id now names the target row. For example, BusinessId 42 with Data.Id 7
                    // makes the existence check and the write below use 42.
                    request.Data.Id = request.BusinessId;
                }

                bool exist = false;
                if (!exist && request.Data.Id > 0)
                {
                    // With Data.Id 0 the existence check is skipped and the record is inserted as
                    // new.
                    exist = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
                }
                if (exist)
                {
                    // BusinessId is refreshed before the result is built, so the published
                    // SyncResult carries the local row Id that was written.
                    request.BusinessId = request.Data.Id;
                    result = (await UpdateAsync(request.Data, cancellationToken)) ?
                        SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
                        SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else
                {
                    var tuple = await AddAsync(request.Data, cancellationToken);
                    if (tuple.Item1)
                    {
                        // On insert, BusinessId takes the Id reported back by AddAsync, so the
                        // published result names the new row.
                        request.BusinessId = tuple.Item2;
                    }
                    result = (tuple.Item1) ?
                        SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
                        SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }
            // True is returned only when the sync succeeded and a ResultEventId was supplied. A
            // successful write without an event Id still returns false.
            if (result != null && result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除ApplyObject
        /// </summary>
        [DisplayName("删除ApplyObject"), HttpDelete, ApiDescriptionSettings(Name = "Delete")]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyApplyObjectRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            if (!(await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken)))
            {
                // Deleting an Id that has no row throws D5005 instead of returning false.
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
        private async Task<(bool, long)> AddAsync(SetApplyObjectRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            // Mapster copies the request's matching properties onto a new ApplyObject, including
            // Id, so a caller-set Id travels into the insert.
            var entity = request.Adapt<ApplyObject>();
            bool result = false;
            if (entity.HasVal())
            {
                // Success needs both a true insert result and a positive entity.Id afterwards.
                // Otherwise the tuple is (false, 0).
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
        private async Task<bool> UpdateAsync(SetApplyObjectRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw Oops.Oh(ErrorCode.D5000);
            // The entity's Id selects the row to update, so the request must carry the Id of an
            // existing row.
            var entity = request.Adapt<ApplyObject>();
            bool result = false;
            if (entity.HasVal())
            {
                // IgnoreColumns with its first argument true leaves null-valued properties out of
                // the UPDATE, so fields the request omits keep their stored values. Success means
                // at least one row was affected.
                result = (await _repository.AsUpdateable(entity).IgnoreColumns(true, false, false)
                    .ExecuteCommandAsync(cancellationToken)) > 0;
            }
            return result;
        }

    }
}
