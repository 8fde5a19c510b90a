namespace RenneVik.Warehouse.Response;

/// <summary>
/// 采购清单详情
/// </summary>
public class PurchaseListResponse
{
    /// <summary>自增id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>物料名称</summary>
    public string? MName { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>单位</summary>
    public string? MUnitName { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>预估单价</summary>
    public decimal? PreSinglePrice { get; set; }

    /// <summary>预估总价</summary>
    public decimal? PreTotalPrice { get; set; }

    /// <summary>用途/备注</summary>
    public string? Remark { get; set; }

    /// <summary>到场计划</summary>
    public string? PlanArrive { get; set; }

    /// <summary>实际单价</summary>
    public decimal? RealSinglePrice { get; set; }

    /// <summary>供应商&订单号</summary>
    public string? ProviderOrder { get; set; }

    /// <summary>提料人</summary>
    public string? TakePersonName { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>提交日期</summary>
    public DateTime SubmitDate { get; set; }

    /// <summary>导入时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 采购清单列表项
/// </summary>
public class PurchaseListItemResponse : PurchaseListResponse
{
}
