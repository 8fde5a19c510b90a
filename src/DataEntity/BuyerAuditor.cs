using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购审核人员数据类
/// </summary>
[Serializable]
[SugarTable("buyer_auditor", "采购审核人员表")]
[Table("buyer_auditor")]
[SysTableAttribute]
[Description("采购审核人员数据模型实体类")]
[DisplayName("采购审核人员数据模型实体类")]
public class BuyerAuditor : IDataEntity, IProjectId
{
    /// <summary>
    /// id
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "id")]
    [DisplayName("id")]
    [SugarColumn(ColumnName = "id", ColumnDescription = "id",IsPrimaryKey = true)]
    public virtual long Id { get; set; }
    
    /// <summary>
    /// 项目id
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }
    
    /// <summary>
    /// 审核顺序
    /// </summary>
    [Display(Name = "审核顺序")]
    [DisplayName("审核顺序")]
    [SugarColumn(ColumnName = "sequence", ColumnDescription = "审核顺序", DefaultValue = "0")]
    public virtual long Sequence { get; set; }
    
    /// <summary>
    /// 审核角色
    /// </summary>
    [Display(Name = "审核角色")]
    [DisplayName("审核角色")]
    [SugarColumn(ColumnName = "role_name", ColumnDescription = "审核角色",  DefaultValue = "", Length = 300)]
    [MaxLength(300)]
    public virtual string RoleName { get; set; }
    
    /// <summary>
    /// 审核人
    /// </summary>
    [Display(Name = "审核人")]
    [DisplayName("审核人")]
    [SugarColumn(ColumnName = "person_name", ColumnDescription = "审核人",  DefaultValue = "", Length = 300)]
    [MaxLength(300)]
    public virtual string PersonName { get; set; }

    /// <summary>
    /// 审核人id
    /// </summary>
    [Display(Name = "审核人id")]
    [DisplayName("审核人id")]
    [SugarColumn(ColumnName = "person_id", ColumnDescription = "审核人id",  DefaultValue = "", Length = 300)]
    [MaxLength(300)]
    public virtual string PersonId { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [Display(Name = "备注")]
    [DisplayName("备注")]
    [SugarColumn(ColumnName = "remark", ColumnDescription = "备注",  Length = 600)]
    [MaxLength(600)]
    public virtual string Remark { get; set; }
}
