using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using SqlSugar;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 材料分类数据模型实体类
/// </summary>
[SugarTable("material_type",  "材料分类表")]
[Table("material_type")]
[SysTable]
[SugarIndex($"IX_{{table}}_ParentId", nameof(ParentId), OrderByType.Asc)]
[Description("材料分类数据模型实体类")]
[DisplayName("材料分类数据模型实体类")]
[Serializable]
public class MaterialType:IDataEntity
{
    /// <summary>
    /// 主键 Id
    /// </summary>
    [Key]
    [Display(Name = "自增id")]
    [DisplayName("自增id")]
    [SugarColumn(ColumnName = "id",ColumnDescription = "自增id", DefaultValue = "0", IsPrimaryKey = true, IsIdentity = true)]
    public virtual long Id { get; set; }


    /// <summary>
    /// 项目id 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "project_id",ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }


    /// <summary>
    /// 名称 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "名称")]
    [DisplayName("名称")]
    [SugarColumn(ColumnName = "name",ColumnDescription = "名称", DefaultValue = "", Length = 600)]
    [MaxLength(600)]
    public virtual string Name { get; set; }


    /// <summary>
    /// 分类编码 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "分类编码")]
    [DisplayName("分类编码")]
    [SugarColumn(ColumnName = "code",ColumnDescription = "分类编码", Length = 600)]
    [MaxLength(600)]
    public virtual string Code { get; set; }


    /// <summary>
    /// 分类级别 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "分类级别")]
    [DisplayName("分类级别")]
    [SugarColumn(ColumnName = "level",ColumnDescription = "分类级别", DefaultValue = "0")]
    public virtual int? Level { get; set; }


    /// <summary>
    /// 一级分类id 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "一级分类id")]
    [DisplayName("一级分类id")]
    [SugarColumn(ColumnName = "parent1_id",ColumnDescription = "一级分类id", DefaultValue = "0")]
    public virtual long Parent1Id { get; set; }


    /// <summary>
    /// 父级别id 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "父级别id")]
    [DisplayName("父级别id")]
    [SugarColumn(ColumnName = "parent_id",ColumnDescription = "父级别id", DefaultValue = "0")]
    public virtual long ParentId { get; set; }


    /// <summary>
    /// 是否工具器：0否；1是 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "是否工具器：0否；1是")]
    [DisplayName("是否工具器：0否；1是")]
    [SugarColumn(ColumnName = "is_tool",ColumnDescription = "是否工具器：0否；1是", DefaultValue = "0")]
    public virtual int IsTool { get; set; }


    /// <summary>
    /// 是否以旧换新：0否：1是 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "是否以旧换新：0否：1是")]
    [DisplayName("是否以旧换新：0否：1是")]
    [SugarColumn(ColumnName = "tool_take_back_old",ColumnDescription = "是否以旧换新：0否：1是", DefaultValue = "0")]
    public virtual int? ToolTakeBackOld { get; set; }


    /// <summary>
    /// 状态：0禁用；1启用 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "状态：0禁用；1启用")]
    [DisplayName("状态：0禁用；1启用")]
    [SugarColumn(ColumnName = "state",ColumnDescription = "状态：0禁用；1启用", DefaultValue = "1")]
    public virtual int State { get; set; }


    /// <summary>
    /// 是否劳保用户：0否；1是 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "是否劳保用户：0否；1是")]
    [DisplayName("是否劳保用户：0否；1是")]
    [SugarColumn(ColumnName = "is_labour",ColumnDescription = "是否劳保用户：0否；1是", DefaultValue = "0")]
    public virtual int IsLabour { get; set; }


    /// <summary>
    /// 劳保用品是否以旧换新：0否：1是 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "劳保用品是否以旧换新：0否：1是")]
    [DisplayName("劳保用品是否以旧换新：0否：1是")]
    [SugarColumn(ColumnName = "take_back_old",ColumnDescription = "劳保用品是否以旧换新：0否：1是", DefaultValue = "0")]
    public virtual int? TakeBackOld { get; set; }


    /// <summary>
    /// 工器具领用周期，N个月 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "工器具领用周期，N个月")]
    [DisplayName("工器具领用周期，N个月")]
    [SugarColumn(ColumnName = "tool_take_cycle",ColumnDescription = "工器具领用周期，N个月", DefaultValue = "0")]
    public virtual int? ToolTakeCycle { get; set; }



    /// <summary>
    /// 劳保用品领用周期类型，1月，2周 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "劳保用品领用周期类型，1月，2周")]
    [DisplayName("劳保用品领用周期类型，1月，2周")]
    [SugarColumn(ColumnName = "take_cycle_type",ColumnDescription = "劳保用品领用周期类型，1月，2周", DefaultValue = "1")]
    public virtual int TakeCycleType { get; set; }


    /// <summary>
    /// 劳保用品领用周期，N个月 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "劳保用品领用周期，N个月")]
    [DisplayName("劳保用品领用周期，N个月")]
    [SugarColumn(ColumnName = "take_cycle",ColumnDescription = "劳保用品领用周期，N个月(周)", DefaultValue = "0")]
    public virtual int? TakeCycle { get; set; }
    /// <summary>
    /// 工器具状态：0禁用；1启用 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "工器具状态：0禁用；1启用")]
    [DisplayName("工器具状态：0禁用；1启用")]
    [SugarColumn(ColumnName = "tool_state",ColumnDescription = "工器具状态：0禁用；1启用", DefaultValue = "0")]
    public virtual int? ToolState { get; set; }


    /// <summary>
    /// 劳保用品状态：0禁用；1启用 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "劳保用品状态：0禁用；1启用")]
    [DisplayName("劳保用品状态：0禁用；1启用")]
    [SugarColumn(ColumnName = "labour_state",ColumnDescription = "劳保用品状态：0禁用；1启用", DefaultValue = "0")]
    public virtual int? LabourState { get; set; }

    /// <summary>
    /// 是否删除，0否，1是
    /// </summary>
    [SugarColumn(ColumnName = "is_delete", ColumnDescription = "是否删除，0否，1是", DefaultValue = "0")]
    public virtual int IsDelete { get; set; }



}
