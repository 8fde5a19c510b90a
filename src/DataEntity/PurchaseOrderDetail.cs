using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Furion.DatabaseAccessor;
using RenneVik.Attributes;
using RenneVik.Enums;
using RenneVik.Labor.DataEntity;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购订单明细数据模型实体类
/// </summary>
[SugarTable("PurchaseOrderDetail", "采购订单明细表")]
[Table("PurchaseOrderDetail")]
[SysTable]
[Description("采购订单明细数据模型实体类")]
[DisplayName("采购订单明细数据模型实体类")]
[Serializable]
public class PurchaseOrderDetail : IDataEntity, ICreateUserName, ICreateBy, ICreateTime, IProjectId
{
    #region 属性字段映射

    /// <summary>
    /// <inheritdoc cref="Id" />
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "采购订单明细 ID")]
    [DisplayName("采购订单明细 ID")]
    [SugarColumn(ColumnDescription = "采购订单明细 ID", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// <inheritdoc cref="MaterialId" />
    /// </summary>
    [Display(Name = "物料 ID")]
    [DisplayName("物料 ID")]
    [SugarColumn(ColumnDescription = "物料 ID", DefaultValue = "0")]
    public virtual long MaterialId { get; set; }

    /// <summary>
    /// <inheritdoc cref="PurchaseNum" />
    /// </summary>
    [Display(Name = "采购数量")]
    [DisplayName("采购数量")]
    [SugarColumn(ColumnDescription = "采购数量", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal PurchaseNum { get; set; }
    
    /// <summary>
    /// <inheritdoc cref="AuditPurchaseNum" />
    /// </summary>
    [Display(Name = "审核采购数量")]
    [DisplayName("审核采购数量")]
    [SugarColumn(ColumnName = "AuditPurchaseNum",ColumnDescription = "审核采购数量", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal AuditPurchaseNum { get; set; }

    /// <summary>
    /// <inheritdoc cref="PurchaseUnitPrice" />
    /// </summary>
    [Display(Name = "采购单价")]
    [DisplayName("采购单价")]
    [SugarColumn(ColumnDescription = "采购单价", DefaultValue = "0.0000", DecimalDigits = 4)]
    public virtual decimal PurchaseUnitPrice { get; set; }

    /// <summary>
    /// <inheritdoc cref="PurchaseTotalPrice" />
    /// </summary>
    [Display(Name = "采购总价")]
    [DisplayName("采购总价")]
    [SugarColumn(ColumnDescription = "采购总价", DefaultValue = "0.0000", DecimalDigits = 4)]
    public virtual decimal PurchaseTotalPrice { get; set; }

    /// <summary>
    /// <inheritdoc cref="DeliveryNum" />
    /// </summary>
    [Display(Name = "配送数量")]
    [DisplayName("配送数量")]
    [SugarColumn(ColumnDescription = "配送数量", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal DeliveryNum { get; set; }

    /// <summary>
    /// <inheritdoc cref="PassNum" />
    /// </summary>
    [Display(Name = "合格数量")]
    [DisplayName("合格数量")]
    [SugarColumn(ColumnDescription = "合格数量", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal PassNum { get; set; }

    /// <summary>
    /// <inheritdoc cref="InTotalNum" />
    /// </summary>
    [Display(Name = "已清点数目总和")]
    [DisplayName("已清点数目总和")]
    [SugarColumn(ColumnDescription = "已清点数目总和", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal InTotalNum { get; set; }

    ///<summary>
    /// 清点状态：1待清点，2清点完成，3部分清点
    /// </summary>
    [Display(Name = "清点状态")]
    [DisplayName("清点状态")]
    [SugarColumn(ColumnDescription = "清点状态：1待清点，2清点完成，3部分清点", DefaultValue = "1")]
    public virtual InStatus InStatus { get; set; } = InStatus.ToBeInventoried;

    /// <summary>
    /// <inheritdoc cref="AlreadyIn" />
    /// </summary>
    [Display(Name = "是否已经正式入库，1是，0否")]
    [DisplayName("是否已经正式入库，1是，0否")]
    [SugarColumn(ColumnDescription = "是否已经正式入库，1是，0否", DefaultValue = "0")]
    public virtual bool AlreadyIn { get; set; }

    /// <summary>
    /// <inheritdoc cref="AlreadyInTotalNum" />
    /// </summary>
    [Display(Name = "已入库数目总和")]
    [DisplayName("已入库数目总和")]
    [SugarColumn(ColumnName = "AlreadyInTotalNum",ColumnDescription = "已入库数目总和", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal AlreadyInTotalNum { get; set; }

    /// <summary>
    /// <inheritdoc cref="CanRefund" />
    /// </summary>
    [Display(Name = "是否可以退货，1是，0否")]
    [DisplayName("是否可以退货，1是，0否")]
    [SugarColumn(ColumnDescription = "是否可以退货，1是，0否", DefaultValue = "0")]
    public virtual bool CanRefund { get; set; }

    /// <summary>
    /// <inheritdoc cref="RefundTotalNum" />
    /// </summary>
    [Display(Name = "退货数目总和")]
    [DisplayName("退货数目总和")]
    [SugarColumn(ColumnDescription = "退货数目总和", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal RefundTotalNum { get; set; }

    /// <summary>
    /// <inheritdoc cref="CanReplenish" />
    /// </summary>
    [Display(Name = "是否可以补货，1是，0否")]
    [DisplayName("是否可以补货，1是，0否")]
    [SugarColumn(ColumnDescription = "是否可以补货，1是，0否", DefaultValue = "0")]
    public virtual bool CanReplenish { get; set; }

    /// <summary>
    /// <inheritdoc cref="ReplenishTotalNum" />
    /// </summary>
    [Display(Name = "补货数目综总和")]
    [DisplayName("补货数目综总和")]
    [SugarColumn(ColumnDescription = "补货数目综总和", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal ReplenishTotalNum { get; set; }

    ///<summary>
    /// 验收状态：1待验收，2验收完毕，3部分验收
    /// </summary>
    [Display(Name = "验收状态：1待验收，2验收完毕，3部分验收")]
    [DisplayName("验收状态：1待验收，2验收完毕，3部分验收")]
    [SugarColumn(ColumnDescription = "验收状态：1待验收，2验收完毕，3部分验收", DefaultValue = "1")]
    public virtual CheckInStatus CheckInStatus { get; set; } = CheckInStatus.ToBeAccepted;

    /// <summary>
    /// 验收结果：1待验收，2部分合格，3全部合格
    /// </summary>
    [Display(Name = "验收结果：1待验收，2部分合格，3全部合格")]
    [DisplayName("验收结果：1待验收，2部分合格，3全部合格")]
    [SugarColumn(ColumnName = "CheckInResult",ColumnDescription = "验收结果：1待验收，2部分合格，3全部合格", DefaultValue = "1")]
    public virtual CheckInResult CheckInResult { get; set; } = CheckInResult.Pending;

    /// <summary>
    /// <inheritdoc cref="Status" />
    /// </summary>
    [Display(Name = "当前状态")]
    [DisplayName("当前状态")]
    [SugarColumn(ColumnDescription = "验收状态：1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库", DefaultValue = "1")]
    public virtual ApplyStatus Status { get; set; }

    /// <summary>
    /// 能否二次验收：0否，1是
    /// </summary>
    [Display(Name = "能否二次验收：0否，1是")]
    [DisplayName("能否二次验收：0否，1是")]
    [SugarColumn(ColumnDescription = "能否二次验收：0否，1是", DefaultValue = "0")]
    public virtual bool CanSecondCheckIn { get; set; }

    /// <summary>
    /// <inheritdoc cref="OrderId" />
    /// </summary>
    [Display(Name = "采购订单 ID")]
    [DisplayName("采购订单 ID")]
    [SugarColumn(ColumnDescription = "采购订单 ID", DefaultValue = "0")]
    public virtual long OrderId { get; set; }

    /// <summary>
    /// <inheritdoc cref="Sequence" />
    /// </summary>
    [Display(Name = "采购订单明细序号")]
    [DisplayName("采购订单明细序号")]
    [SugarColumn(ColumnDescription = "采购订单明细序号", DefaultValue = "0")]
    public virtual int Sequence { get; set; }

    /// <summary>
    /// <inheritdoc cref="Remark" />
    /// </summary>
    [Display(Name = "备注")]
    [DisplayName("备注")]
    [SugarColumn(ColumnDescription = "备注", DefaultValue = "", Length = 2048)]
    [MaxLength(2048)]
    public virtual string Remark { get; set; }

    /// <summary>
    /// <inheritdoc cref="ProjectId" />
    /// </summary>
    [Display(Name = "所属项目 ID")]
    [DisplayName("所属项目 ID")]
    [SugarColumn(ColumnDescription = "所属项目 ID", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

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


    /// <summary>
    /// 物料信息
    /// </summary>
    [Display(Name = "物料信息")]
    [DisplayName("物料信息")]
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public virtual MaterialNameList Material { get; set; }

    /// <summary>
    /// DeepenOrders
    /// </summary>
    [Display(Name = "采购订单信息")]
    [DisplayName("采购订单信息")]
    [Navigate(NavigateType.OneToMany, nameof(PurchaseDeepenOrder.OrderDetailId))]
    public virtual List<PurchaseDeepenOrder> DeepenOrders { get; set; }

    /// <summary>
    /// 删除状态
    /// </summary>
    [SugarColumn(ColumnName = "soft_delete_status", ColumnDescription = "删除状态", DefaultValue = "0")]
    public virtual PurchaseSoftDeleteStatus SoftDeleteStatus { get; set; }

    #endregion
}
