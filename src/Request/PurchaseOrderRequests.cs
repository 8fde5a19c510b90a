using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑采购订单（Id 为 0 或不存在时新增）
/// </summary>
public class SetPurchaseOrderRequest
{
    /// <summary>采购订单 Id</summary>
    public long Id { get; set; }

    /// <summary>订单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>订单总价</summary>
    public decimal TotalPrice { get; set; }

    /// <summary>物料条目数</summary>
    public int MaterialItemNum { get; set; }

    /// <summary>供应商 ID</summary>
    public long ProviderId { get; set; }

    /// <summary>供应商联系人</summary>
    public string? Contact { get; set; }

    /// <summary>供应商联系电话</summary>
    public string? Phone { get; set; }

    /// <summary>供应商地址</summary>
    public string? ProviderAddress { get; set; }

    /// <summary>客户名称</summary>
    public string? ClientName { get; set; }

    /// <summary>客户地址</summary>
    public string? ClientAddress { get; set; }

    /// <summary>所属单位</summary>
    public string? Department { get; set; }

    /// <summary>收货地址</summary>
    public string? Address { get; set; }

    /// <summary>现场联系人</summary>
    public string? SiteContact { get; set; }

    /// <summary>下单日期</summary>
    public DateTime OrderDate { get; set; }

    /// <summary>期望日期</summary>
    public DateTime ExpectedDate { get; set; }

    /// <summary>过期日期</summary>
    public DateTime ExpiryDate { get; set; }

    /// <summary>全部合格数</summary>
    public decimal AllPassNum { get; set; }

    /// <summary>部分合格数</summary>
    public decimal PartPassNum { get; set; }

    /// <summary>采购总数目</summary>
    public decimal TotalNum { get; set; }

    /// <summary>拒收数</summary>
    public decimal RejectedNum { get; set; }

    /// <summary>已验收材料种类数目总和</summary>
    public decimal CheckInTotalNum { get; set; }

    /// <summary>已清点材料种类数目总和</summary>
    public decimal InTotalNum { get; set; }

    /// <summary>退货数目</summary>
    public decimal RefundNum { get; set; }

    /// <summary>补货数目</summary>
    public decimal ReplenishNum { get; set; }

    /// <summary>列表显示状态1待验收、2部分验收、3验收完成、4部分清点、5全部清点</summary>
    public ShowStatus ShowStatus { get; set; }

    /// <summary>验收状态：1待验收，2验收完成，3部分验收</summary>
    public CheckInStatus CheckInStatus { get; set; }

    /// <summary>清点状态1待清点，2清点完成，3部分清点</summary>
    public InStatus InStatus { get; set; }

    /// <summary>订单状态；3:拒绝；10：已撤销）</summary>
    public PurchaseOrderStatus Status { get; set; }

    /// <summary>审核天数</summary>
    public int AuditDays { get; set; }

    /// <summary>下一个审核人序号：1~2</summary>
    public int NextAuditSequence { get; set; }

    /// <summary>第1个审核人id</summary>
    public long Audit1By { get; set; }

    /// <summary>第1个审核人姓名</summary>
    public string? Audit1Name { get; set; }

    /// <summary>第1个审核人结果:1通过;2拒绝</summary>
    public int Audit1Result { get; set; }

    /// <summary>第1个审核人意见</summary>
    public string? Audit1Remark { get; set; }

    /// <summary>第1个审核人签名</summary>
    public string? Audit1Sign { get; set; }

    /// <summary>第2个审核人id</summary>
    public long Audit2By { get; set; }

    /// <summary>第2个审核人姓名</summary>
    public string? Audit2Name { get; set; }

    /// <summary>第2个审核人结果:1通过;2拒绝</summary>
    public int Audit2Result { get; set; }

    /// <summary>第2个审核人意见</summary>
    public string? Audit2Remark { get; set; }

    /// <summary>第2个审核人签名</summary>
    public string? Audit2Sign { get; set; }

    /// <summary>第3个审核人id</summary>
    public long Audit3By { get; set; }

    /// <summary>第3个审核人姓名</summary>
    public string? Audit3Name { get; set; }

    /// <summary>第3个审核人结果:1通过;2拒绝</summary>
    public int Audit3Result { get; set; }

    /// <summary>第3个审核人意见</summary>
    public string? Audit3Remark { get; set; }

    /// <summary>第3个审核人签名</summary>
    public string? Audit3Sign { get; set; }

    /// <summary>第4个审核人id</summary>
    public long Audit4By { get; set; }

    /// <summary>第4个审核人姓名</summary>
    public string? Audit4Name { get; set; }

    /// <summary>第4个审核人结果:1通过;2拒绝</summary>
    public int Audit4Result { get; set; }

    /// <summary>第4个审核人意见</summary>
    public string? Audit4Remark { get; set; }

    /// <summary>第4个审核人签名</summary>
    public string? Audit4Sign { get; set; }

    /// <summary>所属项目 ID</summary>
    public long ProjectId { get; set; }

    /// <summary>项目名称</summary>
    public string? ProjectName { get; set; }
}

/// <summary>
/// 采购订单主键
/// </summary>
public class KeyPurchaseOrderRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 采购订单分页查询
/// </summary>
public class PagePurchaseOrderRequest : PageRequest
{
    /// <summary>关键字（订单号、地址、备注、联系人）</summary>
    public string? Keyword { get; set; }

    /// <summary>供应商 id</summary>
    public long? ProviderId { get; set; }

    /// <summary>供应商联系人（模糊匹配）</summary>
    public string? Contact { get; set; }

    /// <summary>下单月份（可解析为日期的文本，如 2025-03）</summary>
    public string? Month { get; set; }

    /// <summary>订单状态</summary>
    public PurchaseOrderStatus[]? Status { get; set; }

    /// <summary>只看与我相关的订单</summary>
    public bool IsMy { get; set; }
}

/// <summary>
/// 采购订单列表查询
/// </summary>
public class ListPurchaseOrderRequest
{
}

/// <summary>
/// 编制采购订单
/// </summary>
public class CreateOrderRequest : SetPurchaseOrderRequest
{
    /// <summary>订单项（取 DeepIds、Sequence、MaterialId、PurchaseNum、PurchaseUnitPrice）</summary>
    public IEnumerable<PurchaseOrderMergeItem> Items { get; set; } = [];
}

/// <summary>
/// 待审核订单分页查询
/// </summary>
public class PendingReviewOrderRequest : PageRequest
{
    /// <summary>关键字（订单号、地址、备注、联系人）</summary>
    public string? Keyword { get; set; }

    /// <summary>供应商 id</summary>
    public long? ProviderId { get; set; }

    /// <summary>供应商联系人（模糊匹配）</summary>
    public string? Contact { get; set; }

    /// <summary>下单日期</summary>
    public DateTime? Date { get; set; }
}

/// <summary>
/// 设置采购订单（流程明细）状态
/// </summary>
public class SetPurchaseOrderStatusRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }

    /// <summary>订单状态</summary>
    public PurchaseOrderStatus Status { get; set; }
}
