using System.ComponentModel.DataAnnotations;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity;
/// <summary>
/// 物资收藏列数据模型实体类
/// </summary>
[Description("物资收藏列数据模型实体类")]
[DisplayName("物资收藏列数据模型实体类")]
[Serializable]
[SqlSugar.SugarTable("Collection", "物资收藏列表")]
[System.ComponentModel.DataAnnotations.Schema.Table("Collection")]
[SysTable]
public class Collection : IDataEntity, ICreateBy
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
    /// 物资ID
    /// </summary>
    [Display(Name = "物资ID")]
    [DisplayName("物资ID")]
    [SqlSugar.SugarColumn(ColumnDescription = "物资ID", 
        DefaultValue = "0")]
    public virtual long MaterialId { get; set; }

    /// <summary>
    /// 类型
    /// </summary>
    [Display(Name = "类型")]
    [DisplayName("类型")]
    [SqlSugar.SugarColumn(ColumnDescription = "类型(0：申领；1：采购)", 
        DefaultValue = "0")]
    public virtual MaterialCollectionType Type { get; set; }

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
    /// 创建日期
    /// </summary>
    [Display(Name = "创建日期")]
    [DisplayName("创建日期")]
    [SqlSugar.SugarColumn(ColumnDescription = "创建日期", 
        DefaultValue = "1753-01-01 00:00:00", 
        IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;
}
