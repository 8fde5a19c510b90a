/*
 * Maps one stocktaking entry per material to the check_record table, carrying both SqlSugar column
 * mappings and data-annotation metadata for the same properties. A row stores the stock quantity
 * before and after the count, the loss and gain columns, free-text location and remark fields, and
 * the operator who recorded it. The class only holds data: nothing here computes Lost or Win from
 * BeforeNum and AfterNum, so whatever fills the entity must supply them.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// Id is the primary key without IsIdentity, so the database is not told to generate it: the caller
/// must assign a unique value before insert, or every row would try to use the default 0.
/// CreateUserId, CreateUserName and CreateTime are marked IsOnlyIgnoreUpdate, so SqlSugar writes
/// them on insert and leaves them out of updates, which keeps the original operator and time.
/// CreateTime is set to DateTime.Now when the object is constructed, so it records local
/// construction time rather than the moment of saving. The quantity columns keep two decimal
/// places, and Lost and Win may be null.
/// </summary>
[Serializable]
[SugarTable("check_record", "盘点记录表")]
[Table("check_record")]
[SysTableAttribute]
[Description("盘点记录数据模型实体类")]
[DisplayName("盘点记录数据模型实体类")]
public class CheckRecord:IDataEntity, ICreateUserName, ICreateUserId, ICreateTime, IProjectId
{
    /// <summary>
    /// id，也即盘点编码
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "id，也即盘点编码")]
    [DisplayName("id，也即盘点编码")]
    [SugarColumn(ColumnName = "id", ColumnDescription = "id，也即盘点编码",IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// 项目id
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// 材料id
    /// </summary>
    [Display(Name = "材料id")]
    [DisplayName("材料id")]
    [SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id", DefaultValue = "0")]
    public virtual long MaterialNameListId { get; set; }

    /// <summary>
    /// 盘点前库存数量
    /// </summary>
    [Display(Name = "盘点前库存数量")]
    [DisplayName("盘点前库存数量")]
    [SugarColumn(ColumnName = "before_num", ColumnDescription = "盘点前库存数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal BeforeNum { get; set; }

    /// <summary>
    /// 盘点后库存数量
    /// </summary>
    [Display(Name = "盘点后库存数量")]
    [DisplayName("盘点后库存数量")]
    [SugarColumn(ColumnName = "after_num", ColumnDescription = "盘点后库存数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal AfterNum { get; set; }

    /// <summary>
    /// 盘亏
    /// </summary>
    [Display(Name = "盘亏")]
    [DisplayName("盘亏")]
    [SugarColumn(ColumnName = "lost", ColumnDescription = "盘亏", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal? Lost { get; set; }

    /// <summary>
    /// 盘盈
    /// </summary>
    [Display(Name = "盘盈")]
    [DisplayName("盘盈")]
    [SugarColumn(ColumnName = "win", ColumnDescription = "盘盈", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal? Win { get; set; }

    /// <summary>
    /// 存放地/仓库号 库存数量
    /// </summary>
    [Display(Name = "存放地/仓库号 库存数量")]
    [DisplayName("存放地/仓库号 库存数量")]
    [SugarColumn(ColumnName = "location_desc", ColumnDescription = "存放地/仓库号 库存数量", DefaultValue = "", Length = 65535)]
    [MaxLength(65535)]
    public virtual string? LocationDesc { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [Display(Name = "备注")]
    [DisplayName("备注")]
    [SugarColumn(ColumnName = "remark", ColumnDescription = "备注", Length = 600)]
    [MaxLength(600)]
    public virtual string? Remark { get; set; }

    /// <summary>
    /// 操作人账号
    /// </summary>
    [Display(Name = "操作人账号")]
    [DisplayName("操作人账号")]
    [SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号", DefaultValue = "", Length = 60, IsOnlyIgnoreUpdate = true)]
    [MaxLength(60)]
    public virtual string CreateUserId { get; set; }

    /// <summary>
    /// 操作人姓名
    /// </summary>
    [Display(Name = "操作人姓名")]
    [DisplayName("操作人姓名")]
    [SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "", Length = 150, IsOnlyIgnoreUpdate = true)]
    [MaxLength(150)]
    public virtual string CreateUserName { get; set; }

    /// <summary>
    /// 盘点时间
    /// </summary>
    [Display(Name = "盘点时间")]
    [DisplayName("盘点时间")]
    [SugarColumn(ColumnName = "create_time", ColumnDescription = "盘点时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;
}
