using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑采购深化合并为采购批次（Id 为 0 或不存在时新增）
/// </summary>
public class SetPurchaseBatchRequest
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>原始记录id（从哪条记录重新发起的）</summary>
    public long? FromId { get; set; }

    /// <summary>采购批次</summary>
    public string? BatchNo { get; set; }

    /// <summary>货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采</summary>
    public GoodsSource InSource { get; set; }

    /// <summary>所属经理部</summary>
    public string? BelongDepartment { get; set; }

    /// <summary>所属项目队</summary>
    public string? BelongTeam { get; set; }

    /// <summary>中方联系人</summary>
    public string? ChinaPersonName { get; set; }

    /// <summary>所属项目</summary>
    public string? BelongProjectName { get; set; }

    /// <summary>施工点英文地址</summary>
    public string? EnglishAddr { get; set; }

    /// <summary>中方联系人手机</summary>
    public string? ChinaPersonMobile { get; set; }

    /// <summary>当地库管姓名</summary>
    public string? LocalWarehouseAdminName { get; set; }

    /// <summary>表格编号</summary>
    public string? No { get; set; }

    /// <summary>版本</summary>
    public string? Version { get; set; }

    /// <summary>完工比例</summary>
    public string? FinishPercent { get; set; }

    /// <summary>当地库管手机</summary>
    public string? LocalWarehouseAdminMobile { get; set; }

    /// <summary>预估总价</summary>
    public decimal? EstimatedTotalPrice { get; set; }

    /// <summary>物料种类数目</summary>
    public int MaterialTotalNum { get; set; }

    /// <summary>全部合格数</summary>
    public decimal AllPassNum { get; set; }

    /// <summary>部分合格数</summary>
    public decimal PartPassNum { get; set; }

    /// <summary>总数目</summary>
    public decimal TotalNum { get; set; }

    /// <summary>拒收数</summary>
    public decimal? RejectedNum { get; set; }

    /// <summary>已验收数目总和</summary>
    public decimal CheckinTotalNum { get; set; }

    /// <summary>已验收数目总和</summary>
    public decimal InTotalNum { get; set; }

    /// <summary>退货数目</summary>
    public decimal RefundNum { get; set; }

    /// <summary>补货数目</summary>
    public decimal ReplenishNum { get; set; }

    /// <summary>当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领</summary>
    public PurchasePlanStatus PurchaseState { get; set; }

    /// <summary>审核天数</summary>
    public int AuditDays { get; set; }

    /// <summary>第1个审核人id</summary>
    public string? Audit1UserId { get; set; }

    /// <summary>第1个审核人姓名</summary>
    public string? Audit1UserName { get; set; }

    /// <summary>第1个审核人结果:1通过;2拒绝</summary>
    public int? Audit1Result { get; set; }

    /// <summary>第1个审核人意见</summary>
    public string? Audit1Remark { get; set; }

    /// <summary>第1个审核人签名</summary>
    public string? Audit1Sign { get; set; }

    /// <summary>第2个审核人id</summary>
    public string? Audit2UserId { get; set; }

    /// <summary>第2个审核人姓名</summary>
    public string? Audit2UserName { get; set; }

    /// <summary>第2个审核人结果:1通过;2拒绝</summary>
    public int? Audit2Result { get; set; }

    /// <summary>第2个审核人意见</summary>
    public string? Audit2Remark { get; set; }

    /// <summary>第2个审核人签名</summary>
    public string? Audit2Sign { get; set; }

    /// <summary>第3个审核人id</summary>
    public string? Audit3UserId { get; set; }

    /// <summary>第3个审核人姓名</summary>
    public string? Audit3UserName { get; set; }

    /// <summary>第3个审核人结果:1通过;2拒绝</summary>
    public int? Audit3Result { get; set; }

    /// <summary>第3个审核人意见</summary>
    public string? Audit3Remark { get; set; }

    /// <summary>第3个审核人签名</summary>
    public string? Audit3Sign { get; set; }

    /// <summary>第4个审核人id</summary>
    public string? Audit4UserId { get; set; }

    /// <summary>第4个审核人姓名</summary>
    public string? Audit4UserName { get; set; }

    /// <summary>第4个审核人结果:1通过;2拒绝</summary>
    public int? Audit4Result { get; set; }

    /// <summary>第4个审核人意见</summary>
    public string? Audit4Remark { get; set; }

    /// <summary>第4个审核人签名</summary>
    public string? Audit4Sign { get; set; }

    /// <summary>下一个审核人序号：1~4</summary>
    public int? NextAuditSequence { get; set; }

    /// <summary>排序值,值越小，排名越靠前，非系统验收为0，其他的都为1</summary>
    public long SortNum { get; set; }

    /// <summary>提交日期</summary>
    public DateTime? SubmitDate { get; set; }

    /// <summary>验收状态：1待验收，2验收完成，3部分验收</summary>
    public CheckInStatus CheckinState { get; set; }

    /// <summary>清点状态：1待清点，2清点完成，3部分清点</summary>
    public InStatus InState { get; set; }

    /// <summary>列表显示状态：1待验收、2部分验收、3验收完成、4部分清点、5全部清点</summary>
    public ShowStatus ShowState { get; set; }

    /// <summary>深化时间</summary>
    public DateTime DeepenTime { get; set; }
}

/// <summary>
/// 采购深化合并为采购批次主键
/// </summary>
public class KeyPurchaseBatchRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 采购深化合并为采购批次分页查询
/// </summary>
public class PagePurchaseBatchRequest : PageRequest
{
}

/// <summary>
/// 采购深化合并为采购批次列表查询
/// </summary>
public class ListPurchaseBatchRequest
{
}

/// <summary>
/// 编制采购计划
/// </summary>
public class CreatePlanRequest
{
    /// <summary>计划 id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>采购批次</summary>
    public string? BatchNo { get; set; }

    /// <summary>表格编号</summary>
    public string? No { get; set; }

    /// <summary>版本</summary>
    public string? Version { get; set; }

    /// <summary>所属经理部</summary>
    public string? BelongDepartment { get; set; }

    /// <summary>所属项目</summary>
    public string? BelongProjectName { get; set; }

    /// <summary>所属项目队</summary>
    public string? BelongTeam { get; set; }

    /// <summary>施工点英文地址</summary>
    public string? EnglishAddr { get; set; }

    /// <summary>中方联系人</summary>
    public string? ChinaPersonName { get; set; }

    /// <summary>中方联系人手机</summary>
    public string? ChinaPersonMobile { get; set; }

    /// <summary>当地库管姓名</summary>
    public string? LocalWarehouseAdminName { get; set; }

    /// <summary>当地库管手机</summary>
    public string? LocalWarehouseAdminMobile { get; set; }

    /// <summary>提交日期</summary>
    public DateTime? SubmitDate { get; set; }

    /// <summary>完工比例</summary>
    public string? FinishPercent { get; set; }

    /// <summary>审核天数</summary>
    public int AuditDays { get; set; }

    /// <summary>计划明细（取 DeepId、EstimatedSinglePrice、PlanArrive）</summary>
    public List<PurchasePlanItem> Items { get; set; } = [];
}

/// <summary>
/// 重新发起采购计划
/// </summary>
public class ReinitiatePlanRequest
{
    /// <summary>计划 id</summary>
    public long Id { get; set; }

    /// <summary>审核天数</summary>
    public int AuditDays { get; set; }

    /// <summary>计划明细（取 DeepId、EstimatedSinglePrice、PlanArrive、PurchaseNum）</summary>
    public List<PurchasePlanItem> Items { get; set; } = [];
}

/// <summary>
/// 我的采购计划分页查询
/// </summary>
public class MyPurchasePlanRequest : PageRequest
{
    /// <summary>计划状态</summary>
    public PurchasePlanStatus? ApplyState { get; set; }

    /// <summary>月份，格式 yyyyMM</summary>
    public int? Month { get; set; }

    /// <summary>货物来源</summary>
    public GoodsSource InSource { get; set; }

    /// <summary>所属经理部（模糊匹配）</summary>
    public string? BelongDepartment { get; set; }

    /// <summary>提交日期起</summary>
    public DateTime? StartDate { get; set; }

    /// <summary>提交日期止（含当天）</summary>
    public DateTime? EndDate { get; set; }

    /// <summary>采购批次（模糊匹配）</summary>
    public string? BatchNo { get; set; }

    /// <summary>计划状态</summary>
    public PurchasePlanStatus? PurchaseState { get; set; }

    /// <summary>关键字（批次或表格编号）</summary>
    public string? Keyword { get; set; }
}

/// <summary>
/// 采购计划审核分页查询
/// </summary>
public class PurchasePlanRequest : MyPurchasePlanRequest
{
    /// <summary>审核类型：0 本人任一审核位；1~4 本人在第 n 审核位且未审核；空表示不限</summary>
    public int? AuditType { get; set; }
}

/// <summary>
/// 采购批次选项查询
/// </summary>
public class PurchaseBatchParamRequest
{
    /// <summary>货物来源</summary>
    public GoodsSource? InSource { get; set; }

    /// <summary>采购批次（模糊匹配）</summary>
    public string? BatchNo { get; set; }
}
