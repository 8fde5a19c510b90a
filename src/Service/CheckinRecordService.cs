/*
 * Exposes check-in (acceptance) records as a dynamic API, with paging, listing, single lookup,
 * upsert, delete and a message-driven sync entry point. Every read and write goes through one
 * SqlSugar repository of CheckinRecord. SetAsync and SyncAsync both pick between the private
 * AddAsync and UpdateAsync by checking whether the target Id already exists. SyncAsync relies on
 * DeleteAsync for removals and publishes a sync result through MessageCenter when asked to.
 * GetPageAsync builds a pivot page first and then fills per-result summaries through
 * GetCountCustomerAsync.
 */
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System.ComponentModel;
using System.Linq.Expressions;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataDto.Filters;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using RenneVik.Warehouse.Service.Filters;

namespace RenneVik.Warehouse.Service
{
    [Description("验收记录服务类")]
    [DisplayName("验收记录服务类")]
    [ApiDescriptionSettings("Warehouse", Module = "wh")]
    public class CheckinRecordService : BaseService, IDynamicApiController, ICheckinRecordService, ITransient
    {
        private readonly IServiceProvider _provider;
        /// <summary>
        /// The single data source for this service; every query, insert, update and delete in the
        /// methods below is built from it.
        /// </summary>
        private readonly ISqlSugarRepository<CheckinRecord> _repository;

        /// <summary>
        /// CheckinRecordService 构造函数
        /// </summary>
        /// <param name="provider"><see cref="IServiceProvider"/></param>
        /// <param name="repository"><see cref="CheckinRecord"/><see cref="ISqlSugarRepository{TEntity}"/></param>
        public CheckinRecordService(
            IServiceProvider provider,
            ISqlSugarRepository<CheckinRecord> repository
        ) : base(provider)
        {
            _provider = provider;
            _repository = repository;
        }

        [DisplayName("获取验收记录分页列表")]
        [ApiDescriptionSettings(Name = "page")]
        [HttpPost]
        public virtual async Task<IPagedList<CheckinRecordItemResponse>> PageAsync(PageCheckinRecordRequest request, CancellationToken cancellationToken = default)
        {
            // Ordering is taken from the request before ToPagedListAsync applies paging and maps
            // each CheckinRecord to CheckinRecordItemResponse.
            var query = _repository.AsQueryable()
                .OrderBuilder(request);

            return await query.ToPagedListAsync<CheckinRecord, CheckinRecordItemResponse>(request, cancellationToken);
        }

        [DisplayName("分页获取验收流水")]
        [ApiDescriptionSettings(Name = "getPage")]
        [HttpPost]
        public async Task<CheckinRecordPageSummaryVoResponse> GetPageAsync(CheckinPageParamRequest request, CancellationToken cancellationToken = default)
        {
            var model = new CheckinRecordPageSummaryVoResponse();
            // Takes the value of the first filter on MainCustomerId and converts it with
            // ToTryLong, falling back to 0. For example, a filter value "42" gives 42, and a
            // missing filter gives 0.
            var customerId = request.Filters?.Where(x => x.Field == nameof(CheckinRecord.MainCustomerId))?.Select(x => x.Value)?.FirstOrDefault()?.ToTryLong() ?? 0;
            // Only a positive id is stored, so CustomerId keeps its default otherwise, which later
            // sends GetCountCustomerAsync down its early branch.
            if (customerId > 0)
            {
                model.CustomerId = customerId;
            }
            model.Page = await _repository.AsQueryable().Filters(request.Filters)
            .ToPivotPageAsync(nameof(CheckinRecordPageVoResponse.CustomerName), nameof(CheckinRecordPageVoResponse.ProductInfo), nameof(CheckinRecordPageVoResponse.Remark), nameof(Customer.CustomerName), nameof(Product.ProductName), cancellationToken);
            // Must run after the page is built because it reads model.CustomerId and appends to
            // model.Summaries.
            await GetCountCustomerAsync(model, request, cancellationToken).ConfigureAwait(false);
            return model;

        }

        private async Task GetCountCustomerAsync(CheckinRecordPageSummaryVoResponse model, CheckinPageParamRequest request, CancellationToken cancellationToken = default)
        {
            // Skips the database when no customer was resolved or when any filter targets
            // ProductId, adding the three result keys without querying and returning.
            if (model.CustomerId <= 0 || (request.Filters != null && request.Filters.Any(x => x.Field == nameof(CheckinRecord.ProductId))))
            {
                model.Summaries.AddRange([new KeyValue<CheckInResult, int>() {
                    Key= CheckInResult.合格,
                    Value =1
                },new KeyValue<CheckInResult, int>() {
                      Key= CheckInResult.Problem,
                    Value =2
                },new KeyValue<CheckInResult, int>() {
                      Key= CheckInResult.Ng,
                    Value =3
                } ]);
                return;
            }
            // Each count is a separate sum query that reapplies the request filters and restricts
            // rows to the resolved customer. The three queries differ only in the column they sum.
            var qualifiedCount = await _repository.AsQueryable().Filters(request.Filters)
                .Where(x => x.MainCustomerId == model.CustomerId)
                .SumAsync(x => x.QualifiedCount);

            var problemCount = await _repository.AsQueryable().Filters(request.Filters)
                .Where(x => x.MainCustomerId == model.CustomerId)
                .SumAsync(x => x.ProblemCount);

            var ngCount = await _repository.AsQueryable().Filters(request.Filters)
                .Where(x => x.MainCustomerId == model.CustomerId)
                .SumAsync(x => x.NgCount);
             
            // Summaries always receive the three keys in the same order, 合格, Problem, Ng,
            // whichever branch ran.
            model.Summaries.AddRange([new KeyValue<CheckInResult, int>() {
                Key= CheckInResult.合格,
                Value = qualifiedCount
            },new KeyValue<CheckInResult, int>() {
                  Key= CheckInResult.Problem,
                Value = problemCount
            },new KeyValue<CheckInResult, int>() {
                  Key= CheckInResult.Ng,
                Value = ngCount
            } ]);
        }

        [DisplayName("获取验收记录列表")]
        [ApiDescriptionSettings(Name = "list")]
        [HttpPost]
        public virtual async Task<IEnumerable<CheckinRecordItemResponse>> GetListAsync(ListCheckinRecordRequest request, CancellationToken cancellationToken = default)
        {
            return await _repository.AsQueryable()
                .Select<CheckinRecordItemResponse>()
                .ToListAsync(cancellationToken);
        }

        [DisplayName("获取单条验收记录对象实例")]
        [ApiDescriptionSettings(Name = "Get")]
        [HttpGet]
        public virtual Task<CheckinRecordResponse> GetAsync([FromQuery] KeyCheckinRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D8000);
            }

            // Looks up by Id only and projects straight to CheckinRecordResponse, so no entity is
            // loaded in between.
            return _repository.AsQueryable()
                .Where(x => x.Id == request.Id)
                .Select<CheckinRecordResponse>()
                .FirstAsync(cancellationToken);
        }

        [DisplayName("设置验收记录")]
        [ApiDescriptionSettings(Name = "Set")]
        [HttpPost]
        public virtual async Task<bool> SetAsync(SetCheckinRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D8000);
            }

            bool isOk = false;
            // An Id is updated only when it is positive and the row exists. An Id of 0, or an Id
            // such as 7 that has no row, goes to AddAsync instead.
            if (request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                // 更新数据
                isOk = await UpdateAsync(request, cancellationToken);
            }
            else
            {
                // 新增数据
                (isOk, _) = await AddAsync(request, cancellationToken);
            }
            return isOk;
        }

        [NonAction]
        [DisplayName("同步验收记录")]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetCheckinRecordRequest> request, CancellationToken cancellationToken = default)
        {
            // Starts as a failure notice, so any request that matches neither branch below keeps a
            // Fail result. Examples are a delete without a positive BusinessId and a non-deleted
            // request without data.
            var resultNotice = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

            // The delete branch needs a positive BusinessId. A deleted request without one writes
            // nothing.
            if (request.IsDeleted && request.BusinessId > 0)
            {
                // A record that is already gone locally counts as deleted, so a redelivered delete succeeds.
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
                // The `||` short-circuits. DeleteAsync is called only when the row exists, which
                // avoids the D1000 exception DeleteAsync throws for a missing row.
                resultNotice = (!exists || await DeleteAsync(new KeyCheckinRecordRequest() { Id = request.BusinessId }, cancellationToken)) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if (!request.IsDeleted && request.Data.HasVal())
            {
                if (request.BusinessId > 0)
                {
                    // A positive BusinessId overrides whatever Id came in the payload, so the
                    // existence check and the update target that row.
                    request.Data.Id = request.BusinessId;
                }

                var isEdit = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);

                if (isEdit)
                {
                    // 更新数据
                    var isOK = await UpdateAsync(request.Data, cancellationToken);
                    // BusinessId is set from the payload Id so the notice reports the row that was
                    // updated.
                    request.BusinessId = request.Data.Id;
                    resultNotice = isOK ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

                }
                else
                {
                    // 新增数据
                    var (isOk, id) = await AddAsync(request.Data, cancellationToken);
                    // BusinessId changes only on a successful insert. On failure the notice
                    // carries the value the request arrived with.
                    if (isOk) request.BusinessId = id;
                    resultNotice = isOk ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }

            // Publishes only when the notice status is Sync and a non-blank ResultEventId was
            // supplied. True means the notice was published; every other path returns false.
            if (resultNotice != null && resultNotice.SyncStatus == RenneVik.Enums.SyncStatus.Sync && !string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, resultNotice, cancellationToken);
                return true;
            }
            return false;
        }

        [DisplayName("删除验收记录")]
        [ApiDescriptionSettings(Name = "Delete")]
        [HttpDelete]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyCheckinRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D8000);
            }

            // A missing row raises D1000 instead of returning false, so callers that tolerate
            // absent rows must check existence first, as SyncAsync does.
            if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                throw Oops.Oh(ErrorCode.D1000);
            }
            return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
        }

        /// <summary>
        /// 新增验收记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="Oops"></exception>
        private async Task<(bool, long)> AddAsync(SetCheckinRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D8000);
            }

            // Mapster builds a new entity from the request, so every mapped field, Id included,
            // comes from the caller.
            var item = request.Adapt<CheckinRecord>();
            var result = false;
            if (item.HasVal() && await _repository.InsertAsync(item, cancellationToken))
            {
                // Success needs both a true insert result and a positive Id on the entity
                // afterwards. When either fails, the tuple returns (false, 0).
                result = item.Id > 0;
            }
            return (result, result ? item.Id : 0);
        }

        /// <summary>
        /// 更新验收记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="Oops"></exception>
        private async Task<bool> UpdateAsync(SetCheckinRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.D8000);
            }

            var item = request.Adapt<CheckinRecord>();
            var result = false;
            if (item.HasVal())
            {
                // IgnoreColumns(true, false, false) leaves null-valued properties out of the
                // UPDATE, so unset request fields keep their stored values. Success means at least
                // one row was affected.
                result = (await _repository.AsUpdateable(item).IgnoreColumns(true, false, false).ExecuteCommandAsync(cancellationToken)) > 0;
            }
            return result;
        }
    }
}
