using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using RenneVik.Attributes;
using Furion.DatabaseAccessor;
using RenneVik;
using RenneVik.ProjectManagement.DataEntity;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// 借用记录数据模型实体类
    /// </summary>
    [Serializable]
    [SugarTable("borrow_record", "借用记录表")]
    [Table("borrow_record")]
    [SysTable]
    [Description("借用记录数据模型实体类")]
    [DisplayName("借用记录数据模型实体类")]
    public class BorrowRecord : IDataEntity, ICreateUserName, ICreateUserId, ICreateTime, IDelete, IProjectId
    {
        /// <summary>
        /// id 
        /// </summary>
        [Required]
        [Key]
        [Display(Name = "id")]
        [DisplayName("id")]
        [SugarColumn(ColumnName = "id", ColumnDescription = "id", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 批次号 
        /// </summary>
        [Display(Name = "批次号")]
        [DisplayName("批次号")]
        [SugarColumn(ColumnName = "batch_no", ColumnDescription = "批次号", Length = 150)]
        [MaxLength(150)]
        public virtual string BatchNo { get; set; }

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
        /// 借用数量 
        /// </summary>
        [Display(Name = "借用数量")]
        [DisplayName("借用数量")]
        [SugarColumn(ColumnName = "num", ColumnDescription = "借用数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal Num { get; set; }

        /// <summary>
        /// 结余数量 
        /// </summary>
        [Display(Name = "结余")]
        [DisplayName("结余")]
        [SugarColumn(ColumnName = "after_num", ColumnDescription = "结余", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal AfterNum { get; set; }

        /// <summary>
        /// 类型：1暂存状态，2已借出，3已归还 
        /// </summary>
        [Display(Name = "状态：1暂存状态，2已借出，3已归还")]
        [DisplayName("状态：1暂存状态，2已借出，3已归还")]
        [SugarColumn(ColumnName = "type", ColumnDescription = "状态：1暂存状态，2已借出，3已归还", DefaultValue = "1")]
        public virtual int Type { get; set; }

        /// <summary>
        /// 存放地/仓库号 数量描述 
        /// </summary>
        [Display(Name = "存放地/仓库号 数量")]
        [DisplayName("存放地/仓库号 数量")]
        [SugarColumn(ColumnName = "location_desc", ColumnDescription = "存放地/仓库号 数量", DefaultValue = "", Length = 65535)]
        [MaxLength(65535)]
        public virtual string LocationDesc { get; set; }

        /// <summary>
        /// 是否删除，0否，1是 
        /// </summary>
        [Display(Name = "是否删除，0否，1是")]
        [DisplayName("是否删除，0否，1是")]
        [SugarColumn(ColumnName = "is_delete", ColumnDescription = "是否删除，0否，1是", DefaultValue = "0")]
        public virtual int IsDelete { get; set; }

        /// <summary>
        /// 借用事因 
        /// </summary>
        [Display(Name = "借用事因")]
        [DisplayName("借用事因")]
        [SugarColumn(ColumnName = "reason", ColumnDescription = "借用事因", Length = 600)]
        [MaxLength(600)]
        public virtual string Reason { get; set; }

        /// <summary>
        /// 领用人id
        /// </summary>
        [Display(Name = "领用人id")]
        [DisplayName("领用人id")]
        [SugarColumn(ColumnName = "take_user_id", ColumnDescription = "领用人id", DefaultValue = "", Length = 60)]
        [MaxLength(60)]
        public virtual string TakeUserId { get; set; }

        /// <summary>
        /// 领用人姓名
        /// </summary>
        [Display(Name = "领用人姓名")]
        [DisplayName("领用人姓名")]
        [SugarColumn(ColumnName = "take_user_name", ColumnDescription = "领用人姓名", DefaultValue = "", Length = 150)]
        [MaxLength(150)]
        public virtual string TakeUserName { get; set; }

        /// <summary>
        /// 领用人所在班组id
        /// </summary>
        [Display(Name = "领用人所在班组id")]
        [DisplayName("领用人所在班组id")]
        [SugarColumn(ColumnName = "take_user_team_id", ColumnDescription = "领用人所在班组id", DefaultValue = "", Length = 60)]
        [MaxLength(60)]
        public virtual string TakeUserTeamId { get; set; }

        /// <summary>
        /// 领用人所在班组名称
        /// </summary>
        [Display(Name = "领用人所在班组名称")]
        [DisplayName("领用人所在班组名称")]
        [SugarColumn(ColumnName = "take_user_team_name", ColumnDescription = "领用人所在班组名称", DefaultValue = "", Length = 150)]
        [MaxLength(150)]
        public virtual string TakeUserTeamName { get; set; }


        /// <summary>
        /// 创建月份，格式yyyyMM 
        /// </summary>
        [Display(Name = "创建月份，格式yyyyMM")]
        [DisplayName("创建月份，格式yyyyMM")]
        [SugarColumn(ColumnName = "month", ColumnDescription = "创建月份，格式yyyyMM", DefaultValue = "0")]
        public virtual int Month { get; set; }

        /// <summary>
        /// 创建人账号
        /// </summary>
        [Display(Name = "操作人账号")]
        [DisplayName("操作人账号")]
        [SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号", DefaultValue = "", Length = 60, IsOnlyIgnoreUpdate = true)]
        [MaxLength(60)]
        public virtual string CreateUserId { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        [Display(Name = "操作人姓名")]
        [DisplayName("操作人姓名")]
        [SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "", Length = 150, IsOnlyIgnoreUpdate = true)]
        [MaxLength(150)]
        public virtual string CreateUserName { get; set; }

        /// <summary>
        /// 新增审批人id 
        /// </summary>
        [Display(Name = "新增审批人id")]
        [DisplayName("新增审批人id")]
        [SugarColumn(ColumnName = "audit_user_id", ColumnDescription = "新增审批人id", Length = 60)]
        [MaxLength(60)]
        public virtual string AuditUserId { get; set; }

        /// <summary>
        /// 新增审批人姓名 
        /// </summary>
        [Display(Name = "新增审批人姓名")]
        [DisplayName("新增审批人姓名")]
        [SugarColumn(ColumnName = "audit_user_name", ColumnDescription = "新增审批人姓名", Length = 150)]
        [MaxLength(150)]
        public virtual string AuditUserName { get; set; }

        /// <summary>
        /// 是否处理：1已处理,0待处理 
        /// </summary>
        [Display(Name = "是否处理：1已处理，0待处理")]
        [DisplayName("是否处理：1已处理，0待处理")]
        [SugarColumn(ColumnName = "is_handle", ColumnDescription = "是否处理：1已处理，0待处理", DefaultValue = "0")]
        public virtual int IsHandle { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Display(Name = "创建时间")]
        [DisplayName("创建时间")]
        [SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual System.DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 借用开始时间
        /// </summary>
        [Display(Name = "借用开始时间")]
        [DisplayName("借用开始时间")]
        [SugarColumn(ColumnName = "start_time", ColumnDescription = "借用开始时间")]
        public virtual DateTime? StartTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 借用结束时间 
        /// </summary>
        [Display(Name = "借用结束时间")]
        [DisplayName("借用结束时间")]
        [SugarColumn(ColumnName = "end_time", ColumnDescription = "借用结束时间")]
        public virtual DateTime? EndTime { get; set; } = DateTime.Now;
    }
}
