using Mapster;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using RenneVik.Enums;
using SqlSugar;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 实时锁定数据数据模型实体类
/// </summary>
[SugarTable("lock_realtime",  "实时锁定数据表")]
[Table("lock_realtime")]
[SysTable]
[Description("实时锁定数据数据模型实体类")]
[DisplayName("实时锁定数据数据模型实体类")]
[Serializable]
public class LockRealtime:IDataEntity
{
    /// <summary>
    /// 主键 Id
    /// </summary>
    [Required]
    [Key]
    [Display(Name = "id")]
    [DisplayName("id")]
    [SugarColumn(ColumnName = "id",ColumnDescription = "id", IsPrimaryKey = true)]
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
    /// 事件类型：1入库，2出库，3盘点，4报废，5退库，6退货 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "事件类型：1入库，2出库，3盘点，4报废，5退库，6退货")]
    [DisplayName("事件类型：1入库，2出库，3盘点，4报废，5退库，6退货")]
    [SugarColumn(ColumnName = "event_type",ColumnDescription = "事件类型：1入库，2出库，3盘点，4报废，5退库，6退货", DefaultValue = "0")]
    public virtual SummaryDetailEventType EventType { get; set; }


    /// <summary>
    /// 原始事件记录id（比如入库单、出库单、补录记录id） 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "原始事件记录id")]
    [DisplayName("原始事件记录id")]
    [SugarColumn(ColumnName = "origin_id",ColumnDescription = "原始事件记录id", DefaultValue = "0")]
    public virtual long OriginId { get; set; }


    /// <summary>
    /// 位置id,可以为空 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "位置id,可以为空")]
    [DisplayName("位置id,可以为空")]
    [SugarColumn(ColumnName = "location_id",ColumnDescription = "位置id,可以为空", DefaultValue = "0")]
    public virtual long? LocationId { get; set; }


    /// <summary>
    /// 位置id 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "位置id")]
    [DisplayName("位置id")]
    [SugarColumn(ColumnName = "material_name_list_id",ColumnDescription = "位置id", DefaultValue = "0")]
    public virtual long MaterialNameListId { get; set; }


    /// <summary>
    /// 锁定数量 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "锁定数量")]
    [DisplayName("锁定数量")]
    [SugarColumn(ColumnName = "num",ColumnDescription = "锁定数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal Num { get; set; }


    /// <summary>
    /// 操作人账号 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "操作人账号")]
    [DisplayName("操作人账号")]
    [SugarColumn(ColumnName = "create_user_id",ColumnDescription = "操作人账号", DefaultValue = "", Length = 60, IsOnlyIgnoreUpdate = true)]
    [MaxLength(60)]
    public virtual string CreateUserId { get; set; }


    /// <summary>
    /// 操作人姓名 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "操作人姓名")]
    [DisplayName("操作人姓名")]
    [SugarColumn(ColumnName = "create_user_name",ColumnDescription = "操作人姓名", DefaultValue = "", Length = 150, IsOnlyIgnoreUpdate = true)]
    [MaxLength(150)]
    public virtual string CreateUserName { get; set; }


    /// <summary>
    /// 创建时间 
    /// <inheritdoc/>
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SugarColumn(ColumnName = "create_time",ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;



}
