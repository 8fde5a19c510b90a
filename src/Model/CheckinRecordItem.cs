using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse;

/// <summary>
/// 验收记录预览项（含展开后的存放库位路径）
/// </summary>
public class CheckinRecordItem : CheckinRecordResponse
{
    /// <summary>存放库位路径（每个选中库位一条从根到该库位的路径）</summary>
    public List<List<LocationItem>>? LocationList { get; set; }
}
