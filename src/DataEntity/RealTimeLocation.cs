using Furion.DatabaseAccessor;
using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 物资仓储存储数据模型实体类
/// </summary>
[SugarTable("real_time_location", "物资仓储存储表")]
[Table("real_time_location")]
[SysTable]
[Description("物资仓储存储数据模型实体类")]
[DisplayName("物资仓储存储数据模型实体类")]
[Serializable]
public class RealTimeLocation : IDataEntity
{
    #region 属性字段映射

    /// <summary>
    /// <inheritdoc cref="Id" />
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "主键")]
    [DisplayName("主键")]
    [SugarColumn(ColumnDescription = "主键", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// <inheritdoc cref="MaterialId" />
    /// </summary>
    [Display(Name = "物资ID")]
    [DisplayName("物资ID")]
    [SugarColumn(ColumnDescription = "物资ID", DefaultValue = "0")]
    public virtual long MaterialId { get; set; }

    /// <summary>
    /// <inheritdoc cref="LocationId" />
    /// </summary>
    [Display(Name = "仓位ID")]
    [DisplayName("仓位ID")]
    [SugarColumn(ColumnDescription = "仓位ID", DefaultValue = "0")]
    public virtual long LocationId { get; set; }

    /// <summary>
    /// <inheritdoc cref="Num" />
    /// </summary>
    [Display(Name = "存储数量")]
    [DisplayName("存储数量")]
    [SugarColumn(ColumnDescription = "存储数量", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal Num { get; set; }

    #endregion
}
