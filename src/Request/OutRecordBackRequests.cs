using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑退库记录
/// </summary>
public class SetOutRecordBackRequest
{
    /// <summary>退库记录 id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>出库记录 id</summary>
    public long OutRecordId { get; set; }

    /// <summary>退库数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>存放地/仓库号 退库数量（LocationItem 的 JSON 数组）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>退库人 id</summary>
    public string? BackUserId { get; set; }

    /// <summary>退库人姓名</summary>
    public string? BackUserName { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 退库记录主键
/// </summary>
public class KeyOutRecordBackRequest
{
    /// <summary>退库记录 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 退库记录分页查询
/// </summary>
public class PageOutRecordBackRequest : PageRequest
{
}

/// <summary>
/// 退库记录列表查询
/// </summary>
public class ListOutRecordBackRequest
{
}

/// <summary>
/// 新增退库（按出库记录）
/// </summary>
public class OutRecordBackAddRequest
{
    /// <summary>出库记录 id</summary>
    public long OutRecordId { get; set; }

    /// <summary>退库数量</summary>
    public decimal Num { get; set; }

    /// <summary>存放地/仓库号 退库数量（LocationItem 的 JSON 数组）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>退库人 id</summary>
    public string? BackUserId { get; set; }

    /// <summary>退库人姓名</summary>
    public string? BackUserName { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 按申领人员退库
/// </summary>
public class OutRecordBackByApplyUserAddRequest
{
    /// <summary>申领人员 id</summary>
    public long ApplyUserId { get; set; }

    /// <summary>物料 id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>退库总数量</summary>
    public decimal Num { get; set; }

    /// <summary>退库存放位置（SimpleLocationItem 的 JSON 数组，只用第一项）</summary>
    public string? LocationDesc { get; set; }
}

/// <summary>
/// 退库流水分页查询
/// </summary>
public class OutRecordBackPageRequest : PageRequest
{
    /// <summary>月份（按退库创建时间的 yyyyMM 过滤）</summary>
    public DateTime? Month { get; set; }

    /// <summary>物料编码（模糊匹配）</summary>
    public string? MCode { get; set; }

    /// <summary>物料名称（模糊匹配）</summary>
    public string? MName { get; set; }

    /// <summary>规格型号（模糊匹配）</summary>
    public string? MSize { get; set; }
}
