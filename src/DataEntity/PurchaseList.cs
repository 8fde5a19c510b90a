using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购清单数据模型实体类
/// </summary>
[Serializable]
[SugarTable("purchase_list", "采购清单表")]
[Table("purchase_list")]
[SysTable]
[Description("采购清单数据模型实体类")]
[DisplayName("采购清单数据模型实体类")]
public class PurchaseList : IDataEntity, IProjectId, ICreateUserId, ICreateUserName, ICreateTime
{

    /// <summary>
    /// 自增id
    /// </summary>
    [Key]
    [Display(Name = "自增id")]
    [DisplayName("自增id")]
    [SugarColumn(ColumnName = "id", ColumnDescription = "自增id", IsPrimaryKey = true, IsIdentity = true, DefaultValue = "0")]
    public virtual long Id { get; set; } = default!;

    /// <summary>
    /// 项目id
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; } = default!;

    /// <summary>
    /// 物料名称
    /// </summary>
    [Display(Name = "物料名称")]
    [DisplayName("物料名称")]
    [SugarColumn(ColumnName = "m_name", ColumnDescription = "物料名称", DefaultValue = "", Length = 150)]
    [MaxLength(150)]
    public virtual string MName { get; set; } = default!;

    /// <summary>
    /// 规格型号
    /// </summary>
    [Display(Name = "规格型号")]
    [DisplayName("规格型号")]
    [SugarColumn(ColumnName = "m_size", ColumnDescription = "规格型号", Length = 150)]
    [MaxLength(150)]
    public virtual string MSize { get; set; } = default!;

    /// <summary>
    /// 单位
    /// </summary>
    [Display(Name = "单位")]
    [DisplayName("单位")]
    [SugarColumn(ColumnName = "m_unit_name", ColumnDescription = "单位", DefaultValue = "", Length = 30)]
    [MaxLength(30)]
    public virtual string MUnitName { get; set; } = default!;

    /// <summary>
    /// 数量
    /// </summary>
    [Display(Name = "数量")]
    [DisplayName("数量")]
    [SugarColumn(ColumnName = "num", ColumnDescription = "数量", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal Num { get; set; } = default!;

    /// <summary>
    /// 预估单价
    /// </summary>
    [Display(Name = "预估单价")]
    [DisplayName("预估单价")]
    [SugarColumn(ColumnName = "pre_single_price", ColumnDescription = "预估单价", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal? PreSinglePrice { get; set; } = default!;

    /// <summary>
    /// 预估总价
    /// </summary>
    [Display(Name = "预估总价")]
    [DisplayName("预估总价")]
    [SugarColumn(ColumnName = "pre_total_price", ColumnDescription = "预估总价", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal? PreTotalPrice { get; set; } = default!;

    /// <summary>
    /// 用途/备注
    /// </summary>
    [Display(Name = "用途/备注")]
    [DisplayName("用途/备注")]
    [SugarColumn(ColumnName = "remark", ColumnDescription = "用途/备注", Length = 600)]
    [MaxLength(600)]
    public virtual string Remark { get; set; } = default!;

    /// <summary>
    /// 到场计划
    /// </summary>
    [Display(Name = "到场计划")]
    [DisplayName("到场计划")]
    [SugarColumn(ColumnName = "plan_arrive", ColumnDescription = "到场计划", Length = 600)]
    [MaxLength(600)]
    public virtual string PlanArrive { get; set; } = default!;

    /// <summary>
    /// 实际单价
    /// </summary>
    [Display(Name = "实际单价")]
    [DisplayName("实际单价")]
    [SugarColumn(ColumnName = "real_single_price", ColumnDescription = "实际单价", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal? RealSinglePrice { get; set; } = default!;

    /// <summary>
    /// 供应商&订单号
    /// </summary>
    [Display(Name = "供应商&订单号")]
    [DisplayName("供应商&订单号")]
    [SugarColumn(ColumnName = "provider_order", ColumnDescription = "供应商&订单号", Length = 600)]
    [MaxLength(600)]
    public virtual string ProviderOrder { get; set; } = default!;

    /// <summary>
    /// 提料人
    /// </summary>
    [Display(Name = "提料人")]
    [DisplayName("提料人")]
    [SugarColumn(ColumnName = "take_person_name", ColumnDescription = "提料人", Length = 150)]
    [MaxLength(150)]
    public virtual string TakePersonName { get; set; } = default!;

    /// <summary>
    /// 操作人账号
    /// </summary>
    [Display(Name = "操作人账号")]
    [DisplayName("操作人账号")]
    [SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号", DefaultValue = "", IsOnlyIgnoreUpdate = true, Length = 60)]
    [MaxLength(60)]
    public virtual string CreateUserId { get; set; } = default!;

    /// <summary>
    /// 操作人姓名
    /// </summary>
    [Display(Name = "操作人姓名")]
    [DisplayName("操作人姓名")]
    [SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "", IsOnlyIgnoreUpdate = true, Length = 150)]
    [MaxLength(150)]
    public virtual string CreateUserName { get; set; } = default!;

    /// <summary>
    /// 提交日期
    /// </summary>
    [Display(Name = "提交日期")]
    [DisplayName("提交日期")]
    [SugarColumn(ColumnName = "submit_date", ColumnDescription = "提交日期", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime SubmitDate { get; set; } = DateTime.Now;

    /// <summary>
    /// 导入时间
    /// </summary>
    [Display(Name = "导入时间")]
    [DisplayName("导入时间")]
    [SugarColumn(ColumnName = "create_time", ColumnDescription = "导入时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;


}
