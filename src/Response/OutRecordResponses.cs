using Newtonsoft.Json;
using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 出库记录详情
/// </summary>
public class OutRecordResponse
{
    /// <summary>出库记录 id</summary>
    public long Id { get; set; }

    /// <summary>申领记录 id</summary>
    public long? ApplyListId { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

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

    /// <summary>是否删除，0否，1是</summary>
    public int IsDelete { get; set; }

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

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>出库时间</summary>
    public DateTime? OutTime { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 出库记录列表项
/// </summary>
public class OutRecordItemResponse : OutRecordResponse
{
}

/// <summary>
/// 出库记录（暂存/按批次号）列表项
/// </summary>
public class OutListVoResponse : OutRecordResponse
{
    /// <summary>出库检测值 Wapna（库内按 ×100 存储，返回前已除以 100）</summary>
    public decimal? OutWapna { get; set; }

    /// <summary>出库 pH 值（库内按 ×100 存储，返回前已除以 100）</summary>
    public decimal? OutPH { get; set; }

    /// <summary>出库干燥失重值（库内按 ×100 存储，返回前已除以 100）</summary>
    public decimal? OutDryvapors { get; set; }

    /// <summary>仓位显示文本，如 "A区(5);B区(2)"</summary>
    public string? LocationShowTxt { get; set; }

    /// <summary>废旧物料推荐存放位置（含名称）</summary>
    public List<LocationItem>? RecommendDamageLocationList { get; set; }

    /// <summary>仓位明细（由 LocationDesc 解析）</summary>
    public List<LocationItem>? LocationItems => string.IsNullOrWhiteSpace(LocationDesc) ? null : JsonConvert.DeserializeObject<List<LocationItem>>(LocationDesc);

    /// <summary>废旧物料存放位置（由 DamageLocationDesc 解析；为数组时取第一项）</summary>
    public LocationItem? DamageLocationItems => string.IsNullOrWhiteSpace(DamageLocationDesc) ? null
        : DamageLocationDesc.TrimStart().StartsWith('[') ? JsonConvert.DeserializeObject<List<LocationItem>>(DamageLocationDesc)?.FirstOrDefault()
        : JsonConvert.DeserializeObject<LocationItem>(DamageLocationDesc);
}

/// <summary>
/// 以班组为单位的物资领用记录
/// </summary>
public class BaseTakeOutRecordItemResponse
{
    /// <summary>标识（班组 id）</summary>
    public string? Id { get; set; }

    /// <summary>名称（班组名称或领用人姓名）</summary>
    public string? Name { get; set; }

    /// <summary>班组 id</summary>
    public string? TeamId { get; set; }

    /// <summary>班组名称</summary>
    public string? TeamName { get; set; }

    /// <summary>最近领用日期的月份</summary>
    public int? Month { get; set; }

    /// <summary>最近领用日期的日</summary>
    public int? Day { get; set; }

    /// <summary>最近领用日期的人员标签</summary>
    public string? PersonnelLabel { get; set; }

    /// <summary>按物料汇总的领用明细</summary>
    public IEnumerable<MaterialItemsResponse>? MaterialItems { get; set; }
}

/// <summary>
/// 以人为单位的物资领用记录
/// </summary>
public class TakeUserOutRecordItemResponse : BaseTakeOutRecordItemResponse
{
    /// <summary>领用人编码</summary>
    public string? PerCode { get; set; }
}

/// <summary>
/// 按物料汇总的领用/发放明细
/// </summary>
public class MaterialItemsResponse
{
    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>物料类型名称</summary>
    public string? TypeName { get; set; }

    /// <summary>明细项（Value 为名称，Text 为数量等显示文本）；declared as object so that the items' own members
    /// (ObjectId, the photo item's Id/Code/…) are written, not only those of ValueText</summary>
    public IEnumerable<object>? UserItems { get; set; }
}

/// <summary>
/// 带对象 id 的值与文本（Value 为名称，Text 为显示文本）
/// </summary>
public class ObjectIdResponse : ValueText<string>
{
    /// <summary>对象 id（人员 id 或班组 id）</summary>
    public long ObjectId { get; set; }
}

/// <summary>
/// 发放记录明细行
/// </summary>
public class DistributionRecordItemsResponse
{
    /// <summary>出库日期，格式 yyyy-MM-dd</summary>
    public string? Date { get; set; }

    /// <summary>星期</summary>
    public int Week { get; set; }

    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>物料类型名称</summary>
    public string? TypeName { get; set; }

    /// <summary>领用人 id</summary>
    public long UserId { get; set; }

    /// <summary>领用人姓名</summary>
    public string? TakeUserName { get; set; }

    /// <summary>领用班组 id</summary>
    public long TeamId { get; set; }

    /// <summary>领用班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>出库数量</summary>
    public decimal Num { get; set; }
}

/// <summary>
/// 按日期汇总的物资发放记录
/// </summary>
public class MaterialOutRecordResponse
{
    /// <summary>出库日期，格式 yyyy-MM-dd</summary>
    public string? Date { get; set; }

    /// <summary>星期</summary>
    public int Week { get; set; }

    /// <summary>按物料汇总的发放明细</summary>
    public IEnumerable<MaterialItemsResponse>? MaterialItems { get; set; }
}

/// <summary>
/// App 端“谁有工具”列表项
/// </summary>
public class WhoHasToolVoResponse
{
    /// <summary>出库记录 id</summary>
    public long Id { get; set; }

    /// <summary>领用人 id</summary>
    public string? TakeUserId { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>推荐用途</summary>
    public string? RecommendedUsage { get; set; }

    /// <summary>物料图片/链接地址</summary>
    public string? Url { get; set; }

    /// <summary>出库数量</summary>
    public decimal Num { get; set; }

    /// <summary>是否样品箱：1是，0否</summary>
    public int IsSampleBox { get; set; }

    /// <summary>有效期</summary>
    public string? ValidityPeriod { get; set; }

    /// <summary>校准到期日期</summary>
    public DateTime? CalibrationExpirationDate { get; set; }

    /// <summary>出库操作人</summary>
    public string? OutOperator { get; set; }

    /// <summary>领用人姓名</summary>
    public string? TakeUserName { get; set; }

    /// <summary>领用人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>物料编码</summary>
    public string? MCode { get; set; }

    /// <summary>物料 SFID</summary>
    public string? Sfid { get; set; }

    /// <summary>规格</summary>
    public string? Standard { get; set; }

    /// <summary>型号</summary>
    public string? Model { get; set; }

    /// <summary>最近安全检查记录：日期#结论</summary>
    public string? CheckRecord { get; set; }

    /// <summary>领用人电话</summary>
    public string? Phone { get; set; }
}

/// <summary>
/// 班组物资统计项
/// </summary>
public class TeamMaterialStatResponse
{
    /// <summary>出库记录 id</summary>
    public long Id { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>物料类型名称</summary>
    public string? MaterialType { get; set; }

    /// <summary>规格型号</summary>
    public string? Size { get; set; }

    /// <summary>计量单位</summary>
    public string? Unit { get; set; }

    /// <summary>出库数量</summary>
    public decimal Num { get; set; }
}

/// <summary>
/// 按领用人汇总的出库流水项
/// </summary>
public class OutRecordByTakeUserItemResponse
{
    /// <summary>领用人 id</summary>
    public string? TakeUserId { get; set; }

    /// <summary>领用人姓名</summary>
    public string? UserName { get; set; }

    /// <summary>领用班组 id</summary>
    public string? TeamId { get; set; }

    /// <summary>领用人编码</summary>
    public string? PerCode { get; set; }

    /// <summary>领用物料种数</summary>
    public int MaterialCount { get; set; }
}

/// <summary>
/// 以旧换新出库记录项
/// </summary>
public class TradeInPageVoResponse
{
    /// <summary>出库记录 id</summary>
    public long Id { get; set; }

    /// <summary>实验室名称</summary>
    public string? LaboratoryName { get; set; }

    /// <summary>物料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料类型名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>是否以旧换新：1是，0否</summary>
    public int IsTradeIn { get; set; }

    /// <summary>申领记录 id</summary>
    public long? ApplyListId { get; set; }

    /// <summary>交旧数量</summary>
    public decimal Num { get; set; }

    /// <summary>入库申请人/申请名称</summary>
    public string? ApplyName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 班组消耗详情项
/// </summary>
public class TeamConsumptionDetailResponse
{
    /// <summary>领用班组 id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>领用班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>物料编码</summary>
    public string? MCode { get; set; }

    /// <summary>物料名称</summary>
    public string? MName { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>计量单位</summary>
    public string? UnitName { get; set; }

    /// <summary>物料类型名称</summary>
    public string? MTypeName { get; set; }

    /// <summary>出库数量</summary>
    public decimal Num { get; set; }

    /// <summary>已退库数量</summary>
    public decimal TotalBackNum { get; set; }

    /// <summary>出库时间</summary>
    public DateTime? OutTime { get; set; }

    /// <summary>领用人姓名</summary>
    public string? TakeUserName { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }
}
