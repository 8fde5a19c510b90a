using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using RenneVik.Enums;
using SqlSugar;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 出库单数据模型实体类
/// </summary>
[SugarTable("OutOrder",  "出库单表")]
[Table("OutOrder")]
[SysTable]
[Description("出库单数据模型实体类")]
[DisplayName("出库单数据模型实体类")]
[Serializable]
public class OutOrder:IDataEntity, RenneVik.ICreateTime, RenneVik.ICreateBy, RenneVik.ICreateUserName
{
    /// <summary>
    /// 出库单 ID 
    /// <inheritdoc/>
    /// </summary>
    [Required]
    [Key]
    [Display(Name = "出库单 ID")]
    [DisplayName("出库单 ID")]
    [SugarColumn(ColumnDescription = "出库单 ID", IsPrimaryKey = true)]
    public virtual long Id { get; set; }


    /// <summary>
    /// 入库单编号 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "入库单编号")]
    [DisplayName("入库单编号")]
    [SugarColumn(ColumnDescription = "入库单编号", DefaultValue = "", Length = 128)]
    [MaxLength(128)]
    public virtual string OrderNo { get; set; }


    /// <summary>
    /// 申领人ID 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "申领人ID")]
    [DisplayName("申领人ID")]
    [SugarColumn(ColumnDescription = "申领人ID", DefaultValue = "0")]
    public virtual long ApplyUserId { get; set; }


    /// <summary>
    /// 申领人姓名 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "申领人姓名")]
    [DisplayName("申领人姓名")]
    [SugarColumn(ColumnDescription = "申领人姓名", DefaultValue = "", Length = 256)]
    [MaxLength(256)]
    public virtual string ApplyUserName { get; set; }


    /// <summary>
    /// 单位名称 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "单位名称")]
    [DisplayName("单位名称")]
    [SugarColumn(ColumnDescription = "单位名称", DefaultValue = "", Length = 512)]
    [MaxLength(512)]
    public virtual string InstitutionName { get; set; }


    /// <summary>
    /// 申请部门 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "申请部门")]
    [DisplayName("申请部门")]
    [SugarColumn(ColumnDescription = "申请部门", DefaultValue = "", Length = 512)]
    [MaxLength(512)]
    public virtual string DepartmentName { get; set; }


    /// <summary>
    /// 状态：0-待审核 1-审核中 2-通过审核 3-拒绝 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "状态：0-待审核 1-审核中 2-通过审核 3-拒绝")]
    [DisplayName("状态：0-待审核 1-审核中 2-通过审核 3-拒绝")]
    [SugarColumn(ColumnDescription = "状态：0-待审核 1-审核中 2-通过审核 3-拒绝", DefaultValue = "0")]
    public virtual OutOrderStatus Status { get; set; }


    /// <summary>
    /// 审核流程明细 ID 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "审核流程明细 ID")]
    [DisplayName("审核流程明细 ID")]
    [SugarColumn(ColumnDescription = "审核流程明细 ID", DefaultValue = "0")]
    public virtual long AuditProcessId { get; set; }


    /// <summary>
    /// 备注 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "备注")]
    [DisplayName("备注")]
    [SugarColumn(ColumnDescription = "备注", DefaultValue = "", Length = 4096)]
    [MaxLength(4096)]
    public virtual string Remark { get; set; }


    /// <summary>
    /// 项目 ID 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "项目 ID")]
    [DisplayName("项目 ID")]
    [SugarColumn(ColumnDescription = "项目 ID", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }


    /// <summary>
    /// 创建人 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "创建人")]
    [DisplayName("创建人")]
    [SugarColumn(ColumnDescription = "创建人", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
    public virtual long CreateBy { get; set; }


    /// <summary>
    /// 创建人姓名 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "创建人姓名")]
    [DisplayName("创建人姓名")]
    [SugarColumn(ColumnDescription = "创建人姓名", DefaultValue = "", Length = 256, IsOnlyIgnoreUpdate = true)]
    [MaxLength(256)]
    public virtual string CreateUserName { get; set; }


    /// <summary>
    /// 创建时间 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SugarColumn(ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; }


    /// <summary>
    /// 修改人 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "修改人")]
    [DisplayName("修改人")]
    [SugarColumn(ColumnDescription = "修改人", DefaultValue = "0")]
    public virtual long ModifyBy { get; set; }


    /// <summary>
    /// 修改时间 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "修改时间")]
    [DisplayName("修改时间")]
    [SugarColumn(ColumnDescription = "修改时间", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime ModifyTime { get; set; }
    /// <summary>
    /// 出库记录集合
    /// </summary>
    [Display(Name = "出库记录集合")]
    [DisplayName("出库记录集合")]
    [Navigate(NavigateType.OneToMany, nameof(OutRecord.OrderId))]
    public virtual List<OutRecord>? Records { get; set; }

    /// <summary>
    /// 审核流程集合
    /// </summary>
    [Display(Name = "审核流程集合")]
    [DisplayName("审核流程集合")]
    [Navigate(NavigateType.OneToMany, nameof(AuditProcess.SubjectId), nameof(OutOrder.Id), "SceneId=6")]
    public virtual List<AuditProcess>? AuditProcesses { get; set; }

    /// <summary>
    /// 最新审核流程
    /// </summary>
    [Display(Name = "最新审核流程")]
    [DisplayName("最新审核流程")]
    [Navigate(NavigateType.OneToOne, nameof(OutOrder.AuditProcessId))]
    public virtual AuditProcess? LastAuditProcess { get; set; }

    /// <summary>
    /// 操作流转记录集合
    /// </summary>
    [Display(Name = "操作流转记录集合")]
    [DisplayName("操作流转记录集合")]
    [Navigate(NavigateType.OneToMany, nameof(WorkflowRecord.SubjectId), nameof(OutOrder.Id), $"{nameof(WorkflowRecord.SubjectType)}=6")]
    public virtual List<WorkflowRecord>? WorkflowRecords { get; set; }
}
