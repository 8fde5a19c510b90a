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
    /// 审核人员角色数据模型实体类
    /// </summary>
    [Serializable]
    [SugarTable("AuditRoles", "审核人员角色表")]
    [Table("AuditRoles")]
    [SysTable]
    [Description("审核人员角色数据模型实体类")]
    [DisplayName("审核人员角色数据模型实体类")]
    [SugarIndex("IX_{table}_Name", nameof(SceneId), OrderByType.Asc, nameof(Name), OrderByType.Asc, true)]
    [SugarIndex("IX_{table}_Sequence", nameof(SceneId), OrderByType.Asc, nameof(Sequence), OrderByType.Asc, true)]
    public class AuditRoles : IDataEntity, IName, INotes
    {
        /// <summary>
        /// 审核人员角色 ID
        /// </summary>
        [Required]
        [Key]
        [Display(Name = "审核人员角色 ID")]
        [DisplayName("审核人员角色 ID")]
        [SugarColumn(ColumnDescription = "审核人员角色 ID", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 审核顺序
        /// </summary>
        [Display(Name = "审核顺序")]
        [DisplayName("审核顺序")]
        [SugarColumn(ColumnDescription = "审核顺序", DefaultValue = "0")]
        public virtual int Sequence { get; set; }

        /// <summary>
        /// 审核角色名称
        /// </summary>
        [Display(Name = "审核角色")]
        [DisplayName("审核角色")]
        [SugarColumn(ColumnDescription = "审核角色", DefaultValue = "", Length = 512)]
        [MaxLength(512)]
        public virtual string Name { get; set; }

        /// <summary>
        /// 审核场景
        /// </summary>
        [Display(Name = "审核场景")]
        [DisplayName("审核场景")]
        [SugarColumn(ColumnDescription = "审核场景", DefaultValue = "0")]
        public virtual long SceneId { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [Display(Name = "审核角色说明描述")]
        [DisplayName("审核角色说明描述")]
        [SugarColumn(ColumnDescription = "审核角色说明描述", DefaultValue = "", Length = 4096)]
        [MaxLength(4096)]
        public virtual string Notes { get; set; }

        /// <summary>
        /// 审核场景
        /// </summary>
        [Display(Name = "审核场景明细")]
        [DisplayName("审核场景明细")]
        [Navigate(NavigateType.OneToOne, nameof(SceneId))]
        public virtual AuditScene Scene { get; set; }
    }
}
