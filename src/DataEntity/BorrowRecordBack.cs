using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 还库记录数据类
/// </summary>
[Serializable]
[SugarTable("borrow_record_back", "还库记录表")]
[Table("borrow_record_back")]
[SysTableAttribute]
[Description("还库记录数据模型实体类")]
[DisplayName("还库记录数据模型实体类")]
public class BorrowRecordBack:IDataEntity, ICreateUserName, ICreateUserId, ICreateTime, IProjectId
{
    /// <summary>
    /// 自增id主键
    /// </summary>
    [Key]
    [Display(Name = "自增id")]
    [DisplayName("自增id")]
    [SugarColumn(ColumnName = "id", ColumnDescription = "自增id", DefaultValue = "0",IsPrimaryKey = true,IsIdentity = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// 项目id
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// 借用记录id
    /// </summary>
    [Display(Name = "借用记录id")]
    [DisplayName("借用记录id")]
    [SugarColumn(ColumnName = "borrow_record_id", ColumnDescription = "借用记录id", DefaultValue = "0")]
    public virtual long BorrowRecordId { get; set; }

    /// <summary>
    /// 还库数量
    /// </summary>
    [Display(Name = "还库数量")]
    [DisplayName("还库数量")]
    [SugarColumn(ColumnName = "num", ColumnDescription = "还库数量", DefaultValue = "0",DecimalDigits = 2)]
    public virtual decimal Num { get; set; }

    /// <summary>
    /// 结余
    /// </summary>
    [Display(Name = "结余")]
    [DisplayName("结余")]
    [SugarColumn(ColumnName = "after_num", ColumnDescription = "结余", DefaultValue = "0",DecimalDigits = 2)]
    public virtual decimal AfterNum { get; set; }

    /// <summary>
    /// 存放地/仓库号 还库数量
    /// </summary>
    [Display(Name = "存放地/仓库号 还库数量")]
    [DisplayName("存放地/仓库号 还库数量")]
    [SugarColumn(ColumnName = "location_desc", ColumnDescription = "存放地/仓库号 还库数量",  DefaultValue = "", Length = 65535)]
    [MaxLength(65535)]
    public virtual string? LocationDesc { get; set; }

    /// <summary>
    /// 还库人Id
    /// </summary>
    [Display(Name = "还库人Id")]
    [DisplayName("还库人Id")]
    [SugarColumn(ColumnName = "back_user_id", ColumnDescription = "还库人Id",  DefaultValue = "", Length = 60)]
    [MaxLength(60)]
    public virtual string BackUserId { get; set; }

    /// <summary>
    /// 还库人姓名
    /// </summary>
    [Display(Name = "还库人姓名")]
    [DisplayName("还库人姓名")]
    [SugarColumn(ColumnName = "back_user_name", ColumnDescription = "还库人姓名",  DefaultValue = "", Length = 150)]
    [MaxLength(150)]
    public virtual string BackUserName { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [Display(Name = "备注")]
    [DisplayName("备注")]
    [SugarColumn(ColumnName = "remark", ColumnDescription = "备注", Length = 600)]
    [MaxLength(600)]
    public virtual string Remark { get; set; }

    /// <summary>
    /// 创建月份，格式yyyyMM
    /// </summary>
    [Display(Name = "创建月份，格式yyyyMM")]
    [DisplayName("创建月份，格式yyyyMM")]
    [SugarColumn(ColumnName = "month", ColumnDescription = "创建月份，格式yyyyMM", DefaultValue = "0")]
    public virtual int Month { get; set; }

    /// <summary>
    /// 是否损坏：1是，0否
    /// </summary>
    [Display(Name = "是否损坏：1是，0否")]
    [DisplayName("是否损坏：1是，0否")]
    [SugarColumn(ColumnName = "is_damage", ColumnDescription = "是否损坏：1是，0否", DefaultValue = "0")]
    public virtual int? IsDamage { get; set; }

    /// <summary>
    /// 损坏数量
    /// </summary>
    [Display(Name = "损坏数量")]
    [DisplayName("损坏数量")]
    [SugarColumn(ColumnName = "damage_num", ColumnDescription = "损坏数量", DefaultValue = "0.00",DecimalDigits = 2)]
    public virtual decimal DamageNum { get; set; }

    /// <summary>
    /// 存放地/仓库号 损坏数量
    /// </summary>
    [Display(Name = "存放地/仓库号 损坏数量")]
    [DisplayName("存放地/仓库号 损坏数量")]
    [SugarColumn(ColumnName = "damage_location_desc", ColumnDescription = "存放地/仓库号 损坏数量", Length = 65535)]
    [MaxLength(65535)]
    public virtual string DamageLocationDesc { get; set; }

    /// <summary>
    /// 是否遗失：1是，0否
    /// </summary>
    [Display(Name = "是否遗失：1是，0否")]
    [DisplayName("是否遗失：1是，0否")]
    [SugarColumn(ColumnName = "is_loss", ColumnDescription = "是否遗失：1是，0否", DefaultValue = "0")]
    public virtual int? IsLoss { get; set; }

    /// <summary>
    /// 遗失数量
    /// </summary>
    [Display(Name = "遗失数量")]
    [DisplayName("遗失数量")]
    [SugarColumn(ColumnName = "lost_num", ColumnDescription = "遗失数量", DefaultValue = "0.00",DecimalDigits = 2)]
    public virtual decimal LostNum { get; set; }

    /// <summary>
    /// 物料归还照片,多个之间用逗号隔开
    /// </summary>
    [Display(Name = "物料归还照片,多个之间用逗号隔开")]
    [DisplayName("物料归还照片,多个之间用逗号隔开")]
    [SugarColumn(ColumnName = "photo", ColumnDescription = "物料归还照片,多个之间用逗号隔开", Length = 65535)]
    [MaxLength(65535)]
    public virtual string Photo { get; set; }

    /// <summary>
    /// 操作人账号
    /// </summary>
    [Display(Name = "操作人账号")]
    [DisplayName("操作人账号")]
    [SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号",  DefaultValue = "", Length = 60, IsOnlyIgnoreUpdate = true)]
    [MaxLength(60)]
    public virtual string CreateUserId { get; set; }

    /// <summary>
    /// 操作人姓名
    /// </summary>
    [Display(Name = "操作人姓名")]
    [DisplayName("操作人姓名")]
    [SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名",  DefaultValue = "", Length = 150,IsOnlyIgnoreUpdate = true)]
    [MaxLength(150)]
    public virtual string CreateUserName { get; set; }

    /// <summary>
    /// 归还时间
    /// </summary>
    [Display(Name = "归还时间")]
    [DisplayName("归还时间")]
    [SugarColumn(ColumnName = "back_time", ColumnDescription = "归还时间")]
    public virtual DateTime? BackTime { get; set; } = DateTime.Now;

    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间",  DefaultValue = "1753-01-01 00:00:00",IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;
}
