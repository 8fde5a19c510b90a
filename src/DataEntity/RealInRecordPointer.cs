using Furion.DatabaseAccessor;
using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using RenneVik.Enums;
using RenneVik.Labor.DataEntity;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 实时入库指针数据模型实体类
/// </summary>
[SugarTable("RealInRecordPointer", "实时入库指针表")]
[Table("RealInRecordPointer")]
[SysTable]
[SugarIndex("IX_{table}_UNIQUE", nameof(ProjectId), OrderByType.Asc, nameof(MaterialNameListId), OrderByType.Asc, true)]
[Description("实时入库指针数据模型实体类")]
[DisplayName("实时入库指针数据模型实体类")]
[Serializable]
public class RealInRecordPointer : IDataEntity, IProjectId
{
    #region 属性字段映射

    /// <summary>
    /// <inheritdoc cref="Id" />
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "自增id")]
    [DisplayName("自增id")]
    [SugarColumn(ColumnDescription = "自增id", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// <inheritdoc cref="ProjectId" />
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// <inheritdoc cref="MaterialNameListId" />
    /// </summary>
    [Display(Name = "材料id")]
    [DisplayName("材料id")]
    [SugarColumn(ColumnDescription = "材料id", DefaultValue = "0")]
    public virtual long MaterialNameListId { get; set; }

    /// <summary>
    /// <inheritdoc cref="InRecordId" />
    /// </summary>
    [Display(Name = "对应入库ID")]
    [DisplayName("对应入库ID")]
    [SugarColumn(ColumnDescription = "对应入库ID", DefaultValue = "0")]
    public virtual long InRecordId { get; set; }

    /// <summary>
    /// <inheritdoc cref="BalanceNum" />
    /// </summary>
    [Display(Name = "结余库存量")]
    [DisplayName("结余库存量")]
    [SugarColumn(ColumnDescription = "结余库存量", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal BalanceNum { get; set; }

    /// <summary>
    /// <inheritdoc cref="SinglePrice" />
    /// </summary>
    [Display(Name = "采购单价")]
    [DisplayName("采购单价")]
    [SugarColumn(ColumnDescription = "采购单价", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal SinglePrice { get; set; }

    #endregion
}
