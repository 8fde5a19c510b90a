namespace RenneVik.Warehouse.Response;

/// <summary>
/// 采购深化合并为采购批次详情
/// </summary>
public class PurchaseBatchResponse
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

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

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

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 采购深化合并为采购批次列表项
/// </summary>
public class PurchaseBatchItemResponse : PurchaseBatchResponse
{
}

/// <summary>
/// 采购计划列表项
/// </summary>
public class PurchasePlanItemResponse : PurchaseBatchResponse
{
    /// <summary>当前用户是否在审核人列表中</summary>
    public bool IsOpen { get; set; }

    /// <summary>当前用户是否处于最前的审核步骤</summary>
    public bool IsCurrentAudit { get; set; }

    /// <summary>审核人列表（Auditor 的 JSON 数组）</summary>
    public string? RoleList { get; set; }

    /// <summary>审核角色 id（100 表示不校验审核人列表）</summary>
    public long RoleId { get; set; }
}

/// <summary>
/// 采购计划详情
/// </summary>
public class PurchasePlanResponse
{
    /// <summary>计划 id</summary>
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

    /// <summary>第1个审核人签名</summary>
    public string? Audit1Sign { get; set; }

    /// <summary>第2个审核人签名</summary>
    public string? Audit2Sign { get; set; }

    /// <summary>第3个审核人签名</summary>
    public string? Audit3Sign { get; set; }

    /// <summary>第4个审核人签名</summary>
    public string? Audit4Sign { get; set; }

    /// <summary>预估总价（不含已取消明细）</summary>
    public decimal? EstimatedTotalPrice { get; set; }

    /// <summary>计划状态</summary>
    public PurchasePlanStatus PurchaseState { get; set; }

    /// <summary>计划明细</summary>
    public List<PurchasePlanItem> Items { get; set; } = [];

    /// <summary>处理流程</summary>
    public List<SimpleProcessItem> Processes { get; set; } = [];
}

/// <summary>
/// 采购批次选项
/// </summary>
public class PurchaseBatchOptionsVoResponse
{
    /// <summary>采购批次 id</summary>
    public long Id { get; set; }

    /// <summary>采购批次</summary>
    public string? BatchNo { get; set; }
}

/// <summary>
/// APP 我的采购审核列表项
/// </summary>
public class PurchaseDeepenMyListVoResponse
{
    /// <summary>采购批次 id</summary>
    public long Id { get; set; }

    /// <summary>采购批次</summary>
    public string? BatchNo { get; set; }

    /// <summary>预估总价</summary>
    public decimal? EstimatedTotalPrice { get; set; }

    /// <summary>计划状态</summary>
    public PurchasePlanStatus ApplyState { get; set; }

    /// <summary>深化时间</summary>
    public DateTime StartTime { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>审核天数</summary>
    public int AuditDays { get; set; }

    /// <summary>第1个审核人id</summary>
    public string? Audit1UserId { get; set; }

    /// <summary>第1个审核人姓名</summary>
    public string? Audit1UserName { get; set; }

    /// <summary>第1个审核人结果:1通过;2拒绝</summary>
    public int? Audit1Result { get; set; }

    /// <summary>第2个审核人id</summary>
    public string? Audit2UserId { get; set; }

    /// <summary>第2个审核人姓名</summary>
    public string? Audit2UserName { get; set; }

    /// <summary>第2个审核人结果:1通过;2拒绝</summary>
    public int? Audit2Result { get; set; }

    /// <summary>第3个审核人id</summary>
    public string? Audit3UserId { get; set; }

    /// <summary>第3个审核人姓名</summary>
    public string? Audit3UserName { get; set; }

    /// <summary>第3个审核人结果:1通过;2拒绝</summary>
    public int? Audit3Result { get; set; }

    /// <summary>第4个审核人id</summary>
    public string? Audit4UserId { get; set; }

    /// <summary>第4个审核人姓名</summary>
    public string? Audit4UserName { get; set; }

    /// <summary>第4个审核人结果:1通过;2拒绝</summary>
    public int? Audit4Result { get; set; }

    /// <summary>当前用户 id</summary>
    public string? CurrentUserId { get; set; }
}

/// <summary>
/// 采购计划头信息
/// </summary>
public class PlanHeaderResponse
{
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
}
