/*
 * Serves BorrowRecordBack rows as dynamic API endpoints over one SqlSugar repository. SetAsync and
 * SyncAsync pick the private UpdateAsync or AddAsync by checking whether a positive Id names an
 * existing row. Records are matched by Id alone, and no field is checked for uniqueness. AddAsync
 * writes the database-generated identity back onto the entity, so SyncAsync can report the new Id.
 * SyncAsync is excluded from HTTP routing and publishes a successful result to the event in
 * ResultEventId.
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
    /// 还库记录服务类
    /// </summary>
    [Description("还库记录服务类")]
    [DisplayName("还库记录服务类")]
    [ApiDescriptionSettings("Warehouse", Module = "wh")]
    public class BorrowRecordBackService : IDynamicApiController, IBorrowRecordBackService, ITransient
    {
        private readonly IServiceProvider _provider;
        /// <summary>
        /// Every query and write in this class targets BorrowRecordBack rows through this
        /// repository.
        /// </summary>
        private readonly ISqlSugarRepository<BorrowRecordBack> _repository;
        /// <summary>
        /// 初始化一个<see cref="BorrowRecordBackService"/>类型的新实例
        /// </summary>
        public BorrowRecordBackService(
            IServiceProvider provider,
        ISqlSugarRepository<BorrowRecordBack> repository)
        {
            _provider = provider;
            _repository = repository;
        }

        /// <summary>
        /// 获取还库记录分页列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [HttpPost, ApiDescriptionSettings(Name = "page"), DisplayName("获取还库记录分页列表")]
        public virtual async Task<IPagedList<BorrowRecordBackItemResponse>> PageAsync(PageBorrowRecordBackRequest request, CancellationToken cancellationToken = default)
        {
            // Sorting follows the request's sort settings and falls back to the Id column. The
            // same request then supplies the page window used by ToPagedListAsync.
            var query = _repository.AsQueryable()
                .OrderBuilder(request, defaultSortField: "Id", defaultSortOrder: true);

            return await query.ToPagedListAsync<BorrowRecordBack, BorrowRecordBackItemResponse>(request, cancellationToken);
        }



        /// <summary>
        /// 获取还库记录列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [HttpPost, ApiDescriptionSettings(Name = "list"), DisplayName("获取还库记录列表")]
        public virtual async Task<IEnumerable<BorrowRecordBackItemResponse>> GetListAsync(ListBorrowRecordBackRequest request, CancellationToken cancellationToken = default)
        {
            // Columns are mapped to BorrowRecordBackItemResponse by name inside the query through
            // Select<T>.
            return await _repository.AsQueryable()
                .Select<BorrowRecordBackItemResponse>()
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取单条还库记录对象实例
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [HttpGet, ApiDescriptionSettings(Name = "Get"), DisplayName("获取单条还库记录对象实例")]
        public virtual Task<BorrowRecordBackResponse> GetAsync([FromQuery] KeyBorrowRecordBackRequest request, CancellationToken cancellationToken = default)
        {
            // A null request is rejected with D0009. SetAsync, DeleteAsync, AddAsync and
            // UpdateAsync open with the same guard.
            if (request is null) throw Oops.Oh(ErrorCode.D0009);
            //直接使用Select映射
            return _repository.AsQueryable()
                .Where(x => x.Id == request.Id)
                .Select<BorrowRecordBackResponse>()
                .FirstAsync(cancellationToken);
        }

        /// <summary>
        /// 设置还库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken">取消标志</param>
        /// <returns></returns>
        [HttpPost, ApiDescriptionSettings(Name = "Set"), DisplayName("设置还库记录")]
        public virtual async Task<bool> SetAsync(SetBorrowRecordBackRequest request, CancellationToken cancellationToken = default)
        {
            // The choice below depends only on Id. For example, Id 15 with row 15 present updates
            // it, while Id 15 with no such row, or Id 0, inserts a new row.
            if (request is null) throw Oops.Oh(ErrorCode.D0009);
            var result = false;
            //如果存在则更新
            if (request.Id > 0
                && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                // UpdateAsync writes only the non-null fields of the mapped entity, so a partial
                // request keeps the other stored values.
                result = await UpdateAsync(request, cancellationToken);
            }
            else
            {
                // The generated identity returned by AddAsync is dropped here, so SetAsync callers
                // see only the success flag.
                var (res, id) = await AddAsync(request, cancellationToken);
                result = res;
            }
        
            return result;
        }

        /// <summary>
        /// 同步还库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [NonAction, DisplayName("同步还库记录")]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetBorrowRecordBackRequest> request, CancellationToken cancellationToken = default)
        {
            // The result stays Fail unless a branch below succeeds. A non-delete request without
            // Data, or a delete without a positive BusinessId, ends with nothing published and
            // returns false.
            var result = RenneVik.SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            //判断是否删除数据
            if (request.IsDeleted && request.BusinessId > 0)
            {
                //优先使用对方的业务主键BusinessId（也就是当前的业务主键Id）
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
                // A delete for a row that is already gone reports Success. Otherwise the outcome
                // is DeleteAsync's boolean, and DeleteAsync throws D1002 if the row disappears
                // between the two checks.
                result = !exists || await DeleteAsync(new KeyBorrowRecordBackRequest { Id = request.BusinessId }, cancellationToken) 
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) 
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if (!request.IsDeleted && request.Data.HasVal())
            {
                //优先使用对方的业务主键BusinessId（也就是当前的业务主键Id）
                if(request.BusinessId > 0) { request.Data.Id = request.BusinessId; }
                //如果Id大于零，且该Id的记录存在，则更新
                if (request.Data.Id > 0
                    && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken))
                {
                    //设置Id，大于零则更新，否则新建
                    request.BusinessId = request.Data.Id;
                    // The result is built after BusinessId is set to Data.Id, so the published
                    // result names the updated local row.
                    result = await UpdateAsync(request.Data, cancellationToken) 
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) 
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else
                {
                    // For example, BusinessId 40 with no local row 40 lands here. After a
                    // successful insert, BusinessId becomes the identity the insert returned, and
                    // the Success result carries it. On failure, the incoming BusinessId is kept.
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
                // return value tells whether a result was published, not whether the sync itself
                // succeeded.
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除还库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [HttpDelete, ApiDescriptionSettings(Name = "Delete"), DisplayName("删除还库记录")]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyBorrowRecordBackRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw Oops.Oh(ErrorCode.D0009);
            //判断是否存在
            if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                // A missing Id is an error for the HTTP delete, unlike the sync path, which treats
                // an absent row as already deleted.
                throw Oops.Oh(ErrorCode.D1002);
            }

            // Returns the repository's own delete result for rows with this Id.
            return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
        }

        /// <summary>
        /// Inserts a row and returns a pair: a success flag and the new identity, with 0 when the
        /// insert does not yield a positive Id.
        /// </summary>
        private async Task<(bool, long)> AddAsync(SetBorrowRecordBackRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw Oops.Oh(ErrorCode.D0009);


            // The request is mapped to a new entity, so the request object itself is left
            // unchanged by the insert.
            var info = request.Adapt<BorrowRecordBack>();
            var result = false;
            // The identity returned by InsertReturnBigIdentityAsync is stored on info.Id, and only
            // a positive identity counts as success.
            if (info.HasVal())
            {
                //保存基础信息
                result = (info.Id = await _repository.InsertReturnBigIdentityAsync(info, cancellationToken)) > 0;

            }
            // The Id comes from the entity just written, so it is the database-assigned identity,
            // not the Id sent in the request.
            return (result, result ? info.Id : 0);
        }

        private async Task<bool> UpdateAsync(SetBorrowRecordBackRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw Oops.Oh(ErrorCode.D0009);


            // The request's Id is carried onto the entity, and AsUpdateable uses that primary key
            // to find the row.
            var info = request.Adapt<BorrowRecordBack>();
            var result = false;
            // Null properties are skipped because of ignoreAllNullColumns, while empty or
            // whitespace strings are still written. The update succeeds only if at least one row
            // changed.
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
