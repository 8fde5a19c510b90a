/*
 * Exposes tool and instrument material records (instruments) as Web API actions: enable/disable,
 * paged and full listing, single lookup, create-or-update and delete, all through one SqlSugar
 * repository of Instrument rows. SetAsync and SyncAsync share the private AddAsync and
 * UpdateAsync, which map a SetInstrumentRequest onto an Instrument with Mapster before writing it.
 * SyncAsync is not routed; it applies a remote change locally, then publishes the outcome through
 * MessageCenter when a result event id is given. Each instrument row is tied to one material name
 * row, and a new row is refused while another row already holds that material id.
 */
using Furion;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System.ComponentModel;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 工器具物资服务类
/// </summary>
[Description("工器具物资服务类")]
[DisplayName("工器具物资服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class InstrumentService : IInstrumentService
{
    /// <summary>
    /// 服务提供器
    /// </summary>
    private readonly IServiceProvider _provider;

    /// <summary>
    /// 工器具物资仓储
    /// </summary>
    private readonly ISqlSugarRepository<Instrument> _repository;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="provider"></param>
    public InstrumentService(IServiceProvider provider, ISqlSugarRepository<Instrument> repository)
    {
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// 设置启用/禁用操作
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "SetEnable")]
    [HttpPost]
    [DisplayName("设置启用/禁用操作")]
    public async Task<bool> SetEnableAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Key <= 0)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        // Errors are raised both for an invalid key and for a key with no stored row, so callers
        // cannot tell the two apart.
        var entity = await _repository.GetByIdAsync(request.Key, cancellationToken);
        if (!entity.HasVal())
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        // When the flag already matches, this returns true without touching the row, so repeated
        // calls keep the same modify time.
        if (entity.IsEnable == request.Value)
        {
            return true;
        }

        entity.IsEnable = request.Value;
        var userManager = App.GetRequiredService<IUserManager>();
        // ModifyBy is only overwritten when a user manager is available; otherwise the stored
        // value is written back unchanged.
        if (userManager.HasVal())
        {
            entity.ModifyBy = userManager.UserId;
        }
        entity.ModifyTime = DateTime.Now;

        // Only the flag and the two audit columns are written, so other fields on the loaded
        // entity cannot overwrite newer data.
        return (await _repository.AsUpdateable(entity)
            .UpdateColumns(it => new { it.IsEnable, it.ModifyBy, it.ModifyTime })
            .ExecuteCommandAsync(cancellationToken)) > 0;
    }

    /// <summary>
    /// 分页获取工器具物资列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("分页获取工器具物资列表")]
    [ApiDescriptionSettings(Name = "GetPageList")]
    [HttpPost]
    public async Task<IPagedList<InstrumentPageResponse>> GetPageAsync([FromBody] MaterialNameParamRequest request, CancellationToken cancellationToken = default)
    {
        // ToPageListAsync fills this reference with the full match count before paging, so Total
        // counts all pages, not just the returned slice.
        RefAsync<int> total = 0;
        var pagedList = new PagedList<InstrumentPageResponse>();

        // The inner joins leave out any instrument whose material name row or material type row is
        // missing. A name filter of " drill " becomes a contains match on "drill".
        pagedList.Items = await _repository.AsQueryable()
            .InnerJoin<MaterialNameList>((i, m) => m.Id == i.MaterialId)
            .InnerJoin<MaterialType>((i, m, t) => t.Id == m.MaterialTypeId)
            .WhereIF(!request.MaterialName.IsEmpty(), (c, m) => SqlFunc.Contains(m.Name, request.MaterialName.Trim()))
            .Select((i, m, t) => new InstrumentPageResponse
            {
                Id = i.Id,
                Code = m.Code,
                Name = m.Name,
                UnitName = m.UnitName,
                TypeName = t.Name,
                IsEnable = i.IsEnable,
                IsUse = i.IsUse,
                CreateTime = i.CreateTime,
                IsTakeBackOld = i.IsTakeBackOld,
                TakeCycle = i.TakeCycle
            })
            .ToPageListAsync(request.Page, request.Size, total, cancellationToken);
        pagedList.Total = total;
        pagedList.Page = request.Page;
        pagedList.PageSize = request.Size;
        return pagedList;
    }

    /// <summary>
    /// 获取工器具物资分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [DisplayName("获取工器具物资分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<InstrumentItemResponse>> PageAsync(PageInstrumentRequest request, CancellationToken cancellationToken = default)
    {
        // Sorting and paging are both driven by the request through shared query extensions.
        return await _repository.AsQueryable().OrderBuilder(request).ToPagedListAsync<Instrument, InstrumentItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取工器具物资列表
    /// </summary>
    /// <returns></returns>
    [DisplayName("获取工器具物资列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<InstrumentItemResponse>> GetListAsync(ListInstrumentRequest request, CancellationToken cancellationToken = default)
    {
        // The request is not read: every row is returned, most recently modified first.
        return await _repository.AsQueryable().OrderByDescending(x => x.ModifyTime).Select<InstrumentItemResponse>().ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条工器具物资对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条工器具物资对象实例")]
    public virtual Task<InstrumentResponse> GetAsync([FromQuery] KeyInstrumentRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        // Id is matched exactly and the row is projected straight into the response type.
        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<InstrumentResponse>().FirstAsync(cancellationToken);
    }
    /// <summary>
    /// 设置工器具物资
    /// </summary>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置工器具物资")]
    [IfException(ErrorCode.D1021, "工器具物料已存在，无法重复添加")]
    public virtual async Task<bool> SetAsync(SetInstrumentRequest request, CancellationToken cancellationToken = default)
    {
        if(request == null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        var res = false;
            
        // A positive Id with no stored row falls through to the add branch, so a stale Id creates
        // a new record.
        var entity = request.Id > 0 ? await _repository.GetByIdAsync(request.Id, cancellationToken) : null;
        if (entity.HasVal())
        {
            // An update keeps the material already stored, so the material link of an existing
            // instrument cannot be changed here.
            request.MaterialId = entity.MaterialId;
            res = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // A duplicate check runs on the add path only; for example, adding material 42 when
            // any row already uses 42 raises the duplicate error.
            if (await _repository.IsAnyAsync(g => g.MaterialId == request.MaterialId))
            {
                throw Oops.Oh(ErrorCode.D1021);
            }
            res = (await AddAsync(request, cancellationToken)).result;
        }

        return res;
    }

    /// <summary>
    /// 同步工器具物资
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("同步工器具物资")]
    [NonAction]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetInstrumentRequest> request, CancellationToken cancellationToken = default)
    {
        // The result starts as a failure, so a request matching neither branch (for example, not
        // deleted but with no data) returns false and publishes nothing.
        var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        //执行本地数据的操作，包括增删改，并返回对应的业务数据ID，如果是删除，则返回删除的远程数据ID
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A delete needs a positive BusinessId; a delete request without one and without data
            // leaves the result as a failure.
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            result = !exists || await DeleteAsync(new() { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId names the local row and overrides any Id in the payload.
                request.Data.Id = request.BusinessId;
            }
            // An update needs both a positive Id and an existing row; otherwise the data is
            // inserted and BusinessId takes the new local id.
            var isUpdate = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (isUpdate)
            {
                request.BusinessId = request.Data.Id;
                result = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var (add, id) = await AddAsync(request.Data, cancellationToken);
                if (add)
                {
                    request.BusinessId = id;
                }
                result = add ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }
        //判断本地操作是否成功，成功则发布消息
        if (result is not null && result.SyncStatus == SyncStatus.成功 && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除工器具物资
    /// </summary>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除工器具物资")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyInstrumentRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        // A missing row raises an error rather than returning false; SyncAsync checks existence
        // first to avoid that.
        var isAnyAsync = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!isAnyAsync)
        {
            throw Oops.Oh(ErrorCode.D1005);
        }
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }
    #region 私有方法
    /// <summary>
    /// 增加工器具工装信息
    /// </summary>
    /// <returns></returns>
    private async Task<(bool result, long id)> AddAsync(SetInstrumentRequest request, CancellationToken cancellationToken = default)
    {
        if(request == null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        // Mapster copies matching properties, so the new entity takes whatever Id and MaterialId
        // the request carries.
        var entity = request.Adapt<Instrument>();
        var res = false;
        if (entity.HasVal())
        {
            if (await _repository.InsertAsync(entity, cancellationToken))
            {
                // Success needs both a true insert result and a positive Id on the entity after
                // the insert.
                res = entity.Id > 0;
            }
        }

        // On failure the id is reported as 0, never as a partly assigned value.
        return (res, res? entity.Id : 0);
    }

    /// <summary>
    /// 更新工器具工装信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task <bool> UpdateAsync(SetInstrumentRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        var entity = request.Adapt<Instrument>();
        var res = false;
        if (entity.HasVal())
        {
            // The row is matched by primary key. The first IgnoreColumns flag skips null-valued
            // properties, so fields the request leaves null keep their stored values. Success
            // means at least one row changed.
            res = (await _repository.AsUpdateable(entity)
                .IgnoreColumns(true, false, false)
                .ExecuteCommandAsync(cancellationToken)) > 0;
        }
        return res;
    }
    #endregion
}
