using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑出库记录
/// </summary>
public class SetOutRecordRequest
{
    /// <summary>出库记录 id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>申领记录 id</summary>
    public long? ApplyListId { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>材料 id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>出库数量</summary>
    public decimal Num { get; set; }

    /// <summary>已退库数量总和</summary>
    public decimal TotalBackNum { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>出库数量总价</summary>
    public decimal TotalPrice { get; set; }

    /// <summary>出库总价计算方式备注</summary>
    public string? TotalPriceCalcRemark { get; set; }

    /// <summary>状态：1暂存状态，2已成功出库</summary>
    public OutRecordType Type { get; set; }

    /// <summary>存放地/仓库号 出库数量（LocationItem 的 JSON 数组）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>货物去向：1本项目出库，2调拨出库</summary>
    public OutTo? OutTo { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }

    /// <summary>领用人 id</summary>
    public string? TakeUserId { get; set; }

    /// <summary>领用人姓名</summary>
    public string? TakeUserName { get; set; }

    /// <summary>领用人所在班组 id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>领用人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>创建月份，格式 yyyyMM</summary>
    public int Month { get; set; }

    /// <summary>类型：1正常出入库，2直入直出</summary>
    public OpType OpType { get; set; }

    /// <summary>应退数量</summary>
    public decimal? ShouldBackNum { get; set; }

    /// <summary>实退数量</summary>
    public decimal? ActualBackNum { get; set; }

    /// <summary>遗失数量</summary>
    public decimal? LossNum { get; set; }

    /// <summary>废旧物料存放地/仓库号</summary>
    public string? DamageLocationDesc { get; set; }

    /// <summary>废旧物料图片，多个之间用逗号隔开</summary>
    public string? DamageAttachment { get; set; }

    /// <summary>班组剩余总量</summary>
    public decimal? TeamLeftTotalNum { get; set; }

    /// <summary>出库单 id</summary>
    public long OrderId { get; set; }

    /// <summary>出库时间</summary>
    public DateTime? OutTime { get; set; }

    /// <summary>出库单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>是否工具：0否，1是</summary>
    public int IsTool { get; set; }

    /// <summary>是否已送还：0否，1是</summary>
    public int IsSendIn { get; set; }

    /// <summary>首次出库时间</summary>
    public DateTime? FirstOutDate { get; set; }

    /// <summary>是否样品箱：0否，1是</summary>
    public int IsSampleBox { get; set; }

    /// <summary>出库操作人</summary>
    public string? OutOperator { get; set; }

    /// <summary>使用次数</summary>
    public int? UseCount { get; set; }

    /// <summary>实验室 id</summary>
    public long LaboratoryId { get; set; }

    /// <summary>实验室申领对象 id</summary>
    public long LaboratoryAppliedObjectsId { get; set; }

    /// <summary>申领类别 id</summary>
    public long ApplyTypeId { get; set; }

    /// <summary>是否以旧换新：0否，1是</summary>
    public int IsTradeIn { get; set; }

    /// <summary>以旧换新的旧物是否已处理：0否，1是</summary>
    public int IsTradeOut { get; set; }

    /// <summary>以旧换新的旧物入库记录 id</summary>
    public long ChangeOldInstockId { get; set; }

    /// <summary>以旧换新的旧物数量</summary>
    public decimal ChangeOldNum { get; set; }
}

/// <summary>
/// 出库记录主键
/// </summary>
public class KeyOutRecordRequest
{
    /// <summary>出库记录 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 出库记录分页查询（出库流水，也用于导出）
/// </summary>
public class PageOutRecordRequest : PageRequest
{
    /// <summary>筛选月份（按 yyyyMM 比较）</summary>
    public DateTime? FilterMonth { get; set; }

    /// <summary>物料分类 id（含下级，0 表示不限）</summary>
    public long MaterialCategoryId { get; set; }

    /// <summary>物料类型 id（含下级，0 表示不限）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料 id（0 表示不限）</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>出库状态（0 表示不限）</summary>
    public OutRecordType Type { get; set; }

    /// <summary>领用班组 id（0 表示不限）</summary>
    public long TakeUserTeamId { get; set; }

    /// <summary>关键字（物料编码/名称/规格/型号）</summary>
    public string? KeyWord { get; set; }
}

/// <summary>
/// 出库记录列表查询
/// </summary>
public class ListOutRecordRequest
{
}

/// <summary>
/// 按班组/日期查询发放记录
/// </summary>
public class TeamOutRecordRequest
{
    /// <summary>开始时间（出库时间）</summary>
    public DateTime? StartDate { get; set; }

    /// <summary>结束时间（出库时间）</summary>
    public DateTime? EndDate { get; set; }

    /// <summary>班组 id 集合（空表示不限）</summary>
    public List<string>? TeamIds { get; set; }

    /// <summary>是否劳保（true 时按人列出，否则按班组汇总）</summary>
    public bool IsLabour { get; set; }
}

/// <summary>
/// App 端“谁有工具”分页查询
/// </summary>
public class WhoHasToolQueryParamRequest : PageRequest
{
    /// <summary>物料类型 id（含下级，0 表示不限）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>关键字（物料名称）</summary>
    public string? Keywords { get; set; }
}

/// <summary>
/// 班组物资统计分页查询
/// </summary>
public class TeamMaterialStatParamRequest : PageRequest
{
    /// <summary>班组 id</summary>
    public string? TeamId { get; set; }

    /// <summary>筛选月份（按 yyyyMM 比较）</summary>
    public DateTime? FilterMonth { get; set; }

    /// <summary>物料分类 id（0 表示不限）</summary>
    public long MaterialCategoryId { get; set; }

    /// <summary>物料类型 id（0 表示不限）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>关键字（物料名称）</summary>
    public string? KeyWord { get; set; }
}

/// <summary>
/// 按领用人汇总出库流水分页查询
/// </summary>
public class OutRecordByTakeUserParamRequest : PageRequest
{
    /// <summary>班组 id</summary>
    public string? TeamId { get; set; }

    /// <summary>筛选月份（按 yyyyMM 比较）</summary>
    public DateTime? FilterMonth { get; set; }

    /// <summary>物料 id（0 表示不限）</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>领用人姓名（精确匹配）</summary>
    public string? TakeUserName { get; set; }
}

/// <summary>
/// 暂存（待出库）记录分页查询
/// </summary>
public class OutRecordTempListQueryParamRequest : PageRequest
{
    /// <summary>物料类型 id（0 表示不限）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>领用班组 id（0 表示不限）</summary>
    public long TakeUserTeamId { get; set; }

    /// <summary>领用人姓名（模糊匹配）</summary>
    public string? TakeUserName { get; set; }

    /// <summary>筛选月份（按 yyyyMM 比较）</summary>
    public DateTime? FilterMonth { get; set; }

    /// <summary>关键字（批次号/申领类型/物料名称/编码/规格/型号/领用人）</summary>
    public string? KeyWord { get; set; }
}

/// <summary>
/// 以旧换新出库记录分页查询
/// </summary>
public class TradeInPageRequest : PageRequest
{
    /// <summary>物料类型 id（含下级，0 表示不限）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>是否维修（空表示不限）</summary>
    public bool? IsRepair { get; set; }

    /// <summary>实验室 id（0 表示不限）</summary>
    public long LaboratoryId { get; set; }
}

/// <summary>
/// 班组消耗详情查询
/// </summary>
public class MaterialConsumptionStatRequest : PageRequest
{
    /// <summary>月份，格式 yyyyMM（空或 0 表示不限）</summary>
    public int? Month { get; set; }

    /// <summary>物料 id（0 表示不限）</summary>
    public long MaterialId { get; set; }

    /// <summary>领用班组 id（空表示不限）</summary>
    public string? TakeUserTeamId { get; set; }
}
