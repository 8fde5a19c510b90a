/*
 * Serves AuditScene rows as dynamic API endpoints over one SqlSugar repository. Page, list and get
 * read rows and project them into response types. SetAsync and SyncAsync first settle on a target
 * Id. They then pick the private UpdateAsync or AddAsync, and both helpers keep Name unique across
 * rows by throwing D3001. SyncAsync is not routed as an HTTP action: it applies an incoming change
 * and, on success, publishes the result to the event in ResultEventId. DeleteAsync serves both the
 * HTTP delete endpoint and the delete branch of SyncAsync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Furion;
using Furion.DataEncryption;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using NStandard;
using SqlSugar;
using RenneVik;
using RenneVik.CAP;
using RenneVik.CBP.Abstraction;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Extensions;
using RenneVik.Request;
using RenneVik.Service;

using RenneVik.Warehouse;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 审核场景服务类
    /// </summary>
    [Description("审核场景服务类")]
    [DisplayName("审核场景服务类")]
    [ApiDescriptionSettings("Warehouse", Module = "wh")]
    public class AuditSceneService : BaseService, IDynamicApiController, IAuditSceneService, ITransient
    {
        private readonly IServiceProvider _provider;
        /// <summary>
        /// Every read and write in this class goes through this repository, so all queries target
        /// AuditScene rows only.
        /// </summary>
        private readonly ISqlSugarRepository<AuditScene> _repository;
        /// <summary>
        /// 初始化一个<see cref="AuditSceneService"/>类型的新实例
        /// </summary>
        public AuditSceneService(
            IServiceProvider provider,
        ISqlSugarRepository<AuditScene> repository)
            : base(provider)
        {
            _provider = provider;
            _repository = repository;
        }

        /// <summary>
        /// 获取审核场景分页列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [HttpPost, ApiDescriptionSettings(Name = "page"), DisplayName("获取审核场景分页列表")]
        public virtual async Task<IPagedList<AuditSceneItemResponse>> PageAsync(PageAuditSceneRequest request, CancellationToken cancellationToken = default)
        {
            // Ordering follows the sort settings carried by the request and falls back to the Id
            // column when none are given. The same request then drives paging and the mapping to
            // AuditSceneItemResponse.
            var query = _repository.AsQueryable()
                .OrderBuilder(request, defaultSortField: "Id", defaultSortOrder: true);

            return await query.ToPagedListAsync<AuditScene, AuditSceneItemResponse>(request, cancellationToken);
        }



        /// <summary>
        /// 获取审核场景列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [HttpPost, ApiDescriptionSettings(Name = "list"), DisplayName("获取审核场景列表")]
        public virtual async Task<IEnumerable<AuditSceneItemResponse>> GetListAsync(ListAuditSceneRequest request, CancellationToken cancellationToken = default)
        {
            // Select<T> maps columns to AuditSceneItemResponse by name inside the query, so no
            // AuditScene entities are built first.
            return await _repository.AsQueryable()
                .Select<AuditSceneItemResponse>()
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取单条审核场景对象实例
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [HttpGet, ApiDescriptionSettings(Name = "Get"), DisplayName("获取单条审核场景对象实例")]
        public virtual Task<AuditSceneResponse> GetAsync([FromQuery] KeyAuditSceneRequest request, CancellationToken cancellationToken = default)
        {
            // A null request is rejected with D0009 before any query runs. The same guard opens
            // SetAsync, DeleteAsync, AddAsync and UpdateAsync.
            if (request is null) throw Oops.Oh(ErrorCode.D0009);
            //直接使用Select映射
            return _repository.AsQueryable()
                .Where(x => x.Id == request.Id)
                .Select<AuditSceneResponse>()
                .FirstAsync(cancellationToken);
        }

        /// <summary>
        /// 设置审核场景
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken">取消标志</param>
        /// <returns></returns>
        [HttpPost, ApiDescriptionSettings(Name = "Set"), DisplayName("设置审核场景")]
        public virtual async Task<bool> SetAsync(SetAuditSceneRequest request, CancellationToken cancellationToken = default)
        {
            // The request is changed in place below, because its Id may be filled from a name
            // lookup. That Id then travels into the entity mapped by UpdateAsync.
            if (request is null) throw Oops.Oh(ErrorCode.D0009);
            var result = false;
            //如果业务主键为零，且扩展名称有值
            if (request.Id == 0 && request.Name.HasVal())
            {
                // This makes SetAsync an upsert by name. With Id 0 and Name "A", an existing row
                // (7, "A") sets Id to 7, so the update branch runs. If no row has that name, the
                // add path runs instead.
                request.Id = await _repository.AsQueryable()
                    .Where(x => x.Name == request.Name)
                    .Select(x => x.Id)
                    .FirstAsync(cancellationToken);
            }
            //如果存在则更新
            if (request.Id > 0
                && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                // An update happens only when the Id is positive and the row really exists. A
                // positive Id with no matching row falls through to AddAsync, and so does an Id of
                // zero or below.
                result = await UpdateAsync(request, cancellationToken);
            }
            else
            {
                // The new Id from AddAsync is dropped here, so callers of SetAsync see only
                // success or failure. A duplicate Name still surfaces as a D3001 exception, not as
                // false.
                var (res, id) = await AddAsync(request, cancellationToken);
                result = res;
            }
        
            return result;
        }

        /// <summary>
        /// 同步审核场景
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [NonAction, DisplayName("同步审核场景")]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetAuditSceneRequest> request, CancellationToken cancellationToken = default)
        {
            // Starts as Fail. If the request is neither a delete with a BusinessId nor a
            // non-delete carrying Data, it stays Fail and nothing is published.
            var result = RenneVik.SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            //判断是否删除数据
            if (request.IsDeleted && request.BusinessId > 0)
            {
                //优先使用对方的业务主键BusinessId（也就是当前的业务主键Id）
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
                // Deleting a row that is already absent counts as Success, so a repeated delete
                // message still reports Success. Otherwise DeleteAsync checks existence again, and
                // its boolean decides the outcome.
                result = !exists || await DeleteAsync(new KeyAuditSceneRequest { Id = request.BusinessId }, cancellationToken) 
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) 
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if(!request.IsDeleted && request.Data.HasVal())
            {
                //优先使用对方的业务主键BusinessId（也就是当前的业务主键Id）
                if(request.BusinessId > 0) { request.Data.Id = request.BusinessId; }
                //其次使用名称匹配已有记录
                if(request.Data.Name.HasVal()
                    && await _repository.IsAnyAsync(x => x.Name == request.Data.Name, cancellationToken))
                {
                    // A row found by Name overrides the Id just taken from BusinessId. For
                    // example, with BusinessId 5 and an existing row (12, Data.Name), both Data.Id
                    // and BusinessId end up as 12, and row 12 is updated.
                    request.Data.Id = await _repository.AsQueryable()
                        .Where(x => x.Name == request.Data.Name)
                        .Select(x => x.Id)
                        .FirstAsync(cancellationToken);
                    if(request.Data.Id > 0) { request.BusinessId = request.Data.Id; }
                }
                //如果Id大于零，且该Id的记录存在，则更新
                if (request.Data.Id > 0
                    && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken))
                {
                    //设置Id，大于零则更新，否则新建
                    request.BusinessId = request.Data.Id;
                    // The result is built after BusinessId is set, so the published result names
                    // the local row. Any D0009 or D3001 thrown by the helpers leaves SyncAsync as
                    // an exception instead of becoming a Fail result.
                    result = await UpdateAsync(request.Data, cancellationToken) 
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) 
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else
                {
                    // This branch runs when Data.Id is not positive or names no existing row. On
                    // failure, BusinessId keeps its incoming value, and the Fail result carries
                    // that value.
                    var (res, id) = await AddAsync(request.Data, cancellationToken);
                    //新建成功，则返回相应数据，方便对方更新
                    if(res){ request.BusinessId = id; }
                    result = res 
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) 
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }

            //如果需要汇报同步结果
            if (result != null && result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                // A result is published only for a Success with a non-blank ResultEventId. The
                // return value tells whether a result was published, so a successful sync without
                // ResultEventId still returns false.
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除审核场景
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [HttpDelete, ApiDescriptionSettings(Name = "Delete"), DisplayName("删除审核场景")]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyAuditSceneRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw Oops.Oh(ErrorCode.D0009);
            //判断是否存在
            if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                // A missing row is an error here. SyncAsync checks existence first, so its delete
                // path normally avoids this throw.
                throw Oops.Oh(ErrorCode.D1002);
            }

            // The returned boolean is the repository's own delete result for rows with this Id.
            return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
        }

        /// <summary>
        /// Inserts a new row and returns a pair: a success flag and the new Id, with the Id set to
        /// 0 whenever the flag is false.
        /// </summary>
        private async Task<(bool, long)> AddAsync(SetAuditSceneRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw Oops.Oh(ErrorCode.D0009);

            //判断是否存在
            if (await _repository.IsAnyAsync(x => x.Name == request.Name, cancellationToken))
            {
                // Any existing row with the same Name blocks the insert with D3001, whatever its
                // Id.
                throw Oops.Oh(ErrorCode.D3001);
            }

            var info = request.Adapt<AuditScene>();
            var result = false;
            if (info.HasVal())
            {
                //保存基础信息
                if (await _repository.InsertAsync(info, cancellationToken))
                {
                    // Success needs both the insert to report true and the mapped entity to hold a
                    // positive Id afterwards. That Id is what the tuple returns.
                    result = info.Id > 0;
                }

            }
            return (result, result ? info.Id : 0);
        }

        private async Task<bool> UpdateAsync(SetAuditSceneRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw Oops.Oh(ErrorCode.D0009);

            //判断除自身外是否存在
            if (await _repository.IsAnyAsync(x => x.Name == request.Name && x.Id != request.Id, cancellationToken))
            {
                // The name check leaves out the row being updated. Row 7 can keep its own Name,
                // but taking the Name already used by row 9 throws D3001.
                throw Oops.Oh(ErrorCode.D3001);
            }

            // The whole request, Id included, is mapped onto the entity, and AsUpdateable locates
            // the row to change by that primary key.
            var info = request.Adapt<AuditScene>();
            var result = false;
            // Because ignoreAllNullColumns is set, null properties are left out of the update, so
            // a field left null keeps its stored value. Empty or whitespace strings are still
            // written. The call counts as a success only if at least one row changed.
            if (info.HasVal())
            {
                //保存基础信息
                result = await _repository.AsUpdateable(info)
                    .IgnoreColumns(
                        ignoreAllNullColumns: true,
                        ignoreNowTime: false,
                        ignoreEmptyStringAndWhiteSpace: false
                        )
                    .ExecuteCommandAsync(cancellationToken) > 0;
            }
            return result;
        }
    }
}
