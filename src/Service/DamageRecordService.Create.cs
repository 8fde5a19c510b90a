/*
 * Builds and saves a confirmed damage record from an add request and the material's current stock
 * summary, then pushes that outflow into the real-time detail service and the value statistics
 * service. The caller runs CreateAsync first and passes the record it returns to AddDetailAsync.
 * It computes one total cost and hands the same figure to both AddDetailAsync and
 * SetRealTimeStatAsync, so the detail entry and the statistics agree on value.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 废旧物资流水服务类
/// </summary>
public partial class DamageRecordService : BaseService, IDamageRecordService
{
    /// <summary>
    /// 创建实体
    /// </summary>
    /// <param name="request"></param>
    /// <param name="summary"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<DamageRecord?> CreateAsync(DamageRecordAddRequest request, RealTimeSummary summary, CancellationToken cancellationToken = default)
    {
        // Before and after quantities come from the summary's Num, the on-hand count, not from the
        // AvailableNum the caller checks: Num 10 with a request of 3 gives BeforeNum 10 and
        // AfterNum 7. The state is set straight to confirmed, so records made here never wait in
        // the to-be-confirmed state.
        var _po = new DamageRecord()
        {
            MaterialNameListId = request.MaterialNameListId,
            BeforeNum = summary.Num,
            Num = request.Num,
            AfterNum = summary.Num - request.Num,
            LocationDesc = request.LocationDesc,
            State = DamageRecordState.Confirmined,
            Remark = request.Remark,
            CreateTime = DateTime.Now,
        };

        // Returns null when the repository reports a failed insert; the caller treats null as a
        // soft failure and returns false.
        return (await _repository.InsertAsync(_po, cancellationToken).ConfigureAwait(false)) ? _po : default;
    }

    /// <summary>
    /// LocationDesc holds JSON text and is turned back into location items here, with a blank value
    /// giving an empty list. Price carries the total cost of the disposal, not a unit price.
    /// </summary>
    private async Task<bool> AddDetailAsync(DamageRecord model, decimal totalCost, CancellationToken cancellationToken = default) => await _provider.GetRequiredService<IRealTimeDetailService>().AddDetailByDamageRecordAsync(new AddRealTimeDetailRequest()
    {
        Id = model.Id,
        MaterialNameListId = model.MaterialNameListId,
        Price = totalCost,
        Num = model.Num,
        LocationItems = string.IsNullOrWhiteSpace(model.LocationDesc) ? [] : JsonConvert.DeserializeObject<List<Warehouse.LocationItem>>(model.LocationDesc, JsonConstant.CacheSerializerSettings)
    }, cancellationToken);


    /// <summary>
    /// Sends a damage event for one material, carrying its total disposed value, to the statistics
    /// service.
    /// </summary>
    private async Task<bool> SetRealTimeStatAsync(long materialId, decimal totalCost, CancellationToken cancellationToken = default) => await _provider.GetRequiredService<IRealValueTimeStatService>().SetMaterialRealTimeStatAsync(new()
    {
        EventType = SummaryDetailEventType.Damage,
        MaterialDetailItmes = new[] {
              new SetRealTimeMaterialDetailRequest()
              {
                  MaterialNameListId = materialId,
                  TotalValue = totalCost
              }
        }
    }, cancellationToken);
}
