using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Furion.DatabaseAccessor;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购订单流程明细数据模型实体类
/// </summary>
[SugarTable("PurchaseOrderProcess", "采购订单流程明细表")]
[Table("PurchaseOrderProcess")]
[SysTable]
[Description("采购订单流程明细数据模型实体类")]
[DisplayName("采购订单流程明细数据模型实体类")]
[Serializable]
public class PurchaseOrderProcess : IDataEntity, INotes, ICreateUserName, ICreateBy, ICreateTime
{
    #region 属性字段映射

    /// <summary>
    /// <inheritdoc cref="Id" />
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "采购订单流程明细表")]
    [DisplayName("采购订单流程明细表")]
    [SugarColumn(ColumnDescription = "采购订单流程明细表", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// <inheritdoc cref="OrderId" />
    /// </summary>
    [Display(Name = "采购订单 ID")]
    [DisplayName("采购订单 ID")]
    [SugarColumn(ColumnDescription = "采购订单 ID", DefaultValue = "0")]
    public virtual long OrderId { get; set; }

    /// <summary>
    /// <inheritdoc cref="Status" />
    /// </summary>
    [Display(Name = "订单状态；3:拒绝；10：已撤销）")]
    [DisplayName("订单状态；3:拒绝；10：已撤销）")]
    [SugarColumn(ColumnDescription = "订单状态（0：待审核；1：审核中；2：已下单（通过）；3:拒绝；10：已撤销）", DefaultValue = "0")]
    public virtual PurchaseOrderStatus Status { get; set; }

    /// <summary>
    /// <inheritdoc cref="Result" />
    /// </summary>
    [Display(Name = "流程结果")]
    [DisplayName("流程结果")]
    [SugarColumn(ColumnDescription = "流程结果", Length = 1024)]
    [MaxLength(1024)]
    public virtual string Result { get; set; }

    /// <summary>
    /// <inheritdoc cref="Notes" />
    /// </summary>
    [Display(Name = "意见/备注")]
    [DisplayName("意见/备注")]
    [SugarColumn(ColumnDescription = "意见/备注", DefaultValue = "0", Length = 1024)]
    [MaxLength(1024)]
    public virtual string Notes { get; set; }

    /// <summary>
    /// <inheritdoc cref="CreateBy" />
    /// </summary>
    [Display(Name = "创建人")]
    [DisplayName("创建人")]
    [SugarColumn(ColumnDescription = "创建人", DefaultValue = "0"
        , IsOnlyIgnoreUpdate = true)]
    public virtual long CreateBy { get; set; }

    /// <summary>
    /// <inheritdoc cref="CreateUserName" />
    /// </summary>
    [Display(Name = "创建人姓名")]
    [DisplayName("创建人姓名")]
    [SugarColumn(ColumnDescription = "创建人姓名", DefaultValue = "", Length = 256, IsOnlyIgnoreUpdate = true)]
    [MaxLength(256)]
    public virtual string CreateUserName { get; set; }
    
    /// <summary>
    /// <inheritdoc cref="CreateTime" />
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SugarColumn(ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00"
        , IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;

    #endregion

    #region 导航属性

    /// <summary>
    /// 采购订单信息
    /// </summary>
    [Display(Name = "采购订单信息")]
    [DisplayName("采购订单信息")]
    [Navigate(NavigateType.OneToOne, nameof(OrderId))]
    public virtual PurchaseOrder Order { get; set; }


    #endregion
}
