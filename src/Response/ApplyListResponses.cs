using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 申领记录详情
/// </summary>
public class ApplyListResponse
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }

    /// <summary>外部id</summary>
    public string? OuterId { get; set; }

    /// <summary>是否汇总：0 否；1 是</summary>
    public bool IsCollect { get; set; }

    /// <summary>是否自动审核通过：1是，0否</summary>
    public int AutoPass { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>创建月份，格式yyyyMM</summary>
    public int Month { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>审批数量</summary>
    public decimal? AuditNum { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }

    /// <summary>用途</summary>
    public string? Usage { get; set; }

    /// <summary>审核结果：1通过，2拒绝（空表示未审核）</summary>
    public int? AuditResult { get; set; }

    /// <summary>审核理由</summary>
    public string? AuditReason { get; set; }

    /// <summary>仓库审核签名</summary>
    public string? AuditSignUrl { get; set; }

    /// <summary>仓库审核人员id</summary>
    public string? WarehouseAuditUserId { get; set; }

    /// <summary>类型：1领用；2采购</summary>
    public ApplyType ApplyType { get; set; }

    /// <summary>申请状态</summary>
    public ApplyStatus ApplyState { get; set; }

    /// <summary>操作人帐号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人名称</summary>
    public string? CreateUserName { get; set; }

    /// <summary>申领人id</summary>
    public string? TakeUserId { get; set; }

    /// <summary>申领人姓名</summary>
    public string? TakeUserName { get; set; }

    /// <summary>申领人所在班组id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>申领人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>使用部位Id</summary>
    public string? UseById { get; set; }

    /// <summary>是否已经点过申领，1是，0否</summary>
    public int ApplyClicked { get; set; }

    /// <summary>是否已经出库清点：1是，0否</summary>
    public int OutCounted { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>希望到达时间</summary>
    public DateTime? HopeArriveTime { get; set; }
}

/// <summary>
/// 申领记录列表项
/// </summary>
public class ApplyListItemResponse : ApplyListResponse
{
}

/// <summary>
/// 我的申领详情（含图片与领取对象）
/// </summary>
public class ApplyListDetailResponse : ApplyListResponse
{
    /// <summary>申领图片</summary>
    public string[]? Pics { get; set; }

    /// <summary>按人员领取的数量</summary>
    public IEnumerable<UserApplyResponse>? UserApplies { get; set; }

    /// <summary>按班组领取的数量</summary>
    public IEnumerable<TeamApplyResponse>? TeamApplies { get; set; }
}

/// <summary>
/// 人员领取数量
/// </summary>
public class UserApplyResponse
{
    /// <summary>领取人id</summary>
    public long UserId { get; set; }

    /// <summary>领取人姓名</summary>
    public string? UserName { get; set; }

    /// <summary>领取数量</summary>
    public decimal ApplyNum { get; set; }
}

/// <summary>
/// 班组领取数量
/// </summary>
public class TeamApplyResponse
{
    /// <summary>班组id</summary>
    public long TeamId { get; set; }

    /// <summary>班组名称</summary>
    public string? TeamName { get; set; }

    /// <summary>领取数量</summary>
    public decimal ApplyNum { get; set; }
}

/// <summary>
/// 领用人/班组及其领取数量
/// </summary>
public class ApplyNumResponse
{
    /// <summary>领取对象 id</summary>
    public long Value { get; set; }

    /// <summary>领取人或班组名称</summary>
    public string? Text { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>领取人（使用部位）id</summary>
    public string? UseById { get; set; }

    /// <summary>领取班组id</summary>
    public string? TakeUserTeamId { get; set; }
}

/// <summary>
/// 外部单据+物料的审核结果
/// </summary>
public class OuterAuditResponse
{
    /// <summary>外部id</summary>
    public string? OuterId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>是否审核通过</summary>
    public bool IsApproved { get; set; }
}

/// <summary>
/// 物料申领统计
/// </summary>
public class MaterialsApplyStatResponse
{
    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialId { get; set; }

    /// <summary>材料id（申领记录）</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>材料类别id</summary>
    public long CategoryId { get; set; }

    /// <summary>物料编码</summary>
    public string? MaterialCode { get; set; }

    /// <summary>物料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>规格型号</summary>
    public string? MaterialSpec { get; set; }

    /// <summary>物料固定编码</summary>
    public string? MaterialFixedCode { get; set; }

    /// <summary>计量单位</summary>
    public string? MaterialUnit { get; set; }

    /// <summary>计量单位（硬成本统计）</summary>
    public string? Unit { get; set; }

    /// <summary>使用部位Id</summary>
    public string? UseById { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>审批数量</summary>
    public decimal AuditNum { get; set; }

    /// <summary>数量合计</summary>
    public decimal Quantity { get; set; }
}

/// <summary>
/// 仓库审核列表项
/// </summary>
public class AuditAppliesResponse
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }

    /// <summary>类型：1领用；2采购</summary>
    public ApplyType ApplyType { get; set; }

    /// <summary>申请状态</summary>
    public ApplyStatus ApplyState { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>审批数量</summary>
    public decimal? AuditNum { get; set; }

    /// <summary>已出库数量</summary>
    public decimal? OutNum { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>计量单位</summary>
    public string? UnitName { get; set; }

    /// <summary>用途</summary>
    public string? Usage { get; set; }

    /// <summary>物料类型名称</summary>
    public string? TypeName { get; set; }

    /// <summary>希望到达时间</summary>
    public DateTime? HopeArriveTime { get; set; }

    /// <summary>申领人</summary>
    public string? CreateUserName { get; set; }

    /// <summary>申领人所在班组id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>申领人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>物料图片</summary>
    public string? PhotoUrl { get; set; }
}

/// <summary>
/// 待出库/待申领列表项
/// </summary>
public class WaitingApplyItemResponse
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }

    /// <summary>类型：1领用；2采购</summary>
    public ApplyType ApplyType { get; set; }

    /// <summary>申请状态</summary>
    public ApplyStatus ApplyState { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>审批数量</summary>
    public decimal? AuditNum { get; set; }

    /// <summary>已出库数量</summary>
    public decimal? OutNum { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>计量单位</summary>
    public string? UnitName { get; set; }

    /// <summary>用途</summary>
    public string? Usage { get; set; }

    /// <summary>物料类型名称</summary>
    public string? TypeName { get; set; }

    /// <summary>希望到达时间</summary>
    public DateTime? HopeArriveTime { get; set; }

    /// <summary>申领人</summary>
    public string? CreateUserName { get; set; }

    /// <summary>申领人所在班组id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>申领人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>创建月份，格式yyyyMM</summary>
    public int Month { get; set; }

    /// <summary>创建年份</summary>
    public int Year { get; set; }

    /// <summary>是否当月</summary>
    public bool IsCurrenyMonth { get; set; }

    /// <summary>存放位置及数量</summary>
    public List<LocationItem>? LocationItems { get; set; }

    /// <summary>存放位置及数量（含名称）</summary>
    public string? LocationItemsWithName { get; set; }

    /// <summary>存放位置描述（JSON，含名称）</summary>
    public string? RealTimeLocationDescJSONStrWithName { get; set; }

    /// <summary>申领通知 id</summary>
    public long ApplyPersonNotifyId { get; set; }

    /// <summary>物料信息</summary>
    public object? MaterialInfo { get; set; }

    /// <summary>使用部位</summary>
    public string? Position { get; set; }

    /// <summary>需用日期</summary>
    public DateTime? NeedDate { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>编号</summary>
    public string? Number { get; set; }
}

/// <summary>
/// 项目申领记录（App）
/// </summary>
public class AppApplyListVoResponse
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }

    /// <summary>采购数量</summary>
    public decimal? PurchaseNum { get; set; }

    /// <summary>类型：1领用；2采购</summary>
    public ApplyType ApplyType { get; set; }

    /// <summary>申请状态</summary>
    public ApplyStatus ApplyState { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>审批数量</summary>
    public decimal? AuditNum { get; set; }

    /// <summary>已出库数量</summary>
    public decimal? OutNum { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>计量单位</summary>
    public string? UnitName { get; set; }

    /// <summary>用途</summary>
    public string? Usage { get; set; }

    /// <summary>物料类型名称</summary>
    public string? TypeName { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }

    /// <summary>使用部位Id</summary>
    public string? UseById { get; set; }

    /// <summary>希望到达时间</summary>
    public DateTime? HopeArriveTime { get; set; }

    /// <summary>是否汇总</summary>
    public bool IsCollect { get; set; }

    /// <summary>采购人</summary>
    public string? BuyBy { get; set; }

    /// <summary>计划采购时间</summary>
    public DateTime? PlanPurchaseTime { get; set; }

    /// <summary>实际采购时间</summary>
    public DateTime? ActualPurchaseTime { get; set; }

    /// <summary>到货时间</summary>
    public DateTime? ArrivalTime { get; set; }

    /// <summary>入库时间</summary>
    public DateTime? EntryTime { get; set; }

    /// <summary>出库时间</summary>
    public DateTime? OutTime { get; set; }

    /// <summary>申领人</summary>
    public string? CreateUserName { get; set; }

    /// <summary>申领人所在班组id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>申领人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>物料图片</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>创建月份，格式yyyyMM</summary>
    public int Month { get; set; }

    /// <summary>创建年份</summary>
    public int Year { get; set; }

    /// <summary>是否当月</summary>
    public bool IsCurrenyMonth { get; set; }
}

/// <summary>
/// 发起审核页面列表项
/// </summary>
public class ApplyAllNewVoResponse
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料类型名称</summary>
    public string? TypeName { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>计量单位</summary>
    public string? UnitName { get; set; }

    /// <summary>类型：1领用；2采购</summary>
    public ApplyType ApplyType { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>审批数量</summary>
    public decimal? AuditNum { get; set; }

    /// <summary>申请状态</summary>
    public ApplyStatus ApplyState { get; set; }

    /// <summary>用途</summary>
    public string? Usage { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }

    /// <summary>希望到达时间</summary>
    public DateTime? HopeArriveTime { get; set; }

    /// <summary>申领人</summary>
    public string? CreateUserName { get; set; }

    /// <summary>申领人所在班组id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>申领人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>物料图片</summary>
    public string? PhotoUrl { get; set; }
}
