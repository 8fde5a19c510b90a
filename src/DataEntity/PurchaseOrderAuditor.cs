using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using SqlSugar;

using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购订单审核人员数据模型实体类
/// </summary>
[Serializable]
[DisplayName("采购订单审核人员数据模型实体类")]
[Description("采购订单审核人员数据模型实体类")]
[SugarTable("PurchaseOrderAuditor", "采购订单审核人员表")]
[Table("PurchaseOrderAuditor")]
[SysTable]
public class PurchaseOrderAuditor : IDataEntity, IName, IProjectId
{
    /// <summary>
    /// 主键 ID
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "主键 ID")]
    [DisplayName("主键 ID")]
    [SugarColumn(ColumnDescription = "主键 ID", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// 审核顺序
    /// </summary>
    [Display(Name = "审核顺序")]
    [DisplayName("审核顺序")]
    [SugarColumn(ColumnDescription = "审核顺序", DefaultValue = "0")]
    public virtual int Sequence { get; set; }

    /// <summary>
    /// 审核角色
    /// </summary>
    [Display(Name = "审核角色")]
    [DisplayName("审核角色")]
    [SugarColumn(ColumnDescription = "审核角色", DefaultValue = "", Length = 512)]
    [MaxLength(512)]
    public virtual string RoleName { get; set; }

    /// <summary>
    /// 审核人 ID
    /// </summary>
    [Display(Name = "审核人 ID")]
    [DisplayName("审核人 ID")]
    [SugarColumn(ColumnDescription = "审核人 ID", DefaultValue = "0")]
    public virtual long PersonnelId { get; set; }

    /// <summary>
    /// 审核人姓名
    /// </summary>
    [Display(Name = "审核人姓名")]
    [DisplayName("审核人姓名")]
    [SugarColumn(ColumnDescription = "审核人姓名", DefaultValue = "", Length = 256)]
    [MaxLength(256)]
    public virtual string Name { get; set; }

    /// <summary>
    /// 项目id
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "ProjectId", ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [Display(Name = "备注")]
    [DisplayName("备注")]
    [SugarColumn(ColumnDescription = "备注", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Remark { get; set; }
}
