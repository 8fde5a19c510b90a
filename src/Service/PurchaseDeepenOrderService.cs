/*
 * Provides the same CRUD and sync endpoints for PurchaseDeepenOrder rows, but a row can also be
 * found by two natural keys: the pair ApplyId plus OrderDetailId, and the pair DeepenId plus
 * OrderDetailId. SetAsync and SyncAsync use these pairs to resolve the row Id before choosing
 * update or insert, trying the ApplyId pair first and the DeepenId pair second. AddAsync and
 * UpdateAsync then refuse, with D1016, any write that would let either pair belong to a second
 * row. A successful SyncAsync writes the row Id back into the message's BusinessId and publishes
 * the result through CAP.MessageCenter.
 */
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System.ComponentModel;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Response;
using RenneVik.Utils;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购深化订单明细服务类
/// </summary>
[DisplayName("采购深化订单明细服务类")]
[Description("采购深化订单明细服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class PurchaseDeepenOrderService(
  IServiceProvider provider
, ISqlSugarRepository<PurchaseDeepenOrder> repository
) : BaseService(provider), IPurchaseDeepenOrderService
{
  /// <summary>
  /// Both fields hold the injected services; the provider is also passed to BaseService.
  /// </summary>
  private readonly IServiceProvider _provider = provider;
  private readonly ISqlSugarRepository<PurchaseDeepenOrder> _repository = repository;

  /// <summary>
  /// 获取采购深化订单明细分页列表
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [DisplayName("获取采购深化订单明细分页列表")]
  [ApiDescriptionSettings(Name = "page")]
  [HttpPost]
  public virtual async Task<IPagedList<PurchaseDeepenOrderItemResponse>> PageAsync(PagePurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default)
  {
    // Ordering and paging are taken from the request, and rows are projected onto the item
    // response type.
    return await _repository.AsQueryable().OrderBuilder(request).ToPagedListAsync<PurchaseDeepenOrder, PurchaseDeepenOrderItemResponse>(request, cancellationToken);
  }

  /// <summary>
  /// 获取采购深化订单明细列表
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [DisplayName("获取采购深化订单明细列表")]
  [ApiDescriptionSettings(Name = "list")]
  [HttpPost]
  public virtual async Task<IEnumerable<PurchaseDeepenOrderItemResponse>> GetListAsync(ListPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default)
  {
    // Returns every row, because no filter from the request is applied.
    return await _repository.AsQueryable().Select<PurchaseDeepenOrderItemResponse>().ToListAsync(cancellationToken);
  }
  /// <summary>
  /// 获取单条采购深化订单明细对象实例
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [ApiDescriptionSettings(Name = "Get")]
  [HttpGet]
  [DisplayName("获取单条采购深化订单明细对象实例")]
  public virtual Task<PurchaseDeepenOrderResponse> GetAsync([FromQuery] KeyPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default)
  {
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    // Looks up the single row with the requested Id and projects it onto the full response type.
    return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<PurchaseDeepenOrderResponse>().FirstAsync(cancellationToken);
  }

  /// <summary>
  /// 设置采购深化订单明细
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [ApiDescriptionSettings(Name = "Set")]
  [HttpPost]
  [DisplayName("设置采购深化订单明细")]
  public virtual async Task<bool> SetAsync(SetPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default)
  {
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    var isSaveOk = false;
    // Natural-key lookups run only when Id is exactly 0; a negative Id skips them and goes
    // straight to insert.
    if (request.Id == 0 && request.ApplyId.HasVal() && request.OrderDetailId.HasVal())
    {
      //这里需要结合外部进行查找
      request.Id = await _repository.AsQueryable().Where(x => x.ApplyId == request.ApplyId && x.OrderDetailId == request.OrderDetailId).Select(x=>x.Id).FirstAsync(cancellationToken);
    }
    // The DeepenId pair is tried only if the ApplyId lookup left Id at 0, so a match on the first
    // pair takes priority.
    if(request.Id == 0 && request.DeepenId.HasVal() && request.OrderDetailId.HasVal())
    {
      //这里需要结合外部进行查找
      request.Id = await _repository.AsQueryable().Where(x => x.DeepenId == request.DeepenId && x.OrderDetailId == request.OrderDetailId).Select(x => x.Id).FirstAsync(cancellationToken);
    }
    // A resolved Id that no longer matches a row still falls through to AddAsync, where the
    // uniqueness checks can reject it.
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
  /// 同步采购深化订单明细
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [NonAction]
  [DisplayName("同步采购深化订单明细")]
  public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseDeepenOrderRequest> request, CancellationToken cancellationToken = default)
  {
    var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
    if(request.IsDeleted && request.BusinessId > 0)
    {
      //删除
      var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
      result = (!exists || await DeleteAsync(new KeyPurchaseDeepenOrderRequest() { Id = request.BusinessId }, cancellationToken)) ?
        SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
        SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
    }
    else if (!request.IsDeleted && request.Data.HasVal())
    {
      //处理数据
      if (request.BusinessId > 0)
        request.Data.Id = request.BusinessId;
      // Set to true once a natural-key lookup finds a row, so the DeepenId lookup is skipped after
      // the ApplyId lookup succeeds.
      var isGetId = false;
      //处理数据，反向赋值给消息请求实体，以便返回
      if(!isGetId && request.Data.ApplyId.HasVal() && request.Data.OrderDetailId.HasVal())
      {
        //这里需要结合外部进行查找
        var isExist = await _repository.IsAnyAsync(x => x.ApplyId == request.Data.ApplyId && x.OrderDetailId == request.Data.OrderDetailId , cancellationToken);
        // Checking existence first keeps Data.Id unchanged when no row matches the pair. These
        // lookups also run after BusinessId has set Data.Id, and a match overwrites it: BusinessId
        // 10 with an ApplyId/OrderDetailId match on row 7 ends with Data.Id and BusinessId both 7.
        if (isExist)
        {
          request.Data.Id = await _repository.AsQueryable().Where(x => x.ApplyId == request.Data.ApplyId && x.OrderDetailId == request.Data.OrderDetailId).Select(x => x.Id).FirstAsync(cancellationToken);
          //获取到有效ID就直接返回请求自己的ID
          if(request.Data.Id > 0)
          {
            request.BusinessId = request.Data.Id;
            isGetId = true;
          }
        }
      }
      // Same lookup on the DeepenId and OrderDetailId pair, reached only if the first pair found
      // no usable Id.
      if(!isGetId && request.Data.DeepenId.HasVal() && request.Data.OrderDetailId.HasVal())
      {
        //这里需要结合外部进行查找
        var isExist = await _repository.IsAnyAsync(x => x.DeepenId == request.Data.DeepenId && x.OrderDetailId == request.Data.OrderDetailId, cancellationToken);
        if (isExist)
        {
          request.Data.Id = await _repository.AsQueryable().Where(x => x.DeepenId == request.Data.DeepenId && x.OrderDetailId == request.Data.OrderDetailId).Select(x => x.Id).FirstAsync(cancellationToken);
          //获取到有效ID就直接返回请求自己的ID
          if(request.Data.Id > 0)
          {
            request.BusinessId = request.Data.Id;
            isGetId = true;
          }
        }
      }
      // Any Id still positive at this point, whether from the payload, BusinessId or a lookup,
      // must match an existing row before it is updated.
      var isBind = request.Data.Id > 0;
      //这里是为了查询实体数据的Id
      if (isBind) isBind = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
      //判断是更新还是插入
      if (isBind)
      {
        request.BusinessId = request.Data.Id;
        result = (await UpdateAsync(request.Data, cancellationToken)) ?
          SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
          SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
      }
      else
      {
        // AddAsync can throw D1016; the exception leaves SyncAsync, so no result is published.
        var insertResult = await AddAsync(request.Data, cancellationToken);
        if (insertResult.isSaveOk) request.BusinessId = insertResult.id;
        result = (insertResult.isSaveOk) ?
          SyncResult.Success(request.TableName, request.Id, request.BusinessId) :
          SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
      }
    }

    //判断是否成功并消息通知
    if (result != null && result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
    {
      // Publishes only on success with a non-blank ResultEventId, and returns true only in that
      // case.
      await CAP.MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
      return true;
    }
    return false;
  }

  /// <summary>
  /// 删除采购深化订单明细
  /// </summary>
  /// <param name="request"></param>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  [ApiDescriptionSettings(Name = "Delete")]
  [HttpDelete]
  [DisplayName("删除采购深化订单明细")]
  public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default)
  {
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    var isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
    // A missing row raises D3005, so SyncAsync checks for the row before it calls this method.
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
  private async Task<(bool isSaveOk, long id)> AddAsync(SetPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default)
  {
    // Both pair checks use the request values exactly as given, and a match on either pair throws
    // D1016 before anything is inserted.
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    //检查是否存在
    var isExist = await _repository.IsAnyAsync(x => x.ApplyId == request.ApplyId && x.OrderDetailId == request.OrderDetailId, cancellationToken);
    if (isExist) throw Oops.Oh(ErrorCode.D1016);
    //需求深化单唯一
    isExist = await _repository.IsAnyAsync(x => x.DeepenId == request.DeepenId && x.OrderDetailId == request.OrderDetailId, cancellationToken);
    if (isExist) throw Oops.Oh(ErrorCode.D1016);

    var entity = request.Adapt<PurchaseDeepenOrder>();
    // Counts as saved only if InsertAsync returns true and entity.Id is positive afterwards;
    // otherwise it returns (false, 0).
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
  private async Task<bool> UpdateAsync(SetPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default)
  {
    // The pair checks exclude the row's own Id, so an update that keeps its own ApplyId, DeepenId
    // or OrderDetailId passes, while taking over another row's pair throws D1016.
    if (request == null) throw Oops.Oh(ErrorCode.D3000);
    //检查是否存在
    var isExist = await _repository.IsAnyAsync(x => x.ApplyId == request.ApplyId && x.OrderDetailId == request.OrderDetailId && x.Id != request.Id, cancellationToken);
    if (isExist) throw Oops.Oh(ErrorCode.D1016);
    //需求深化单唯一
    isExist = await _repository.IsAnyAsync(x => x.DeepenId == request.DeepenId && x.OrderDetailId == request.OrderDetailId && x.Id != request.Id, cancellationToken);
    if(isExist) throw Oops.Oh(ErrorCode.D1016);

    var entity = request.Adapt<PurchaseDeepenOrder>();
    var isSaveOk = false;
    // IgnoreColumns(true) skips null properties in the UPDATE; success means at least one row was
    // affected.
    if (entity.HasVal())
      isSaveOk = await _repository.AsUpdateable(entity).IgnoreColumns(true).ExecuteCommandAsync(cancellationToken) > 0;
    return isSaveOk;
  }

}
