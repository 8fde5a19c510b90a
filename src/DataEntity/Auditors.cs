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
    /// 审核人员数据模型实体类
    /// </summary>
    [Serializable]
    [SugarTable("Auditors", "审核人员表")]
    [Table("Auditors")]
    [SysTable]
    [Description("审核人员数据模型实体类")]
    [DisplayName("审核人员数据模型实体类")]
    [SugarIndex("IX_{table}_UNIQUE", nameof(ProjectId), OrderByType.Asc, nameof(SceneId), OrderByType.Asc, nameof(RoleId), OrderByType.Asc, true)]
    public class Auditors : IDataEntity, IName, ICreateUserName, ICreateBy, ICreateTime, IModifyUserName, IModifyBy, IModifyTime, IProjectId
    {
        /// <summary>
        /// 主键编码
        /// </summary>
        [Required]
        [Key]
        [Display(Name = "")]
        [DisplayName("")]
        [SugarColumn(ColumnDescription = "", DefaultValue = "0", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        [Display(Name = "审核人 ID")]
        [DisplayName("审核人 ID")]
        [SugarColumn(ColumnDescription = "审核人 ID", DefaultValue = "0")]
        public virtual long PersonnelId { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        [Display(Name = "审核人姓名")]
        [DisplayName("审核人姓名")]
        [SugarColumn(ColumnDescription = "审核人姓名", DefaultValue = "", Length = 256)]
        [MaxLength(256)]
        public virtual string Name { get; set; }

        /// <summary>
        /// 角色ID
        /// </summary>
        [Display(Name = "审核角色 ID")]
        [DisplayName("审核角色 ID")]
        [SugarColumn(ColumnDescription = "审核角色 ID", DefaultValue = "0")]
        public virtual long RoleId { get; set; }

        /// <summary>
        /// 审核场景
        /// </summary>
        [Display(Name = "审核场景")]
        [DisplayName("审核场景")]
        [SugarColumn(ColumnDescription = "审核场景", DefaultValue = "0")]
        public virtual long SceneId { get; set; }

        /// <summary>
        /// 是否关键审核人
        /// </summary>
        [Display(Name = "是否关键审核人")]
        [DisplayName("是否关键审核人")]
        [SugarColumn(ColumnDescription = "是否关键审核人", DefaultValue = "0")]
        public virtual bool IsApprover { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        [Display(Name = "项目 ID")]
        [DisplayName("项目 ID")]
        [SugarColumn(ColumnDescription = "项目 ID", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Display(Name = "备注")]
        [DisplayName("备注")]
        [SugarColumn(ColumnDescription = "备注", DefaultValue = "", Length = 768)]
        [MaxLength(768)]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 禁用
        /// </summary>
        [Display(Name = "是否已禁用")]
        [DisplayName("是否已禁用")]
        [SugarColumn(ColumnDescription = "是否已禁用", DefaultValue = "0")]
        public virtual bool IsDisabled { get; set; }

        /// <summary>
        /// 创建者Id
        /// </summary>
        [Display(Name = "创建人")]
        [DisplayName("创建人")]
        [SugarColumn(ColumnDescription = "创建人", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
        public virtual long CreateBy { get; set; }

        /// <summary>
        /// 创建人名称
        /// </summary>
        [Display(Name = "创建人姓名")]
        [DisplayName("创建人姓名")]
        [SugarColumn(ColumnDescription = "创建人姓名", DefaultValue = "", Length = 256, IsOnlyIgnoreUpdate = true)]
        [MaxLength(256)]
        public virtual string CreateUserName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Display(Name = "创建时间")]
        [DisplayName("创建时间")]
        [SugarColumn(ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual System.DateTime CreateTime { get; set; }

        /// <summary>
        /// 修改者Id
        /// </summary>
        [Display(Name = "修改人")]
        [DisplayName("修改人")]
        [SugarColumn(ColumnDescription = "修改人", DefaultValue = "0")]
        public virtual long ModifyBy { get; set; }

        /// <summary>
        /// 修改人名称
        /// </summary>
        [Display(Name = "修改人姓名")]
        [DisplayName("修改人姓名")]
        [SugarColumn(ColumnDescription = "修改人姓名", DefaultValue = "", Length = 256)]
        [MaxLength(256)]
        public virtual string ModifyUserName { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [Display(Name = "修改日期")]
        [DisplayName("修改日期")]
        [SugarColumn(ColumnDescription = "修改日期", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime ModifyTime { get; set; }

        /// <summary>
        /// 审核场景
        /// </summary>
        [Display(Name = "审核场景明细")]
        [DisplayName("审核场景明细")]
        [Navigate(NavigateType.OneToOne, nameof(SceneId))]
        public virtual AuditScene Scene { get; set; }

        /// <summary>
        /// 审核角色
        /// </summary>
        [Display(Name = "审核角色明细")]
        [DisplayName("审核角色明细")]
        [Navigate(NavigateType.OneToOne, nameof(RoleId))]
        public virtual AuditRoles Role { get; set; }
    }
}
