using System.ComponentModel.DataAnnotations;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity;
/// <summary>
/// 入库单数据模型实体类
/// </summary>
[Description("入库单数据模型实体类")]
[DisplayName("入库单数据模型实体类")]
[Serializable]
[SqlSugar.SugarTable("InOrder", "入库单表")]
[System.ComponentModel.DataAnnotations.Schema.Table("InOrder")]
[SysTable]
public class InOrder : IDataEntity, RenneVik.ICreateTime, RenneVik.ICreateBy, RenneVik.ICreateUserName
{
    /// <summary>
    /// 入库单 ID
    /// </summary>
    [Display(Name = "入库单 ID")]
    [DisplayName("入库单 ID")]
    [Key]
    [Required]
    [SqlSugar.SugarColumn(ColumnDescription = "入库单 ID", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// 入库单编号
    /// </summary>
    [Display(Name = "入库单编号")]
    [DisplayName("入库单编号")]
    [MaxLength(128)]
    [SqlSugar.SugarColumn(ColumnDescription = "入库单编号", DefaultValue = "", Length = 128)]
    public virtual string OrderNo { get; set; }

    /// <summary>
    /// 供应商ID
    /// </summary>
    [Display(Name = "供应商ID")]
    [DisplayName("供应商ID")]
    [SqlSugar.SugarColumn(ColumnDescription = "供应商ID", DefaultValue = "0")]
    public virtual long ProviderId { get; set; }

    /// <summary>
    /// 项目 ID
    /// </summary>
    [Display(Name = "项目 ID")]
    [DisplayName("项目 ID")]
    [SqlSugar.SugarColumn(ColumnDescription = "项目 ID", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// 项目名称
    /// </summary>
    [Display(Name = "项目名称")]
    [DisplayName("项目名称")]
    [MaxLength(512)]
    [SqlSugar.SugarColumn(ColumnDescription = "项目名称", DefaultValue = "", Length = 512)]
    public virtual string ProjectName { get; set; }

    /// <summary>
    /// 地址
    /// </summary>
    [Display(Name = "地址")]
    [DisplayName("地址")]
    [MaxLength(1024)]
    [SqlSugar.SugarColumn(ColumnDescription = "地址", DefaultValue = "", Length = 1024)]
    public virtual string Address { get; set; }

    /// <summary>
    /// 状态：0-待审核 1-审核中 2-通过审核 3-拒绝
    /// </summary>
    [Display(Name = "状态：0-待审核 1-审核中 2-通过审核 3-拒绝")]
    [DisplayName("状态：0-待审核 1-审核中 2-通过审核 3-拒绝")]
    [SqlSugar.SugarColumn(ColumnDescription = "状态：0-待审核 1-审核中 2-通过审核 3-拒绝",
        DefaultValue = "0")]
    public virtual InOrderStatus Status { get; set; }

    /// <summary>
    /// 审核流程明细 ID
    /// </summary>
    [Display(Name = "审核流程明细 ID")]
    [DisplayName("审核流程明细 ID")]
    [SqlSugar.SugarColumn(ColumnDescription = "审核流程明细 ID", DefaultValue = "0")]
    public virtual long AuditProcessId { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [Display(Name = "备注")]
    [DisplayName("备注")]
    [MaxLength(4096)]
    [SqlSugar.SugarColumn(ColumnDescription = "备注",  DefaultValue = "", Length = 4096)]
    public virtual string Remark { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    [Display(Name = "创建人")]
    [DisplayName("创建人")]
    [SqlSugar.SugarColumn(ColumnDescription = "创建人", 
        IsOnlyIgnoreUpdate = true,
        DefaultValue = "0")]
    public virtual long CreateBy { get; set; }

    /// <summary>
    /// 创建人姓名
    /// </summary>
    [Display(Name = "创建人姓名")]
    [DisplayName("创建人姓名")]
    [MaxLength(256)]
    [SqlSugar.SugarColumn(ColumnDescription = "创建人姓名", 
        IsOnlyIgnoreUpdate = true,
        DefaultValue = "", Length = 256)]
    public virtual string CreateUserName { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SqlSugar.SugarColumn(ColumnDescription = "创建时间", 
        IsOnlyIgnoreUpdate = true,
        DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime CreateTime { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>
    [Display(Name = "修改人")]
    [DisplayName("修改人")]
    [SqlSugar.SugarColumn(ColumnDescription = "修改人", DefaultValue = "0")]
    public virtual long ModifyBy { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    [Display(Name = "修改时间")]
    [DisplayName("修改时间")]
    [SqlSugar.SugarColumn(ColumnDescription = "修改时间", 
        DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime ModifyTime { get; set; }

    /// <summary>
    /// 入库记录集合
    /// </summary>
    [Display(Name = "入库记录集合")]
    [DisplayName("入库记录集合")]
    [SqlSugar.Navigate(SqlSugar.NavigateType.OneToMany, nameof(Warehouse.DataEntity.InRecord.OrderId))]
    public virtual List<InRecord> Records { get; set; } = [];

    /// <summary>
    /// 审核流程集合
    /// </summary>
    [Display(Name = "审核流程集合")]
    [DisplayName("审核流程集合")]
    [SqlSugar.Navigate(SqlSugar.NavigateType.OneToMany, nameof(AuditProcess.SubjectId), nameof(Id),
        "SceneId=4")]
    public virtual List<AuditProcess> AuditProcesses { get; set; } = [];

    /// <summary>
    /// 最新审核流程
    /// </summary>
    [Display(Name = "最新审核流程")]
    [DisplayName("最新审核流程")]
    [SqlSugar.Navigate(SqlSugar.NavigateType.OneToOne, nameof(AuditProcessId))]
    public virtual AuditProcess LastAuditProcess { get; set; }

    /// <summary>
    /// 操作流转记录集合
    /// </summary>
    [Display(Name = "操作流转记录集合")]
    [DisplayName("操作流转记录集合")]
    [SqlSugar.Navigate(SqlSugar.NavigateType.OneToMany, nameof(AuditProcess.SubjectId), nameof(Id),
        "SubjectType=5")]
    public virtual List<WorkflowRecord> WorkflowRecords { get; set; } = [];
}
