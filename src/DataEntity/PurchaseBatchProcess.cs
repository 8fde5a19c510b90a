using Furion.DatabaseAccessor;
using SqlSugar;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购批次表流程明细数据模型实体类
/// </summary>
[Description("采购批次表流程明细数据模型实体类")]
[DisplayName("采购批次表流程明细数据模型实体类")]
[SugarTable("purchase_batch_process", "采购批次表流程明细表")]
[Table("purchase_batch_process")]
[SysTable]
[Serializable]
public class PurchaseBatchProcess : IDataEntity, IBaseId, ICreateUserName,
    ICreateUserId, ICreateTime, IProjectId
{
    #region 表字段
    /// <summary>
    ///id
    /// </summary>
    [Key]
    [Required]
    [DisplayName("id")]
    [Display(Name = "id")]
    [SqlSugar.SugarColumn(ColumnName = "id", ColumnDescription = "id",IsPrimaryKey = true )]
    public virtual long Id { get; set; }
    /// <summary>
    ///项目id
    /// </summary>
    [DisplayName("项目id")]
    [Display(Name = "项目id")]
    [SqlSugar.SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0" )]
    public virtual long ProjectId { get; set; }
    /// <summary>
    ///purchase_batch记录id
    /// </summary>
    [DisplayName("purchase_batch记录id")]
    [Display(Name = "purchase_batch记录id")]
    [SqlSugar.SugarColumn(ColumnName = "purchase_batch_id", ColumnDescription = "purchase_batch记录id", DefaultValue = "0" )]
    public virtual long PurchaseBatchId { get; set; }
    /// <summary>
    ///结果
    /// </summary>
    [DisplayName("结果")]
    [Display(Name = "结果")]
    [SqlSugar.SugarColumn(ColumnName = "result", ColumnDescription = "结果", Length = 600 )]
    [MaxLength(600)]
    public virtual string Result { get; set; }
    /// <summary>
    ///意见
    /// </summary>
    [DisplayName("意见")]
    [Display(Name = "意见")]
    [SqlSugar.SugarColumn(ColumnName = "remark", ColumnDescription = "意见", Length = 600 )]
    [MaxLength(600)]
    public virtual string Remark { get; set; }
    /// <summary>
    ///当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库
    /// </summary>
    [DisplayName("当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库")]
    [Display(Name = "当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库")]
    [SqlSugar.SugarColumn(ColumnName = "apply_state", ColumnDescription = "当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库", DefaultValue = "0" )]
    public virtual int ApplyState { get; set; }
    /// <summary>
    ///操作人账号
    /// </summary>
    [DisplayName("操作人账号")]
    [Display(Name = "操作人账号")]
    [SqlSugar.SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号", DefaultValue = "" , Length = 60, IsOnlyIgnoreUpdate = true )]
    [MaxLength(60)]
    public virtual string CreateUserId { get; set; }
    /// <summary>
    ///操作人姓名
    /// </summary>
    [DisplayName("操作人姓名")]
    [Display(Name = "操作人姓名")]
    [SqlSugar.SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "" , Length = 60, IsOnlyIgnoreUpdate = true )]
    [MaxLength(60)]
    public virtual string CreateUserName { get; set; }
    /// <summary>
    ///采购计划
    /// </summary>
    [DisplayName("采购计划")]
    [Display(Name = "采购计划")]
    [SqlSugar.Navigate(NavigateType.OneToOne, nameof(PurchaseBatchId) )]
    public virtual PurchaseBatch Batch { get; set; }
    /// <summary>
    ///创建时间
    /// </summary>
    [DisplayName("创建时间")]
    [Display(Name = "创建时间")]
    [SqlSugar.SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true )]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;
    #endregion
}
