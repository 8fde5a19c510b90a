using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 混凝土物资数据模型实体类
/// </summary>
[Description("混凝土物资数据模型实体类")]
[DisplayName("混凝土物资数据模型实体类")]
[Serializable]
[SqlSugar.SugarTable("Concretes", "混凝土物资表")]
[System.ComponentModel.DataAnnotations.Schema.Table("Concretes")]
[SysTable]
public class Concretes : IDataEntity
{
    /// <summary>
    /// 主键
    /// </summary>
    [Display(Name = "主键")]
    [DisplayName("主键")]
    [Key]
    [Required]
    [SqlSugar.SugarColumn(ColumnDescription = "主键", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// 企业ID
    /// </summary>
    [Display(Name = "企业ID")]
    [DisplayName("企业ID")]
    [SqlSugar.SugarColumn(ColumnDescription = "企业ID", DefaultValue = "0")]
    public virtual long OwnerId { get; set; }

    /// <summary>
    /// 项目ID
    /// </summary>
    [Display(Name = "项目ID")]
    [DisplayName("项目ID")]
    [SqlSugar.SugarColumn(ColumnDescription = "项目ID", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// 物料ID
    /// </summary>
    [Display(Name = "物料ID")]
    [DisplayName("物料ID")]
    [SqlSugar.SugarColumn(ColumnName = "Material_id", ColumnDescription = "物料ID", 
        DefaultValue = "0")]
    public virtual long MaterialId { get; set; }

    /// <summary>
    /// 标号
    /// </summary>
    [Display(Name = "标号")]
    [DisplayName("标号")]
    [MaxLength(64)]
    [SqlSugar.SugarColumn(ColumnDescription = "标号", DefaultValue = "", 
        Length = 64)]
    public virtual string Label { get; set; }

    /// <summary>
    /// 是否使用
    /// </summary>
    [Display(Name = "是否使用")]
    [DisplayName("是否使用")]
    [SqlSugar.SugarColumn(ColumnDescription = "是否使用", DefaultValue = "0")]
    public virtual bool IsUse { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    [Display(Name = "是否启用")]
    [DisplayName("是否启用")]
    [SqlSugar.SugarColumn(ColumnDescription = "是否启用", DefaultValue = "0")]
    public virtual bool IsEnable { get; set; }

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
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SqlSugar.SugarColumn(ColumnDescription = "创建时间", 
        DefaultValue = "1753-01-01 00:00:00", 
        IsOnlyIgnoreUpdate = true)]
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
    [SqlSugar.SugarColumn(ColumnDescription = "修改时间", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime ModifyTime { get; set; }
}
