using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using SqlSugar;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 材料清单数据模型实体类
/// </summary>
[SugarTable("material_name_list",  "材料清单表")]
[Table("material_name_list")]
[SysTable]
[Description("材料清单数据模型实体类")]
[DisplayName("材料清单数据模型实体类")]
[Serializable]
public class MaterialNameList:IDataEntity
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
    /// 物料编码 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "物料编码")]
    [DisplayName("物料编码")]
    [SugarColumn(ColumnName = "code",ColumnDescription = "物料编码", DefaultValue = "", Length = 60)]
    [MaxLength(60)]
    public virtual string Code { get; set; }


    /// <summary>
    /// 物料名称 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "物料名称")]
    [DisplayName("物料名称")]
    [SugarColumn(ColumnName = "name",ColumnDescription = "物料名称", DefaultValue = "", Length = 750)]
    [MaxLength(750)]
    public virtual string Name { get; set; }


    /// <summary>
    /// 规格型号 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "规格型号")]
    [DisplayName("规格型号")]
    [SugarColumn(ColumnName = "m_size",ColumnDescription = "规格型号", Length = 300)]
    [MaxLength(300)]
    public virtual string MSize { get; set; }


    /// <summary>
    /// 单位 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "单位")]
    [DisplayName("单位")]
    [SugarColumn(ColumnName = "unit_name",ColumnDescription = "单位", DefaultValue = "", Length = 150)]
    [MaxLength(150)]
    public virtual string UnitName { get; set; }


    /// <summary>
    /// 物料分类 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "物料分类")]
    [DisplayName("物料分类")]
    [SugarColumn(ColumnName = "material_type_id",ColumnDescription = "物料分类", DefaultValue = "0")]
    public virtual long MaterialTypeId { get; set; }


    /// <summary>
    /// 状态：0禁用；1启用 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "状态：0禁用；1启用")]
    [DisplayName("状态：0禁用；1启用")]
    [SugarColumn(ColumnName = "state",ColumnDescription = "状态：0禁用；1启用", DefaultValue = "1")]
    public virtual int State { get; set; }


    /// <summary>
    /// 图片url 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "图片url")]
    [DisplayName("图片url")]
    [SugarColumn(ColumnName = "photo_url",ColumnDescription = "图片url", Length = 600)]
    [MaxLength(600)]
    public virtual string PhotoUrl { get; set; }


    /// <summary>
    /// 黄色告警数量 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "黄色告警数量")]
    [DisplayName("黄色告警数量")]
    [SugarColumn(ColumnName = "warning_num_yellow",ColumnDescription = "黄色告警数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal? WarningNumYellow { get; set; }


    /// <summary>
    /// 红色告警数量 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "红色告警数量")]
    [DisplayName("红色告警数量")]
    [SugarColumn(ColumnName = "warning_num_red",ColumnDescription = "红色告警数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal? WarningNumRed { get; set; }


    /// <summary>
    /// 物料类型
    /// </summary>
    [Display(Name = "物料类型")]
    [DisplayName("物料类型")]
    [Navigate(NavigateType.OneToOne, nameof(MaterialTypeId))]
    public virtual MaterialType? Type { get; set; }

    /// <summary>
    /// 物料实时库存数据
    /// </summary>
    [Display(Name = "物料实时库存数据")]
    [DisplayName("物料实时库存数据")]
    [Navigate(NavigateType.OneToMany, nameof(RealTimeSummary.MaterialNameListId))]
    public virtual List<RealTimeSummary>? RealTimeSummarys { get; set; }

    /// <summary>
    /// 匹配状态
    /// </summary>
    [SugarColumn(ColumnName = "match_state", ColumnDescription = "匹配状态", DefaultValue = "0")]
    public virtual int MatchState { get; set; }

    /// <summary>
    /// 建议仓库
    /// </summary>
    [SugarColumn(ColumnName = "suggestion_ware", ColumnDescription = "建议仓库", Length = 600)]
    public virtual string SuggestionWare { get; set; }

    /// <summary>
    /// 参数
    /// </summary>
    [SugarColumn(ColumnName = "parameters", ColumnDescription = "参数", Length = 600)]
    public virtual string Parameters { get; set; }

    /// <summary>
    /// 单位id
    /// </summary>
    [SugarColumn(ColumnName = "unit_id", ColumnDescription = "单位id", DefaultValue = "0")]
    public virtual long UnitId { get; set; }

    /// <summary>
    /// 是否钢筋：0否；1是
    /// </summary>
    [SugarColumn(ColumnName = "is_rebar", ColumnDescription = "是否钢筋：0否；1是", DefaultValue = "0")]
    public virtual int IsRebar { get; set; }

    /// <summary>
    /// 是否混凝土：0否；1是
    /// </summary>
    [SugarColumn(ColumnName = "is_concrete", ColumnDescription = "是否混凝土：0否；1是", DefaultValue = "0")]
    public virtual int IsConcrete { get; set; }

    /// <summary>
    /// 钢筋直径参数
    /// </summary>
    [SugarColumn(ColumnName = "parameter_rebar", ColumnDescription = "钢筋直径参数", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal? ParameterRebar { get; set; }

    /// <summary>
    /// 分类编码
    /// </summary>
    [SugarColumn(ColumnName = "type_code", ColumnDescription = "分类编码", Length = 600)]
    public virtual string TypeCode { get; set; }

    /// <summary>
    /// 规格
    /// </summary>
    [SugarColumn(ColumnName = "specification", ColumnDescription = "规格", Length = 600)]
    public virtual string Specification { get; set; }

    /// <summary>
    /// 分类名称
    /// </summary>
    [SugarColumn(ColumnName = "material_type_title", ColumnDescription = "分类名称", Length = 600)]
    public virtual string MaterialTypeTitle { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [SugarColumn(ColumnName = "remark", ColumnDescription = "备注", Length = 600)]
    public virtual string Remark { get; set; }

    /// <summary>
    /// 物料类别id
    /// </summary>
    [SugarColumn(ColumnName = "material_category_id", ColumnDescription = "物料类别id", DefaultValue = "0")]
    public virtual long MaterialCategoryId { get; set; }

    /// <summary>
    /// 型号
    /// </summary>
    [SugarColumn(ColumnName = "mmodel", ColumnDescription = "型号", Length = 600)]
    public virtual string MModel { get; set; }

    /// <summary>
    /// 安全标识号
    /// </summary>
    [SugarColumn(ColumnName = "sfid", ColumnDescription = "安全标识号", Length = 600)]
    public virtual string Sfid { get; set; }

    /// <summary>
    /// 有效期
    /// </summary>
    [SugarColumn(ColumnName = "validity_period", ColumnDescription = "有效期", Length = 600)]
    public virtual string ValidityPeriod { get; set; }

    /// <summary>
    /// 校准到期日期
    /// </summary>
    [SugarColumn(ColumnName = "calibration_expiration_date", ColumnDescription = "校准到期日期", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime? CalibrationExpirationDate { get; set; }

    /// <summary>
    /// 是否删除，0否，1是
    /// </summary>
    [SugarColumn(ColumnName = "is_delete", ColumnDescription = "是否删除，0否，1是", DefaultValue = "0")]
    public virtual int IsDelete { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    [SugarColumn(ColumnName = "supplier_name", ColumnDescription = "供应商名称", Length = 600)]
    public virtual string SupplierName { get; set; }
}
