/*
 * Builds the batch check-in list for one purchase batch. It queries that batch's records of type
 * WaitIn, joins each to its material and material type, and projects them into response rows. It
 * then hands the rows to the location service, which fills in their location text.
 */
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using Yitter.IdGenerator;
using YitIdHelper = Yitter.IdGenerator.YitIdHelper;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse;
using Furion.DependencyInjection;
using RenneVik.Enums;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// <inheritdoc cref="IInRecordService"/>
/// </summary>
public partial class InRecordService : BaseService, IInRecordService
{
    /// <summary>
    /// 批量入库获取待入库列表
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<IEnumerable<WaitingInBatchCheckInResponse>?> GetWaitingInBatchCheckInResponsesAsync(long id, CancellationToken cancellationToken)
    {
        // Left joins keep a record even when its material or type row is missing. Those fields
        // then come back empty rather than dropping the record.
        var list = await _repository.AsQueryable()
       .LeftJoin<MaterialNameList>((i, m) => m.Id == i.MaterialNameListId)
       .LeftJoin<MaterialType>((i, m, t) => t.Id == m.MaterialTypeId)
       .Where((i, m, t) => i.PurchaseBatchId == id)
       .Where((i, m, t) => i.Type == RecordTypeEnum.WaitIn)
       .Select((i, m, t) => new WaitingInBatchCheckInResponse
       {
           Id = i.Id,
           MaterialId = m.Id,
           MaterialCode = m.Code,
           MaterialName = m.Name,
           MaterialTypeId = t.Id,
           MaterialTypeName = t.Name,
           PhotoUrl = m.PhotoUrl,
           UnitName = m.UnitName,
           Num = i.Num,
           LocationDesc = i.LocationDesc,
       }).ToListAsync(cancellationToken);
        // The location service is called only when HasVal accepts the list.
        if (list.HasVal())
        {
            // The formatter joins location names with '/' and appends the last item's Num in
            // parentheses. For example, names A and B with a last Num of 3 give "A/B(3)".
            await _provider.GetRequiredService<ILocationService>().SetLocationValueAsync(list, location => $"{string.Join('/', location.Select(it => it.Name))}({((SimpleLocationItem)location.LastOrDefault()).Num})", cancellationToken).ConfigureAwait(false);
        }
        // The list is returned even when it holds no rows.
        return list;
    }
}
