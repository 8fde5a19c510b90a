using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购深化订单明细数据模型实体类
/// </summary>
[Serializable]
[SugarTable("PurchaseDeepenOrder", "采购深化订单明细表")]
[Table("PurchaseDeepenOrder")]
[SysTable]
[Description("采购深化订单明细数据模型实体类")]
[DisplayName("采购深化订单明细数据模型实体类")]
[SugarIndex("IX_DeepenId_UNIQUE", nameof(PurchaseDeepenOrder.DeepenId), OrderByType.Asc, nameof(PurchaseDeepenOrder.OrderDetailId), OrderByType.Asc, true)]
[SugarIndex("IX_ApplyId_UNIQUE", nameof(PurchaseDeepenOrder.ApplyId), OrderByType.Asc, nameof(PurchaseDeepenOrder.OrderDetailId), OrderByType.Asc, true)]

public class PurchaseDeepenOrder : IDataEntity
{

    /// <summary>
    /// id
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "映射表 Id")]
    [DisplayName("映射表 Id")]
    [SugarColumn(ColumnDescription = "映射表 Id", IsPrimaryKey = true)]
    public virtual long Id { get; set; } = default!;

    /// <summary>
    /// 采购深化表id
    /// </summary>
    [Display(Name = "采购深化 ID")]
    [DisplayName("采购深化 ID")]
    [SugarColumn(ColumnDescription = "采购深化 ID", DefaultValue = "0")]
    public virtual long DeepenId { get; set; } = default!;

    /// <summary>
    /// 申领Id
    /// </summary>
    [Display(Name = "申领 ID")]
    [DisplayName("申领 ID")]
    [SugarColumn(ColumnDescription = "申领 ID", DefaultValue = "0")]
    public virtual long ApplyId { get; set; } = default!;

    /// <summary>
    /// 订单Id
    /// </summary>
    [Display(Name = "订单 ID")]
    [DisplayName("订单 ID")]
    [SugarColumn(ColumnDescription = "订单 ID", DefaultValue = "0")]
    public virtual long OrderId { get; set; } = default!;

    /// <summary>
    /// 订单具体内容Id
    /// </summary>
    [Display(Name = "订单明细 ID")]
    [DisplayName("订单明细 ID")]
    [SugarColumn(ColumnDescription = "订单明细 ID", DefaultValue = "0")]
    public virtual long OrderDetailId { get; set; } = default!;

    /// <summary>
    /// 采购订单号
    /// </summary>
    [SugarColumn(ColumnDescription = "采购订单号", Length = 600)]
    public virtual string PurchaseOrderNo { get; set; }

    /// <summary>
    /// 采购深化记录
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(DeepenId))]
    public virtual PurchaseDeepen PurchaseDeepen { get; set; }
}
