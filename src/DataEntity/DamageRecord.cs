using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 废旧物资流水数据模型实体类
/// </summary>
[Description("废旧物资流水数据模型实体类")]
[DisplayName("废旧物资流水数据模型实体类")]
[Serializable]
[SqlSugar.SugarTable("damage_record", "废旧物资流水表")]
[System.ComponentModel.DataAnnotations.Schema.Table("damage_record")]
[SysTable]
public class DamageRecord : IDataEntity
{
    /// <summary>
    /// id，也即报废编码
    /// </summary>
    [Display(Name = "id，也即报废编码")]
    [DisplayName("id，也即报废编码")]
    [Key]
    [Required]
    [SqlSugar.SugarColumn(ColumnName = "id", ColumnDescription = "id，也即报废编码", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// 项目id
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SqlSugar.SugarColumn(ColumnName = "project_id",ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// 材料id
    /// </summary>
    [Display(Name = "材料id")]
    [DisplayName("材料id")]
    [SqlSugar.SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id",
        DefaultValue = "0")]
    public virtual long MaterialNameListId { get; set; }

    /// <summary>
    /// 废旧前数量
    /// </summary>
    [Display(Name = "废旧前数量")]
    [DisplayName("废旧前数量")]
    [SqlSugar.SugarColumn(ColumnName = "before_num", ColumnDescription = "废旧前数量",
        DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal BeforeNum { get; set; }

    /// <summary>
    /// 报废数量
    /// </summary>
    [Display(Name = "报废数量")]
    [DisplayName("报废数量")]
    [SqlSugar.SugarColumn(ColumnName = "num", ColumnDescription = "报废数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal Num { get; set; }

    /// <summary>
    /// 结余
    /// </summary>
    [Display(Name = "结余")]
    [DisplayName("结余")]
    [SqlSugar.SugarColumn(ColumnName = "after_num", ColumnDescription = "结余", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal AfterNum { get; set; }

    /// <summary>
    /// 存放地/仓库号 数量
    /// </summary>
    [Display(Name = "存放地/仓库号 数量")]
    [DisplayName("存放地/仓库号 数量")]
    [MaxLength(65535)]
    [SqlSugar.SugarColumn(ColumnName = "location_desc", ColumnDescription = "存放地/仓库号 数量",
        DefaultValue = "", Length = 65535)]
    public virtual string LocationDesc { get; set; }

    /// <summary>
    /// 状态: 1待确认，2已确认，3已撤销
    /// </summary>
    [Display(Name = "状态: 1待确认，2已确认，3已撤销")]
    [DisplayName("状态: 1待确认，2已确认，3已撤销")]
    [SqlSugar.SugarColumn(ColumnName = "state", ColumnDescription = "状态: 1待确认，2已确认，3已撤销",
        DefaultValue = "1")]
    public virtual DamageRecordState State { get; set; }

    /// <summary>
    /// 附件，多个之间用半角逗号分隔
    /// </summary>
    [Display(Name = "附件，多个之间用半角逗号分隔")]
    [DisplayName("附件，多个之间用半角逗号分隔")]
    [MaxLength(600)]
    [SqlSugar.SugarColumn(ColumnName = "attachment", ColumnDescription = "附件，多个之间用半角逗号分隔",
        Length = 600)]
    public virtual string Attachment { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [Display(Name = "备注")]
    [DisplayName("备注")]
    [MaxLength(600)]
    [SqlSugar.SugarColumn(ColumnName = "remark", ColumnDescription = "备注",
        Length = 600)]
    public virtual string Remark { get; set; }

    /// <summary>
    /// 操作人账号
    /// </summary>
    [Display(Name = "操作人账号")]
    [DisplayName("操作人账号")]
    [MaxLength(60)]
    [SqlSugar.SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号",
        IsOnlyIgnoreUpdate = true,
        DefaultValue = "", Length = 60)]
    public virtual string CreateUserId { get; set; }

    /// <summary>
    /// 操作人姓名
    /// </summary>
    [Display(Name = "操作人姓名")]
    [DisplayName("操作人姓名")]
    [MaxLength(150)]
    [SqlSugar.SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名",
        IsOnlyIgnoreUpdate = true,
        DefaultValue = "", Length = 150)]
    public virtual string CreateUserName { get; set; }

    /// <summary>
    /// 盘点时间
    /// </summary>
    [Display(Name = "盘点时间")]
    [DisplayName("盘点时间")]
    [SqlSugar.SugarColumn(ColumnName = "create_time", ColumnDescription = "盘点时间",
        IsOnlyIgnoreUpdate = true,
        DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;
}
