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
    /// 审核场景数据模型实体类
    /// </summary>
    [Serializable]
    [SugarTable("AuditScene", "审核场景表")]
    [Table("AuditScene")]
    [SysTable]
    [Description("审核场景数据模型实体类")]
    [DisplayName("审核场景数据模型实体类")]
    [SugarIndex("IX_{table}_Name", nameof(Name), OrderByType.Asc, true)]
    public class AuditScene : IDataEntity, IName, INotes
    {
        /// <summary>
        /// 审核场景 ID
        /// </summary>
        [Required]
        [Key]
        [Display(Name = "审核场景 ID")]
        [DisplayName("审核场景 ID")]
        [SugarColumn(ColumnDescription = "审核场景 ID", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 审核场景名称
        /// </summary>
        [Display(Name = "审核场景名称")]
        [DisplayName("审核场景名称")]
        [SugarColumn(ColumnDescription = "审核场景名称", DefaultValue = "", Length = 1024)]
        [MaxLength(1024)]
        public virtual string Name { get; set; }

        /// <summary>
        /// 催促通知类型
        /// </summary>
        [Display(Name = "催促通知类型 ID")]
        [DisplayName("催促通知类型 ID")]
        [SugarColumn(ColumnDescription = "催促通知类型 ID", DefaultValue = "1")]
        public virtual int NotificationType { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [Display(Name = "审核场景说明描述")]
        [DisplayName("审核场景说明描述")]
        [SugarColumn(ColumnDescription = "审核场景说明描述", DefaultValue = "", Length = 4096)]
        [MaxLength(4096)]
        public virtual string Notes { get; set; }

        /// <summary>
        /// 起始顺序
        /// </summary>
        [Display(Name = "审核场景起始顺序")]
        [DisplayName("审核场景起始顺序")]
        [SugarColumn(ColumnDescription = "审核场景起始顺序", DefaultValue = "1")]
        public virtual int StartSequence { get; set; } = 1;

        /// <summary>
        /// 必须签名
        /// </summary>
        [Display(Name = "是否必须签名")]
        [DisplayName("是否必须签名")]
        [SugarColumn(ColumnDescription = "是否必须签名", DefaultValue = "1")]
        public virtual bool IsMandatorySign { get; set; } = true;
    }
}
