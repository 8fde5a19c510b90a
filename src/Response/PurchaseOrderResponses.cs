namespace RenneVik.Warehouse.Response;

/// <summary>
/// 采购订单详情
/// </summary>
public class PurchaseOrderResponse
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

    /// <summary>创建人</summary>
    public long CreateBy { get; set; }

    /// <summary>创建人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>修改人</summary>
    public long ModifyBy { get; set; }

    /// <summary>修改时间</summary>
    public DateTime ModifyTime { get; set; }
}

/// <summary>
/// 采购订单列表项
/// </summary>
public class PurchaseOrderItemResponse : PurchaseOrderResponse
{
}

/// <summary>
/// 采购订单列表项
/// </summary>
public class PurchaseOrderedItemResponse
{
    /// <summary>采购订单 id</summary>
    public long Id { get; set; }

    /// <summary>订单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>订单总价</summary>
    public decimal TotalPrice { get; set; }

    /// <summary>供应商 id</summary>
    public long ProviderId { get; set; }

    /// <summary>客户名称</summary>
    public string? ClientName { get; set; }

    /// <summary>客户地址</summary>
    public string? ClientAddress { get; set; }

    /// <summary>所属单位</summary>
    public string? Department { get; set; }

    /// <summary>收货地址</summary>
    public string? Address { get; set; }

    /// <summary>供应商地址</summary>
    public string? ProviderAddress { get; set; }

    /// <summary>供应商联系人</summary>
    public string? Contact { get; set; }

    /// <summary>现场联系人</summary>
    public string? SiteContact { get; set; }

    /// <summary>供应商联系电话</summary>
    public string? Phone { get; set; }

    /// <summary>物料条目数</summary>
    public int MaterialItemNum { get; set; }

    /// <summary>项目名称</summary>
    public string? ProjectName { get; set; }

    /// <summary>下单日期</summary>
    public DateTime OrderDate { get; set; }

    /// <summary>期望日期</summary>
    public DateTime ExpectedDate { get; set; }

    /// <summary>过期日期</summary>
    public DateTime ExpiryDate { get; set; }

    /// <summary>订单状态</summary>
    public PurchaseOrderStatus Status { get; set; }

    /// <summary>第1个审核人id</summary>
    public long Audit1By { get; set; }

    /// <summary>第1个审核人姓名</summary>
    public string? Audit1Name { get; set; }

    /// <summary>第1个审核人签名</summary>
    public string? Audit1Sign { get; set; }

    /// <summary>第1个审核人结果:1通过;2拒绝</summary>
    public int Audit1Result { get; set; }

    /// <summary>第1个审核人意见</summary>
    public string? Audit1Remark { get; set; }

    /// <summary>第2个审核人id</summary>
    public long Audit2By { get; set; }

    /// <summary>第2个审核人姓名</summary>
    public string? Audit2Name { get; set; }

    /// <summary>第2个审核人签名</summary>
    public string? Audit2Sign { get; set; }

    /// <summary>第2个审核人结果:1通过;2拒绝</summary>
    public int Audit2Result { get; set; }

    /// <summary>第2个审核人意见</summary>
    public string? Audit2Remark { get; set; }

    /// <summary>第3个审核人id</summary>
    public long Audit3By { get; set; }

    /// <summary>第3个审核人姓名</summary>
    public string? Audit3Name { get; set; }

    /// <summary>第3个审核人签名</summary>
    public string? Audit3Sign { get; set; }

    /// <summary>第3个审核人结果:1通过;2拒绝</summary>
    public int Audit3Result { get; set; }

    /// <summary>第3个审核人意见</summary>
    public string? Audit3Remark { get; set; }

    /// <summary>第4个审核人id</summary>
    public long Audit4By { get; set; }

    /// <summary>第4个审核人姓名</summary>
    public string? Audit4Name { get; set; }

    /// <summary>第4个审核人签名</summary>
    public string? Audit4Sign { get; set; }

    /// <summary>第4个审核人结果:1通过;2拒绝</summary>
    public int Audit4Result { get; set; }

    /// <summary>第4个审核人意见</summary>
    public string? Audit4Remark { get; set; }
}

/// <summary>
/// 采购订单详情
/// </summary>
public class PurchaseOrderDetailsResponse
{
    /// <summary>采购订单 id</summary>
    public long Id { get; set; }

    /// <summary>订单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>订单总价</summary>
    public decimal TotalPrice { get; set; }

    /// <summary>供应商 id</summary>
    public long ProviderId { get; set; }

    /// <summary>供应商名称</summary>
    public string? ProviderName { get; set; }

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

    /// <summary>项目名称</summary>
    public string? ProjectName { get; set; }

    /// <summary>下单日期</summary>
    public DateTime OrderDate { get; set; }

    /// <summary>期望日期</summary>
    public DateTime ExpectedDate { get; set; }

    /// <summary>过期日期</summary>
    public DateTime ExpiryDate { get; set; }

    /// <summary>订单状态</summary>
    public PurchaseOrderStatus Status { get; set; }

    /// <summary>第1个审核人签名</summary>
    public string? Audit1Sign { get; set; }

    /// <summary>第2个审核人签名</summary>
    public string? Audit2Sign { get; set; }

    /// <summary>第3个审核人签名</summary>
    public string? Audit3Sign { get; set; }

    /// <summary>第4个审核人签名</summary>
    public string? Audit4Sign { get; set; }

    /// <summary>订单项（按序号）</summary>
    public List<PurchaseOrderItem> Items { get; set; } = [];

    /// <summary>处理流程（按时间）</summary>
    public IEnumerable<SimpleProcessItem> Processes { get; set; } = [];
}
