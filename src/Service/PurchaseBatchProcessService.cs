/*
 * Exposes list, page, get, set and delete endpoints over PurchaseBatchProcess rows through a
 * SqlSugar repository, plus a SyncAsync entry point that the NonAction attribute keeps off the
 * HTTP API. SetAsync and SyncAsync both choose between update and insert by checking that a
 * positive Id exists in the table, then hand off to the private AddAsync or UpdateAsync, which map
 * the request onto the entity with Mapster. SyncAsync also handles delete messages, writes the
 * affected row Id back into the message's BusinessId, and publishes the outcome through
 * CAP.MessageCenter only when the sync succeeded.
 */
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System.ComponentModel;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购批次表流程明细服务类
/// </summary>
[DisplayName("采购批次表流程明细服务类")]
[Description("采购批次表流程明细服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class PurchaseBatchProcessService (
                         IServiceProvider provider
                         ,ISqlSugarRepository<PurchaseBatchProcess> repository) : IPurchaseBatchProcessService
{
  private readonly IServiceProvider _provider = provider;
  private readonly ISqlSugarRepository<PurchaseBatchProcess> _repository = repository;

  /// <summary>
  /// 获取采购批次表流程明细分页列表
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [DisplayName("获取采购批次表流程明细分页列表")]
  [ApiDescriptionSettings(Name = "page")]
  [HttpPost]
  public virtual async Task<IPagedList<PurchaseBatchProcessItemResponse>> PageAsync(PagePurchaseBatchProcessRequest request, CancellationToken cancellationToken = default)
  {
    // Ordering and paging both come from the request, through the OrderBuilder and
    // ToPagedListAsync extensions, and each row is projected onto the item response type.
    return await _repository.AsQueryable().OrderBuilder(request).ToPagedListAsync<PurchaseBatchProcess, PurchaseBatchProcessItemResponse>(request, cancellationToken);
  }

  /// <summary>
  /// 获取采购批次表流程明细列表
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [DisplayName("获取采购批次表流程明细列表")]
  [ApiDescriptionSettings(Name = "list")]
  [HttpPost]
  public virtual async Task<IEnumerable<PurchaseBatchProcessItemResponse>> GetListAsync(ListPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default)
  {
    // No Where clause is applied, so every row in the table is returned.
    return await _repository.AsQueryable().Select<PurchaseBatchProcessItemResponse>().ToListAsync(cancellationToken);
  }
  /// <summary>
  /// 获取单条采购批次表流程明细对象实例
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [ApiDescriptionSettings(Name = "Get")]
  [HttpGet]
  [DisplayName("获取单条采购批次表流程明细对象实例")]
  public virtual Task<PurchaseBatchProcessResponse> GetAsync([FromQuery] KeyPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default)
  {
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<PurchaseBatchProcessResponse>().FirstAsync(cancellationToken);
  }

  /// <summary>
  /// 设置采购批次表流程明细
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [ApiDescriptionSettings(Name = "Set")]
  [HttpPost]
  [DisplayName("设置采购批次表流程明细")]
  public virtual async Task<bool> SetAsync(SetPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default)
  {
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    var isSaveOk = false;

    // An Id of zero or less always goes to insert; a positive Id updates only if that row exists,
    // so Id 42 with no row 42 falls through to AddAsync.
    var isBind = request.Id > 0;
    if (isBind)
    {
      isBind = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
    }
    if (isBind)
      isSaveOk = await UpdateAsync(request, cancellationToken);
    else
      (isSaveOk, var _) = await AddAsync(request, cancellationToken);

    return isSaveOk;
  }

  /// <summary>
  /// 同步采购批次表流程明细
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [NonAction]
  [DisplayName("同步采购批次表流程明细")]
  public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseBatchProcessRequest> request, CancellationToken cancellationToken = default)
  {
    // Starts as Fail, so a delete message with BusinessId of zero or less, or a non-delete message
    // without Data, ends as a failure and nothing is published.
    var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
    if(request.IsDeleted && request.BusinessId > 0)
    {
      //删除
      var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
      // A row that is already gone counts as deleted, so a repeated delete message still succeeds;
      // the existence check also keeps DeleteAsync from throwing D3005.
      result = (!exists || await DeleteAsync(new KeyPurchaseBatchProcessRequest() { Id = request.BusinessId }, cancellationToken)) ?
        SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
        SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
    }
    else if (!request.IsDeleted && request.Data.HasVal())
    {
      //处理数据
      if (request.BusinessId > 0)
        request.Data.Id = request.BusinessId;
      // When the message carries a positive BusinessId, it has already replaced Data.Id above, so
      // the known row Id wins over whatever Id the payload holds.
      var isBind = request.Data.Id > 0;
      //这里是为了查询实体数据的Id
      if (isBind) isBind = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
      //判断是更新还是插入
      if (isBind)
      {
        // Echoes the matched row Id back in the published result.
        request.BusinessId = request.Data.Id;
        result = (await UpdateAsync(request.Data, cancellationToken)) ?
          SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
          SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
      }
      else
      {
        var insertResult = await AddAsync(request.Data, cancellationToken);
        // On a failed insert BusinessId keeps its incoming value, which the Fail result then
        // reports.
        if (insertResult.isSaveOk) request.BusinessId = insertResult.id;
        result = (insertResult.isSaveOk) ?
          SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
          SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
      }
    }

    //判断是否成功并消息通知
    if (result != null && result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
    {
      // Returns true only when the sync succeeded and a non-blank ResultEventId is present; a
      // successful sync without ResultEventId returns false.
      await CAP.MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// 删除采购批次表流程明细
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [ApiDescriptionSettings(Name = "Delete")]
  [HttpDelete]
  [DisplayName("删除采购批次表流程明细")]
  public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default)
  {
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    var isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
    // A missing row raises D3005 rather than returning false.
    if (!isExist)
      throw Oops.Oh(ErrorCode.D3005);

    return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
  }

  /// <summary>
  /// 增加
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  private async Task<(bool isSaveOk, long id)> AddAsync(SetPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default)
  {
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    // Counts as saved only when InsertAsync returns true and entity.Id is positive afterwards;
    // otherwise the result is (false, 0).
    var entity = request.Adapt<PurchaseBatchProcess>();
    bool result = false;
    if (entity.HasVal())
    {
      var r = await _repository.InsertAsync(entity, cancellationToken);
      if (r) result = entity.Id > 0;
    }
    return (result, result ? entity.Id : 0);
  }

  /// <summary>
  /// 更新
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  private async Task<bool> UpdateAsync(SetPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default)
  {
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    var entity = request.Adapt<PurchaseBatchProcess>();
    var isSaveOk = false;
    // IgnoreColumns(true) leaves null properties out of the UPDATE, so only non-null request
    // fields overwrite the row; success means at least one row was affected.
    if (entity.HasVal())
      isSaveOk = await _repository.AsUpdateable(entity).IgnoreColumns(true).ExecuteCommandAsync(cancellationToken) > 0;
    return isSaveOk;
  }

}
