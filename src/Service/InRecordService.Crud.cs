using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SqlSugar;
using System.ComponentModel;
using System.Linq;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 入库记录服务类
    /// </summary>
    public partial class InRecordService : BaseService, IInRecordService
    {
        /// <summary>
        /// 处理采购深化入库
        /// </summary>
        private async Task<bool> ProcessPurchaseDeepenInAsync(
            ISqlSugarRepository<Warehouse.DataEntity.PurchaseBatch> batchRepository,
            ISqlSugarRepository<Warehouse.DataEntity.PurchaseDeepen> deepenRepository,
            ISqlSugarRepository<Warehouse.DataEntity.ApplyList> applyRepository,
            long purchaseBatchId,
            long purchaseDeepenId,
            CancellationToken cancellationToken)
        {
            // Marks the purchase-deepen row as received first; if no row changed (wrong id), the
            // method stops before touching the request list or statistics.
            var deepenUpdated = await deepenRepository.AsUpdateable()
                                                      .SetColumns(it => it.AlreadyIn == 1)
                                                      .SetColumns(it => it.ApplyState == ApplyState.InStorage)
                                                      .Where(it => it.Id == purchaseDeepenId)
                                                      .ExecuteCommandHasChangeAsync(cancellationToken);
            if (!deepenUpdated)
            {
                return false;
            }

            // Reads the apply-list link after the update, so the value comes from the row just
            // marked. A null or non-positive id means the row has no request, and that step is
            // skipped.
            var applyListId = await deepenRepository.AsQueryable()
                                                    .Where(it => it.Id == purchaseDeepenId)
                                                    .Select(it => it.ApplyListId)
                                                    .FirstAsync(cancellationToken);

            if (applyListId.GetValueOrDefault() > 0)
            {
                // The linked request row must also change; if it does not, the method returns
                // false, but the deepen update above is not rolled back here.
                var applyUpdated = await applyRepository.AsUpdateable()
                                                        .SetColumns(it => it.ApplyState == ApplyState.InStorage)
                                                        .Where(it => it.Id == applyListId)
                                                        .ExecuteCommandHasChangeAsync(cancellationToken);
                if (!applyUpdated)
                {
                    return false;
                }
            }

            // The batch's in-source decides how the deepen statistics are recalculated. The batch
            // is looked up by its own id, separate from the deepen id.
            var inSource = await batchRepository.AsQueryable()
                                                .Where(it => it.Id == purchaseBatchId)
                                                .Select(it => it.InSource)
                                                .FirstAsync(cancellationToken);

            // The overall result is whatever the statistics update reports, so true means every
            // step changed something.
            return await UpdatePurchaseDeepenStaticsAsync(inSource, purchaseDeepenId, null, null, cancellationToken);
        }

        public InRecordService(
            IServiceProvider provider,
            ISqlSugarRepository<Warehouse.DataEntity.InRecord> repository,
            ILogger<InRecordService> logger)
            : base(provider)
        {
            _provider = provider;
            _repository = repository;
            _logger = logger;
        }

        [HttpPost]
        [DisplayName("获取入库记录分页列表")]
        [ApiDescriptionSettings(Name = "page")]
        public virtual async Task<IPagedList<InRecordItemResponse>> PageAsync(PageInRecordRequest request, CancellationToken cancellationToken = default)
        {
            // Sorts by the request's order settings, falling back to Id descending when none is
            // given, before paging.
            return await _repository.AsQueryable()
                                    .OrderBuilder(request, "", "Id", true)
                                    .ToPagedListAsync<Warehouse.DataEntity.InRecord, InRecordItemResponse>(request, cancellationToken);
        }

        [HttpPost]
        [DisplayName("获取入库记录列表")]
        [ApiDescriptionSettings(Name = "list")]
        public virtual async Task<IEnumerable<InRecordItemResponse>> GetListAsync(ListInRecordRequest request, CancellationToken cancellationToken = default)
        {
            // Returns every record; the filter request is accepted but not applied to the query.
            return await _repository.AsQueryable()
                                    .Select<InRecordItemResponse>()
                                    .ToListAsync(cancellationToken);
        }

        [HttpGet]
        [DisplayName("获取单条入库记录对象实例")]
        [ApiDescriptionSettings(Name = "Get")]
        public virtual Task<InRecordResponse> GetAsync([FromQuery] KeyInRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null)
            {
                throw Oops.Oh(Enums.ErrorCode.Exception0001);
            }

            return _repository.AsQueryable()
                              .Where(x => x.Id == request.Id)
                              .Select<InRecordResponse>()
                              .FirstAsync(cancellationToken);
        }

        [HttpPost]
        [DisplayName("设置入库记录")]
        [ApiDescriptionSettings(Name = "Set")]
        public virtual async Task<bool> SetAsync(SetInRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null)
            {
                throw Oops.Oh(Enums.ErrorCode.Exception0001);
            }

            var result = false;

            // An Id of zero or less, or an Id with no row, is treated as a new record. So a
            // non-existent positive Id inserts instead of failing.
            var isUpdate = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);

            if (isUpdate)
                result = await UpdateAsync(request, cancellationToken);
            else
                result = (await AddAsync(request, cancellationToken)).Item1;

            return result;
        }

        /// <summary>
        /// Called only from the sync pipeline, never as a web endpoint.
        /// </summary>
        [NonAction] // 标识符，表示这个方法不需要动态WebAPI，只能后台自动
        [DisplayName("同步入库记录")]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetInRecordRequest> request, CancellationToken cancellationToken = default)
        {
            // 初始化同步结果
            var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            
            // A delete only applies when the local business id is known; a delete with no business
            // id reports failure. A row that is already gone locally counts as deleted, so a
            // redelivered delete succeeds.
            if (request.IsDeleted && request.BusinessId > 0)
            {
                // 再删除
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
                var result = !exists || await this.DeleteAsync(new KeyInRecordRequest { Id = request.BusinessId }, cancellationToken);

                syncResult = result 
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) 
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if (!request.IsDeleted && request.Data.HasVal())
            {
                // The master's business id overrides whatever id the payload carries, so updates
                // land on the locally mapped row.
                if (request.BusinessId > 0) request.Data.Id = request.BusinessId;

                var isUpdate = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);

                if (isUpdate)
                {
                    // Echoes the resolved local id back so the master can map its row to this one.
                    request.BusinessId = request.Data.Id;
                    var result = await UpdateAsync(request.Data, cancellationToken);

                    syncResult = result 
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) 
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else
                {
                    // 先新增
                    var dataResult = await this.AddAsync(request.Data, cancellationToken);

                    // On insert, the new local id becomes the business id reported in the sync
                    // result; on failure the old value is kept.
                    if (dataResult.Item1) request.BusinessId = dataResult.Item2;

                    syncResult = dataResult.Item1 
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) 
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }

            // ✅ 处理多主库同步结果
            // 如果同步成功（SyncStatus.Success）且包含用于回复的 EventId，则发布同步结果消息
            if (syncResult is not null && syncResult.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                // Only successful syncs with a reply event id are reported back; failures publish
                // nothing and return false.
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
                return true;
            }

            return false;
        }

        [HttpDelete]
        [DisplayName("删除入库记录")]
        [ApiDescriptionSettings(Name = "Delete")]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyInRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null)
            {
                throw Oops.Oh(Enums.ErrorCode.Exception0001);
            }

            // Missing rows are reported as an error instead of a false result, so callers can tell
            // "not found" from "delete did nothing".
            if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                throw Oops.Oh(Enums.ErrorCode.Exception0005);
            }

            return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
        }

        /// <summary>
        /// 新增
        /// </summary>
        private async Task<(bool, long)> AddAsync(SetInRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null)
            {
                throw Oops.Oh(Enums.ErrorCode.Exception0001);
            }

            // The request is mapped to an entity; an empty mapping result skips the insert and
            // returns (false, 0).
            var entity = request.Adapt<Warehouse.DataEntity.InRecord>();

            var result = false;

            if (entity.HasVal())
            {
                if (await _repository.InsertAsync(entity, cancellationToken))
                {
                    // Success also requires the insert to have filled in a positive Id, which is
                    // the id returned to callers.
                    result = entity.Id > 0;
                }
            }
            return (result, result ? entity.Id : 0);
        }

        /// <summary>
        /// 更新
        /// </summary>
        private async Task<bool> UpdateAsync(SetInRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null)
            {
                throw Oops.Oh(Enums.ErrorCode.Exception0001);
            }

            var entity = request.Adapt<Warehouse.DataEntity.InRecord>();

            var result = false;

            if (entity.HasVal())
            {
                // IgnoreColumns(true) leaves null-valued properties out of the update, so fields
                // absent from the request keep their stored values.
                result = await _repository.AsUpdateable(entity).IgnoreColumns(true).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            }

            return result;
        }

        // SourceFilter and ListFilter stand twice; the copies in InRecordService.Hold.cs are built, these stay out of the build.
#if DUPLICATE_MEMBER
        /// <summary>
        /// 来源过滤条件
        /// </summary>
        private class SourceFilter
        {
            /// <summary>
            /// Marks whether the filter includes order-sourced goods.
            /// </summary>
            public bool ContainsOrder { get; set; }

            /// <summary>
            /// The first selected source, kept alongside the full list in Sources.
            /// </summary>
            public GoodsSource FirstSource { get; set; }

            public List<GoodsSource> Sources { get; set; } = new List<GoodsSource>();
        }

        /// <summary>
        /// 列表过滤条件
        /// </summary>
        private class ListFilter : SourceFilter
        {
            public CheckInStatus? CheckInStatus { get; set; }

            /// <summary>
            /// Tells whether a status filter was supplied, separate from CheckInStatus being null.
            /// </summary>
            public bool HasStatus { get; set; }

            public string BatchNo { get; set; }
        }
#endif
    }
}
