using Furion.DatabaseAccessor;
using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 实时库存明细数据模型实体类
/// </summary>
[SugarTable("real_time_detail", "实时库存明细表")]
[Table("real_time_detail")]
[SysTable]
[Description("实时库存明细数据模型实体类")]
[DisplayName("实时库存明细数据模型实体类")]
[Serializable]
public class RealTimeDetail : IDataEntity, ICreateUserName, ICreateUserId, ICreateTime, IProjectId
{
    #region 属性字段映射

    /// <summary>
    /// <inheritdoc cref="Id" />
    /// </summary>
    [Key]
    [Display(Name = "自增id")]
    [DisplayName("自增id")]
    [SugarColumn(ColumnName = "id", ColumnDescription = "自增id", DefaultValue = "0", IsPrimaryKey = true, IsIdentity = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// <inheritdoc cref="ProjectId" />
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// <inheritdoc cref="SummaryId" />
    /// </summary>
    [Display(Name = "汇总表记录id")]
    [DisplayName("汇总表记录id")]
    [SugarColumn(ColumnName = "summary_id", ColumnDescription = "汇总表记录id", DefaultValue = "0")]
    public virtual long SummaryId { get; set; }

    /// <summary>
    /// <inheritdoc cref="EventType" />
    /// </summary>
    [Display(Name = "事件类型：1入库，2出库，3盘点，4报废，5退库，6退货，7借用，8归还")]
    [DisplayName("事件类型：1入库，2出库，3盘点，4报废，5退库，6退货，7借用，8归还")]
    [SugarColumn(ColumnName = "event_type", ColumnDescription = "事件类型：1入库，2出库，3盘点，4报废，5退库，6退货，7借用，8归还", DefaultValue = "0")]
    public virtual SummaryDetailEventType EventType { get; set; }

    /// <summary>
    /// <inheritdoc cref="IsCheckWin" />
    /// </summary>
    [Display(Name = "true：盘盈，false：盘亏，可以为null")]
    [DisplayName("true：盘盈，false：盘亏，可以为null")]
    [SugarColumn(ColumnName = "is_check_win", ColumnDescription = "true：盘盈，false：盘亏，可以为null", DefaultValue = "0")]
    public virtual int? IsCheckWin { get; set; }

    /// <summary>
    /// <inheritdoc cref="OriginId" />
    /// </summary>
    [Display(Name = "原始事件记录id")]
    [DisplayName("原始事件记录id")]
    [SugarColumn(ColumnName = "origin_id", ColumnDescription = "原始事件记录id", DefaultValue = "0")]
    public virtual long OriginId { get; set; }

    /// <summary>
    /// <inheritdoc cref="Num" />
    /// </summary>
    [Display(Name = "数量")]
    [DisplayName("数量")]
    [SugarColumn(ColumnName = "num", ColumnDescription = "数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal Num { get; set; }

    /// <summary>
    /// <inheritdoc cref="AfterNum" />
    /// </summary>
    [Display(Name = "结余")]
    [DisplayName("结余")]
    [SugarColumn(ColumnName = "after_num", ColumnDescription = "结余", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal AfterNum { get; set; }

    /// <summary>
    /// <inheritdoc cref="CreateUserId" />
    /// </summary>
    [Display(Name = "操作人id")]
    [DisplayName("操作人id")]
    [SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人id", DefaultValue = "", Length = 60
        , IsOnlyIgnoreUpdate = true)]
    [MaxLength(60)]
    public virtual string CreateUserId { get; set; }

    /// <summary>
    /// <inheritdoc cref="CreateUserName" />
    /// </summary>
    [Display(Name = "操作人姓名")]
    [DisplayName("操作人姓名")]
    [SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "", Length = 150
        , IsOnlyIgnoreUpdate = true)]
    [MaxLength(150)]
    public virtual string CreateUserName { get; set; }

    /// <summary>
    /// <inheritdoc cref="CreateTime" />
    /// </summary>
    [Display(Name = "事件发生时间")]
    [DisplayName("事件发生时间")]
    [SugarColumn(ColumnName = "create_time", ColumnDescription = "事件发生时间", DefaultValue = "1753-01-01 00:00:00"
        , IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;

    #endregion
}
