using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增物料申领
/// </summary>
public class AddApplyRequest : BaseAddApplyRequest
{
    /// <summary>是否自动通过</summary>
    public bool AutoPass { get; set; }

    /// <summary>是否自动发起审核</summary>
    public bool AutoStartAudit { get; set; }

    /// <summary>是否领用</summary>
    public bool IsCollect { get; set; }

    /// <summary>是否申领任务</summary>
    public bool IsApplyTask { get; set; }
}


/// <summary>
/// 新增/编辑申领记录
/// </summary>
public class SetApplyListRequest
{
    /// <summary>申领记录 id（0 表示新增）</summary>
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

    /// <summary>审核结果：1通过，2拒绝</summary>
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

    /// <summary>希望到达时间</summary>
    public DateTime? HopeArriveTime { get; set; }
}

/// <summary>
/// 申领记录主键
/// </summary>
public class KeyApplyListRequest
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 申领记录分页查询
/// </summary>
public class PageApplyListRequest : PageRequest
{
}

/// <summary>
/// 申领记录列表查询
/// </summary>
public class ListApplyListRequest
{
}

/// <summary>
/// 新增物料采购/申领（基础信息）
/// </summary>
public class BaseAddApplyRequest
{
    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>用途</summary>
    public string? Usage { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }

    /// <summary>使用部位Id</summary>
    public string? UseById { get; set; }

    /// <summary>希望到达时间</summary>
    public DateTime HopeArriveTime { get; set; }

    /// <summary>外部id</summary>
    public string? OuterId { get; set; }

    /// <summary>申领人所在班组id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>申领人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }
}

/// <summary>
/// 以人/班组为单位的物料申领
/// </summary>
public class MaterialApplyRequest
{
    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>领取对象（人员或班组及其数量）</summary>
    public List<SetApplyObjectRequest>? ApplyObjects { get; set; }
}

/// <summary>
/// 发起提料/发起申领
/// </summary>
public class InitiateMaterialRequest
{
    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>审核路径</summary>
    public string? Path { get; set; }

    /// <summary>是否汇总</summary>
    public bool IsCollect { get; set; }

    /// <summary>领取人员及数量</summary>
    public List<UserApplyResponse> UserObjects { get; set; } = [];

    /// <summary>领取班组及数量</summary>
    public List<TeamApplyResponse> TeamObjects { get; set; } = [];

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>待申领物品 id</summary>
    public List<long> WaitingMaterialIds { get; set; } = [];

    /// <summary>审批环节</summary>
    public ApprovalProcess AuditState { get; set; }
}

/// <summary>
/// 拒绝发起提料
/// </summary>
public class RejectApplyListRequest
{
    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 撤销申领
/// </summary>
public class WithdrawApplyListRequest
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }

    /// <summary>申领记录 id（旧流程）</summary>
    public long ApplyId { get; set; }

    /// <summary>处理结果</summary>
    public string? Result { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 重新领取/变更申领
/// </summary>
public class RenewRequest
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }

    /// <summary>申领记录 id（旧流程）</summary>
    public long ApplyId { get; set; }

    /// <summary>领取数量（旧流程）</summary>
    public decimal Number { get; set; }

    /// <summary>申领数量（大于零时替换原数量）</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>用途</summary>
    public string? Usage { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }

    /// <summary>使用部位Id</summary>
    public string? UseById { get; set; }

    /// <summary>申领人所在班组id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>申领人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>处理结果</summary>
    public string? Result { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>变更数量（变更计划）</summary>
    public decimal ApplyCount { get; set; }

    /// <summary>材料id（变更计划）</summary>
    public long MaterialId { get; set; }

    /// <summary>是否按计量变更（变更计划）</summary>
    public bool IsMeasure { get; set; }

    /// <summary>数据 id（变更计划）</summary>
    public long EntityId { get; set; }
}

/// <summary>
/// 变更计划后的申领状态（消息 Operate.ApplyList.SetApplyStatusMix）
/// </summary>
public class SetApplyStatusMixRequest
{
    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>当前申请状态</summary>
    public ApplyStatus NowStatus { get; set; }

    /// <summary>数据 id</summary>
    public long DataId { get; set; }
}

/// <summary>
/// 确认领取
/// </summary>
public class TakeConfirmRequest
{
    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 仓库审核列表分页查询
/// </summary>
public class GetAuditAppliesRequest : PageRequest
{
    /// <summary>创建月份，格式yyyyMM</summary>
    public int? Month { get; set; }

    /// <summary>申领人（模糊匹配）</summary>
    public string? CreateUserName { get; set; }

    /// <summary>物料名称（模糊匹配）</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料编码（模糊匹配）</summary>
    public string? Code { get; set; }
}

/// <summary>
/// 待出库/待申领列表分页查询
/// </summary>
public class WaitingApplyItemRequest : PageRequest
{
    /// <summary>创建月份，格式yyyyMM</summary>
    public int? Month { get; set; }

    /// <summary>物料名称（模糊匹配）</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料编码（模糊匹配）</summary>
    public string? Code { get; set; }

    /// <summary>申领人（模糊匹配）</summary>
    public string? CreateUserName { get; set; }

    /// <summary>申请状态</summary>
    public ApplyStatus? State { get; set; }

    /// <summary>项目id</summary>
    public long? ProjectId { get; set; }

    /// <summary>关键字</summary>
    public string? KeyWords { get; set; }

    /// <summary>每页条数（待申领物品分页）</summary>
    public int PageSize { get; set; }
}

/// <summary>
/// 依据状态查询整个项目的申领记录
/// </summary>
public class ApplyStatusParamRequest : PageRequest
{
    /// <summary>创建月份，格式yyyyMM</summary>
    public int? Month { get; set; }

    /// <summary>物料名称（模糊匹配）</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料编码（模糊匹配）</summary>
    public string? Code { get; set; }

    /// <summary>申领人（模糊匹配）</summary>
    public string? CreateUserName { get; set; }

    /// <summary>申请状态</summary>
    public ApplyStatus? State { get; set; }
}

/// <summary>
/// 发起审核页面查询
/// </summary>
public class ApplyAllNewQueryParamRequest : PageRequest
{
    /// <summary>创建月份，格式yyyyMM</summary>
    public int? Month { get; set; }

    /// <summary>申领人（模糊匹配）</summary>
    public string? CreateUserName { get; set; }

    /// <summary>物料名称（模糊匹配）</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料编码（模糊匹配）</summary>
    public string? Code { get; set; }
}

/// <summary>
/// 物料申领统计查询
/// </summary>
public class QueryByPageMaterialApplyListRequest
{
    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>仓库id</summary>
    public long WarehouseId { get; set; }

    /// <summary>施工标段id</summary>
    public long ConstructionSectionId { get; set; }

    /// <summary>区域id</summary>
    public long AreaId { get; set; }

    /// <summary>分部工程id</summary>
    public List<long>? SectionEngineeringIds { get; set; }

    /// <summary>开始时间</summary>
    public DateTime? StartDate { get; set; }

    /// <summary>结束时间</summary>
    public DateTime? EndDate { get; set; }

    /// <summary>关键字</summary>
    public string? KeyWords { get; set; }

    /// <summary>材料id</summary>
    public long MaterialId { get; set; }
}

/// <summary>
/// 新增出库暂存记录
/// </summary>
public class OutRecordAddRequest
{
    /// <summary>申领记录id</summary>
    public long? ApplyListId { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>出库数量</summary>
    public decimal Num { get; set; }

    /// <summary>存放地/仓库号 出库数量（LocationItem 列表 JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>货物去向：1本项目出库，2调拨出库</summary>
    public int? OutTo { get; set; }

    /// <summary>类型：1正常出入库，2直入直出</summary>
    public int OpType { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }

    /// <summary>领用人id</summary>
    public string? TakeUserId { get; set; }

    /// <summary>领用人姓名</summary>
    public string? TakeUserName { get; set; }

    /// <summary>领用人所在班组id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>领用人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>出库单 ID</summary>
    public long OrderId { get; set; }

    /// <summary>出库单号（确认出库时返回）</summary>
    public string? OrderNo { get; set; }
}

/// <summary>
/// 待出库列表出库（同时更新申领记录的用途与使用部位）
/// </summary>
public class WaitingOutRecordAddRequest : OutRecordAddRequest
{
    /// <summary>用途</summary>
    public string? Usage { get; set; }

    /// <summary>使用部位Id</summary>
    public long UseById { get; set; }
}

/// <summary>
/// 确认出库
/// </summary>
public class OutRequest
{
    /// <summary>出库暂存记录 id</summary>
    public List<long> Ids { get; set; } = [];
}
