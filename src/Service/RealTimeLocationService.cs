/*
 * Keeps the stock quantity of each material at each storage location as RealTimeLocation rows
 * (material id, location id, Num) and exposes paging, listing, single fetch, set and delete over
 * HTTP, plus non-action methods for stock changes, moves and sync. SetCombineLocationAsync and
 * MoveByMaterialAsync both load every row of one material into memory and change Num on those
 * objects. They then delete rows whose Num fell to zero or below and upsert the rest, in two
 * separate repository calls. SetAsync and SyncAsync choose between UpdateAsync and AddAsync by
 * checking whether the id already exists. SyncAsync also handles deletes and publishes a result
 * event when the sync completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Furion.FriendlyException;

using Mapster;

using Microsoft.AspNetCore.Mvc;

using SqlSugar;

using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 物资仓储存储服务类
    /// </summary>
    [Description("物资仓储存储服务类")]
    [DisplayName("物资仓储存储服务类")]
    [ApiDescriptionSettings("Warehouse", Module = "wh")]
    public partial class RealTimeLocationService : BaseService, IRealTimeLocationService
    {
        private readonly IServiceProvider _provider;

        /// <summary>
        /// Every method reads and writes the RealTimeLocation rows through this repository.
        /// </summary>
        private readonly ISqlSugarRepository<RealTimeLocation> _repository;
        /// <summary>
        /// 合并位置信息的核心方法
        /// </summary>
        /// <param name="materialId"></param>
        /// <param name="materialInfo"></param>
        /// <param name="newLocation"></param>
        /// <param name="isAdd"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        [NonAction]
        [DisplayName("合并位置信息的核心方法")]
        public async Task<bool> SetCombineLocationAsync(
            long materialId, 
            string materialInfo, 
            List<LocationItem> newLocation, 
            bool isAdd,
            CancellationToken cancellationToken = default
        )
        {
            // A material id of zero or less, or an empty location list, fails at once with error
            // D1000 before any query runs.
            if (materialId <= 0 || newLocation.IsEmpty())
            {
                throw Oops.Oh(ErrorCode.D1000);
            }
                        

            // The loaded rows are the working set: later steps change Num on these objects or
            // append new ones, and the final delete and upsert write them back.
            var _items = await _repository.AsQueryable()
                   .Where(g => g.MaterialId == materialId)
                   .ToListAsync(cancellationToken)
                   .ConfigureAwait(false);

            // The fast path applies only when the material has no stored rows and the call adds
            // stock. Entries with the same location id are merged into one row, as below.
            if (!_items.HasVal() && isAdd && newLocation.HasVal())
            {
                // 如果没有找到物料的仓储记录，则直接插入
                return await _repository.InsertRangeAsync(newLocation.GroupBy(s => s.Id).Select(g => new RealTimeLocation
                {
                    MaterialId = materialId,   
                    LocationId = g.Key,
                    Num = g.Sum(s => s.Num)
                }).ToList(), cancellationToken).ConfigureAwait(false);
            }

            // Entries with the same location id are merged and their quantities summed. For
            // example [{Id:5,Num:3},{Id:5,Num:4}] applies 7 to location 5.
            var reqData = newLocation
                 .GroupBy(x => x.Id)
                 .ToDictionary(g => g.Key, g => new { Id = g.Key, Num = g.Sum(x => x.Num) });

            // Points to the stored row for the current location in each loop pass, or is null when
            // the material has none there.
            RealTimeLocation? item = null;

            foreach (var kvp in reqData.Values)
            {
                // 尝试从库存中查找对应id的库位记录
                item = _items.FirstOrDefault(g => g.LocationId == kvp.Id);
                // A deduction may drive Num to zero, and such a row falls into the delete branch
                // below. A deduction larger than the stored quantity aborts the whole call before
                // anything is written to the database.
                if (item.HasVal() )
                {
                    // For a deduction, equal amounts are allowed and leave zero. With 5 stored,
                    // deducting 7 throws, while deducting 5 leaves 0 and the row is deleted below.
                    if (!isAdd && item.Num < kvp.Num)
                    {
                        throw new InvalidOperationException($"{materialInfo}库存不足，扣减失败！位置ID: {kvp.Id}");
                    }
                    // 该条库存数据库中存在，累加或扣减数量
                    item.Num = isAdd ? item.Num + kvp.Num : item.Num - kvp.Num;
                }
                else if (isAdd)
                {
                    // 如果没有相应的库存则直接插入
                    _items.Add(new RealTimeLocation
                    {
                        MaterialId = materialId,
                        LocationId = kvp.Id,
                        Num = kvp.Num
                    });
                }
                else
                {
                    // Deducting from a location with no row throws. Earlier passes changed only
                    // in-memory objects, so nothing has been written yet.
                    throw new InvalidOperationException($"{materialInfo}没有库存，扣减失败！位置ID: {kvp.Id}");
                }
            }

            // 应该进行更新数据库，更新库存

            if (_items.Any(g=> g.Num <= decimal.Zero))
            {
                // Only rows with a positive Id are passed to delete, so a row appended in this
                // call is never sent there. If the delete reports failure, the method returns
                // false before any upsert.
                if (!await _repository.DeleteAsync(_items.Where(g => g.Id > 0 && g.Num <= decimal.Zero).ToList(), cancellationToken)
                    .ConfigureAwait(false))
                {
                    return false;
                }
            }

            // Rows with positive Num are upserted, whether they were loaded and left unchanged,
            // adjusted, or newly appended.
            return await _repository.InsertOrUpdateAsync(_items.Where(g=> g.Num > decimal.Zero).ToList(), cancellationToken)
                .ConfigureAwait(false);
        }


        /// <summary>
        /// 移动指定仓储
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [NonAction]
        [DisplayName("移动指定仓储")]
        public async Task<bool> MoveByMaterialAsync(MoveInventoryDataRequest request, CancellationToken cancellationToken = default)
        {

            // 查询 原状态库存位置

            var _locationBos = await _repository.AsQueryable()
                   .Where(g => g.MaterialId == request.Id)
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

            // A material with no stored rows cannot be moved and fails with a localized error.
            if (!_locationBos.HasVal())
            {
                throw Oops.Oh(L.Get("Material_LocationDesc_Not_Exists", "物资库存信息不存在！"));
            }

            // 计算需求的库存量是否足够
            decimal _qty = decimal.Zero;
            // Adds up the stock at the source locations. For example, sources 1 and 2 holding 3
            // and 4 give 7, so targets asking for a total of 8 fail below.
            foreach (var locationBo in _locationBos.Where(locationBo => request.FromLocationIds.Any(g => g == locationBo.LocationId)))
            {
                _qty += locationBo.Num;
            }

            if (request.ToLocations.Sum(s=> s.Num) > _qty)
            {
                throw Oops.Oh(L.Get("Not_Enough_Stock", "可用库存不足"));
            }

             
            RealTimeLocation? item = null;


            // 配货核心循环

            foreach (var toLocation in request.ToLocations)
            {
                // Looks up the target's existing row before draining. If the target is also a
                // source, this is the same object, so both the draining and the increment apply to
                // it.
                item = _locationBos.FirstOrDefault(f => f.LocationId == toLocation.Id);
                var remaining = toLocation.Num;
                // Drains the sources in the order the rows were loaded until this target's amount
                // is covered. Moving 5 from sources holding 3 and 4 sets the first to 0, leaves 2
                // remaining, then takes 2 from the second, leaving 2 there.
                foreach (var locationBo in _locationBos.Where(locationBo => request.FromLocationIds.Any(g => g == locationBo.LocationId)))
                {
                    if (locationBo.Num >= remaining)
                    {
                        locationBo.Num -= remaining;
                        break;
                    }
                    else
                    {
                        remaining -= locationBo.Num;
                        locationBo.Num = decimal.Zero;
                    }
                }

                // The target gains the full requested amount, no matter which sources supplied it.
                if (item != null)
                {
                    item.Num += toLocation.Num;
                }
                else
                {
                    // The new row goes into the same list, so the final upsert writes it, and any
                    // later target with the same location id finds and increases it.
                    _locationBos.Add(new RealTimeLocation
                    {
                        MaterialId = request.Id,
                        LocationId = toLocation.Id,
                        Num = toLocation.Num,
                    });
                }
            }


            // 应该进行更新数据库，更新库存

            if (_locationBos.Any(f => f.Num <= decimal.Zero))
            {
                // Every row with Num at zero or below is deleted here, with no Id filter. A failed
                // delete returns false without upserting.
                if (!await _repository.DeleteAsync(_locationBos.Where(f => f.Num <= decimal.Zero).ToList(), cancellationToken)
                        .ConfigureAwait(false))
                {
                    return false;
                }

                // Drops the deleted rows from the list so the upsert below does not write them
                // back.
                _locationBos = _locationBos.Where(f => f.Num > decimal.Zero).ToList();
            }

            // Writes all remaining rows of the material, both changed and unchanged.
            return await _repository.InsertOrUpdateAsync(_locationBos, cancellationToken)
                .ConfigureAwait(false);
        }




        /// <summary>
        /// 初始化 <see cref="RealTimeLocationService"/> 类的新实例
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="repository"></param>
        public RealTimeLocationService(IServiceProvider provider, ISqlSugarRepository<RealTimeLocation> repository) : base(provider)
        {
            // The provider is also passed to the base class constructor.
            _provider = provider;
            _repository = repository;
        }

        /// <summary>
        /// 获取物资仓储存储分页列表
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns><see cref="Task{TResult}"/></returns>
        [ApiDescriptionSettings(Name = "page")]
        [HttpPost]
        [DisplayName("获取物资仓储存储分页列表")]
        public virtual async Task<IPagedList<RealTimeLocationItemResponse>> PageAsync(PageRealTimeLocationRequest request, CancellationToken cancellationToken = default)
        {
            // Applies the ordering taken from the request, then pages the query and projects each
            // row into the item response type.
            return await _repository
                .AsQueryable()
                .OrderBuilder(request)
                .ToPagedListAsync<RealTimeLocation, RealTimeLocationItemResponse>(request, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// 获取物资仓储存储列表
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns><see cref="IEnumerable{RealTimeLocationOutput}"/></returns>
        [ApiDescriptionSettings(Name = "list")]
        [HttpPost]
        [DisplayName("获取物资仓储存储列表")]
        public virtual async Task<IEnumerable<RealTimeLocationItemResponse>> GetListAsync(ListRealTimeLocationRequest request, CancellationToken cancellationToken = default)
        {
            // The query has no Where clause, so every row of the table is projected into the
            // response type.
            return await _repository.AsQueryable()
    .Select<RealTimeLocationItemResponse>()    .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取单条物资仓储存储对象实例
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns><see cref="Task{TResult}"/></returns>
        [ApiDescriptionSettings(Name = "Get")]
        [HttpGet]
        [DisplayName("获取单条物资仓储存储对象实例")]
        public virtual Task<RealTimeLocationResponse> GetAsync([FromQuery] KeyRealTimeLocationRequest request, CancellationToken cancellationToken = default)
        {
            // A null request fails with error D1000.
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D1000);
            }

            // Fetches the row by primary key and projects it into the response type.
            return _repository
                .AsQueryable()
                .Where(x => x.Id == request.Id)
                .Select<RealTimeLocationResponse>()
                .FirstAsync(cancellationToken);
        }

        /// <summary>
        /// 设置物资仓储存储
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [ApiDescriptionSettings(Name = "Set")]
        [HttpPost]
        [DisplayName("设置物资仓储存储")]
        public virtual async Task<bool> SetAsync(SetRealTimeLocationRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D1000);
            }

            var result = false;
            // Takes the update path only when the Id is positive and already stored. A request
            // with Id 42 that has no row goes to AddAsync and is inserted.
            var isUpdate = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
            if (isUpdate)
            {
                result = await UpdateAsync(request, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                // Only the success flag is returned, and the new id from the tuple is dropped.
                result = (await AddAsync(request, cancellationToken).ConfigureAwait(false)).Item1;
            }
            return result;
        }


        /// <summary>
        /// 同步物资仓储存储
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [NonAction]
        [DisplayName("同步物资仓储存储")]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetRealTimeLocationRequest> request, CancellationToken cancellationToken = default)
        {
            // The result starts as a failure. Any path below that does not replace it, such as a
            // delete with BusinessId 0 or a missing Data, ends with false and publishes nothing.
            SyncResult result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

            // 处理删除
            if (request.IsDeleted && request.BusinessId > 0)
            {
                // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken).ConfigureAwait(false);
                // DeleteAsync throws D1002 for a missing id, which is why existence is checked
                // first and a missing row short-circuits to success.
                result = !exists || await DeleteAsync(new KeyRealTimeLocationRequest { Id = request.BusinessId }, cancellationToken)
                    .ConfigureAwait(false)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            // 添加更新  
            else if (!request.IsDeleted && request.Data.HasVal())
            {
                if (request.BusinessId > 0)
                {
                    // A positive BusinessId becomes the local key, so the existence check and the
                    // update target the row it names.
                    request.Data.Id = request.BusinessId;
                }

                var isUpdate = request.Data.Id > 0 &&
                               await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken).ConfigureAwait(false);
                if (isUpdate)
                {
                    // Copies the key back so the success result carries the local id even when
                    // only Data.Id was supplied.
                    request.BusinessId = request.Data.Id;
                    result = await UpdateAsync(request.Data, cancellationToken)
                        .ConfigureAwait(false)                        
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else
                {
                    // Reaches this branch when the key is zero or not yet stored, so the row is
                    // inserted.
                    var data = await AddAsync(request.Data, cancellationToken).ConfigureAwait(false);
                    if (data.Item1)
                    {
                        // On a successful insert, the generated id becomes the BusinessId reported
                        // back in the result.
                        request.BusinessId = data.Item2;
                    }
                    result = data.Item1
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

                }                
            }
            
            // 同步完成，返回结果到业务系统
            if (result != null && result.SyncStatus == SyncStatus.Complete && !string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                // Publishes only when the sync is complete and a result event id is given.
                // Otherwise the method returns false even after a successful write.
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken).ConfigureAwait(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除物资仓储存储
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [ApiDescriptionSettings(Name = "Delete")]
        [HttpDelete]
        [DisplayName("删除物资仓储存储")]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyRealTimeLocationRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D1000);
            }

            // Checking existence first makes a missing id fail with D1002 instead of returning
            // false from the delete.
            var isAny = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
            if (!isAny)
            {
                throw Oops.Oh(ErrorCode.D1002);
            }

            // Deletes by primary key and returns the repository's result.
            return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private async Task<(bool, long)> AddAsync(SetRealTimeLocationRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D1000);
            }

            // Mapster maps the request onto a new entity, including its Id.
            var item = request.Adapt<RealTimeLocation>();
            bool result = false;
            if (item.HasVal())
            {
                if (await _repository.InsertAsync(item, cancellationToken).ConfigureAwait(false))
                {
                    // Success needs both a true insert result and a positive Id on the entity
                    // after the insert.
                    result = item.Id > 0;
                }
            }

            // On failure the returned id is 0, so callers can read it only when the flag is true.
            return (result, result ? item.Id : 0);
        }

        /// <summary>
        /// 更改
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private async Task<bool> UpdateAsync(SetRealTimeLocationRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D1000);
            }

            // Maps the request onto an entity whose Id picks the row to update.
            var item = request.Adapt<RealTimeLocation>();

            var result = false;
            if ( item.HasVal() )
            {
                // Null properties of the mapped entity are left out of the update, so the stored
                // values for those columns stay as they are. The call reports whether any row
                // changed.
                result = await _repository
                .AsUpdateable(item)
                .IgnoreColumns(ignoreAllNullColumns: true)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            }

            return result;
        }
    }
}
