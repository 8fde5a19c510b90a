/*
 * Provides the standard list, page, get, save, delete and upstream-sync operations for check
 * records over the shared `_repository` field of this partial class. SetAsync and SyncAsync both
 * choose between insert and update by whether the Id already exists, then hand off to the private
 * AddAsync and UpdateAsync helpers, which map the request onto a CheckRecord with Adapt. SyncAsync
 * can also call DeleteAsync. It reports a successful outcome through MessageCenter when the caller
 * supplied a result event id.
 */
using DotNetCore.CAP;
using RenneVik.Attributes;
using RenneVik.CAP;
using RenneVik.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 盘点记录服务类;
/// </summary>
public partial class CheckRecordService
{
    /// <summary>
    /// 获取盘点记录列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取盘点记录列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<CheckRecordItemResponse>> GetListAsync(ListCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        // Projects each stored check record to CheckRecordItemResponse in one query and
        // materialises the whole result as a list.
        return await _repository.AsQueryable().Select<CheckRecordItemResponse>().ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取盘点记录分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取盘点记录分页列表")]
    [NonAction]
    public virtual async Task<IPagedList<CheckRecordItemResponse>> PageAsync(PageCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        // OrderBuilder applies the sort from the request with "Id" as the fallback field, then the
        // paging helper maps CheckRecord rows to CheckRecordItemResponse for the requested page.
        return await _repository.AsQueryable().OrderBuilder(request, "", "Id", true).ToPagedListAsync<CheckRecord, CheckRecordItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取单条盘点记录对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="FriendlyException"></exception>
    [DisplayName("获取单条盘点记录对象实例")]
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    public virtual async Task<CheckRecordResponse> GetAsync([FromQuery] KeyCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        #region 参数校验及是否存在
        // A null request fails fast with D1000 before any query; otherwise the record whose Id
        // matches is projected to CheckRecordResponse.
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        //根据主键查询;
        return await _repository.AsQueryable().Where(x => x.Id == request.Id).Select<CheckRecordResponse>().FirstAsync(cancellationToken);
        #endregion
    }

    /// <summary>
    /// 保存盘点记录
    /// </summary>
    /// <param name="request">根据Id是否大于0自动判断是 新增、编辑操作</param>
    /// <param name="cancellationToken"></param>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置盘点记录")]
    public virtual async Task<bool> SetAsync(SetCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        #region 参数校验及是否存在
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        #endregion
        var result = false;
        // An Id of zero or less skips the database check and goes straight to insert; a positive
        // Id that is not found also inserts, so Id 42 missing from the table creates a record
        // instead of failing.
        var anyResult = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        //根据Id是否大于0判断是 新增、编辑操作
        if (anyResult)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            (result, var _id) = await AddAsync(request, cancellationToken);
        }
        // The Id produced by AddAsync is discarded here; callers only learn whether the write
        // succeeded.
        return result;
    }

    /// <summary>
    /// 同步盘点记录
    /// </summary>
    /// <param name="request">根据Id是否大于0自动判断是 新增、编辑操作</param>
    /// <param name="cancellationToken"></param>
    [NonAction]
    [DisplayName("同步盘点记录")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetCheckRecordRequest> request, CancellationToken cancellationToken = default)
    {
        //返回请求结果
        var _syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        #region 当上游删除时
        // Delete runs only with a positive business Id; a deleted flag without one writes
        // nothing.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A record that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // DeleteAsync throws D1020 when the record is missing, so the short-circuit on !exists
            // also keeps a redelivered delete from turning into an exception.
            _syncResult = !exists || await DeleteAsync(new KeyCheckRecordRequest { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        #endregion
        else
        if (!request.IsDeleted && request.Data.HasVal())
        {
            #region 保存上游的主键Id;
            // The upstream BusinessId overrides any Id the payload carries, so the local key
            // equals the upstream key whenever one is given.
            if (request.BusinessId > 0)
            {
                request.Data.Id = request.BusinessId;
            }
            #endregion
            #region 根据主键Id来判断是 新增、编辑操作
            // Same rule as SetAsync: only a positive Id that already exists leads to an update;
            // anything else inserts.
            var _anyResult = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            //根据Id是否大于0判断是 新增、编辑操作
            if (_anyResult)
            {
                // Copies the key actually updated into BusinessId, so the published result carries
                // it even when BusinessId was 0 and the Id came from the payload.
                request.BusinessId = request.Data.Id;
                _syncResult = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // For inserts, BusinessId becomes the newly generated Id so the result tells
                // upstream which local key was created; on failure BusinessId keeps its previous
                // value.
                var (_result, _id) = await AddAsync(request.Data, cancellationToken);
                if (_result)
                {
                    request.BusinessId = _id;
                }

                _syncResult = _result ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            #endregion
        }
        #region 处理MQ事件;
        //返回为成功时, 封装MQ负载;
        if (_syncResult != null && _syncResult.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            // Only a successful sync with a non-blank ResultEventId is published and reported as
            // true; a failed sync, or a successful one without an event id, returns false without
            // publishing.
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, _syncResult, cancellationToken);
            return true;
        }
        #endregion
        return false;
    }

    /// <summary>
    /// 删除盘点记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除盘点记录")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        #region 参数校验
        // A missing Id is treated as an error (D1020) rather than a no-op, which is why SyncAsync
        // checks existence before calling this.
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        //检查值是否存在
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken)) throw Oops.Oh(ErrorCode.D1020);
        #endregion
        //执行删除
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 增加实体对象
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    private async Task<(bool, long)> AddAsync(SetCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        // Adapt maps the request fields onto a new CheckRecord; the insert only runs when the
        // mapped item has a value.
        var item = request.Adapt<CheckRecord>();
        var result = false;
        if (item.HasVal())
        {
            //执行
            result = await _repository.InsertAsync(item, cancellationToken);
            if (result)
            {
                // Insert success alone is not enough: the result counts only when the entity came
                // back with a positive Id, and the returned Id is 0 whenever the result is false.
                result = item.Id > 0;
            }
        }
        return (result, result ? item.Id : 0);
    }
    /// <summary>
    /// 更新实体对象
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    private async Task<bool> UpdateAsync(SetCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        var item = request.Adapt<CheckRecord>();
        var result = false;
        if (item.HasVal())
        {
            //执行
            result = await _repository.AsUpdateable(item).IgnoreColumns(ignoreAllNullColumns: true).ExecuteCommandAsync(cancellationToken) > 0;
        }
        return result;
    }
}
