/*
 * Sets each supplier material in turn through SetAsync and returns true only if every call
 * returned true; an empty list gives true.
 */
namespace RenneVik.Warehouse.Service;

public partial class ProviderMaterialService
{
    /// <summary>
    /// 批量设置供应商物料：供应商+物料已存在时更新（样品图），否则新增；全部成功才返回 true
    /// </summary>
    [NonAction]
    public async Task<bool> SetRangeAsync(List<ProviderMaterial> items, CancellationToken cancellationToken = default)
    {
        var result = true;
        foreach (var item in items)
        {
            // &= does not short-circuit, so later items still run after one fails; results true,
            // false, true give false.
            result &= await SetAsync(new SetProviderMaterialRequest { ProviderId = item.ProviderId, MaterialId = item.MaterialId, SampleImage = item.SampleImage },
                cancellationToken).ConfigureAwait(false);
        }
        return result;
    }
}
