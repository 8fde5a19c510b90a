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
    /// 审核流程明细数据模型实体类
    /// </summary>
    [Serializable]
    [SugarTable("AuditProcess", "审核流程明细表")]
    [Table("AuditProcess")]
    [SysTable]
    [Description("审核流程明细数据模型实体类")]
    [DisplayName("审核流程明细数据模型实体类")]
    [SugarIndex("IX_{table}_UNIQUE", nameof(ProjectId), OrderByType.Asc, nameof(SceneId), OrderByType.Asc, nameof(SubjectId), OrderByType.Asc, nameof(Sequence), OrderByType.Asc, true)]
    public class AuditProcess : IDataEntity, INotes, IFakeDelete, IDeleted, ICreateUserName, ICreateBy, ICreateTime, IProjectId
    {
        /// <summary>
        /// 审核流程明细 ID
        /// </summary>
        [Required]
        [Key]
        [Display(Name = "审核流程明细 ID")]
        [DisplayName("审核流程明细 ID")]
        [SugarColumn(ColumnDescription = "审核流程明细 ID", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 项目 ID
        /// </summary>
        [Display(Name = "项目 ID")]
        [DisplayName("项目 ID")]
        [SugarColumn(ColumnDescription = "项目 ID", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 审核场景
        /// </summary>
        [Display(Name = "审核场景")]
        [DisplayName("审核场景")]
        [SugarColumn(ColumnDescription = "审核场景", DefaultValue = "0")]
        public virtual long SceneId { get; set; }

        /// <summary>
        /// 审核对象Id
        /// </summary>
        [Display(Name = "审核对象 ID")]
        [DisplayName("审核对象 ID")]
        [SugarColumn(ColumnDescription = "审核对象 ID", DefaultValue = "0")]
        public virtual long SubjectId { get; set; }

        /// <summary>
        /// 审核顺序
        /// </summary>
        [Display(Name = "审核顺序")]
        [DisplayName("审核顺序")]
        [SugarColumn(ColumnDescription = "审核顺序", DefaultValue = "0")]
        public virtual int Sequence { get; set; }

        /// <summary>
        /// 审核角色ID
        /// </summary>
        [Display(Name = "审核角色 ID")]
        [DisplayName("审核角色 ID")]
        [SugarColumn(ColumnDescription = "审核角色 ID", DefaultValue = "0")]
        public virtual long RoleId { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        [Display(Name = "审核人员 ID")]
        [DisplayName("审核人员 ID")]
        [SugarColumn(ColumnDescription = "审核人员 ID", DefaultValue = "0")]
        public virtual long AuditorId { get; set; }

        /// <summary>
        /// 审核人员名称
        /// </summary>
        [Display(Name = "审核人员姓名")]
        [DisplayName("审核人员姓名")]
        [SugarColumn(ColumnDescription = "审核人员姓名", DefaultValue = "", Length = 256)]
        [MaxLength(256)]
        public virtual string AuditorName { get; set; }

        /// <summary>
        /// 审核结果：1通过;2拒绝
        /// </summary>
        [Display(Name = "审核结果:1通过;2拒绝")]
        [DisplayName("审核结果:1通过;2拒绝")]
        [SugarColumn(ColumnDescription = "审核结果:1通过;2拒绝", DefaultValue = "1")]
        public virtual int AuditResult { get; set; }

        /// <summary>
        /// 审核签名
        /// </summary>
        [Display(Name = "审核签名")]
        [DisplayName("审核签名")]
        [SugarColumn(ColumnDescription = "审核签名", DefaultValue = "", Length = 1024)]
        [MaxLength(1024)]
        public virtual string AuditSign { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [Display(Name = "审核说明描述")]
        [DisplayName("审核说明描述")]
        [SugarColumn(ColumnDescription = "审核说明描述", DefaultValue = "", Length = 4096)]
        [MaxLength(4096)]
        public virtual string Notes { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        [Display(Name = "是否删除")]
        [DisplayName("是否删除")]
        [SugarColumn(ColumnDescription = "是否删除，0：未删除，1：删除", DefaultValue = "0")]
        public virtual bool IsDeleted { get; set; }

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

        /// <summary>
        /// 创建时间
        /// </summary>
        [Display(Name = "创建时间")]
        [DisplayName("创建时间")]
        [SugarColumn(ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual System.DateTime CreateTime { get; set; } = DateTime.Now;
    }
}
