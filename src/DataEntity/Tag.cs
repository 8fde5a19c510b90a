using System.ComponentModel.DataAnnotations;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 标签表数据模型实体类
/// </summary>
[Description("标签表数据模型实体类")]
[DisplayName("标签表数据模型实体类")]
[Serializable]
[SqlSugar.SugarTable("tag", "标签表")]
[System.ComponentModel.DataAnnotations.Schema.Table("tag")]
[SysTable]
public class Tag : IDataEntity
{
    /// <summary>
    /// 主键
    /// </summary>
    [Display(Name = "主键")]
    [DisplayName("主键")]
    [Key]
    [Required]
    [SqlSugar.SugarColumn(ColumnName = "id", ColumnDescription = "主键", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// 标签名称
    /// </summary>
    [Display(Name = "标签名称")]
    [DisplayName("标签名称")]
    [SqlSugar.SugarColumn(ColumnName = "name", ColumnDescription = "标签名称", DefaultValue = "", Length = 200)]
    [MaxLength(200)]
    public virtual string Name { get; set; }
}
