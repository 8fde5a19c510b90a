using Furion.DatabaseAccessor;
using SqlSugar;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// 操作流转记录数据模型实体类
    /// </summary>
    [Description("操作流转记录数据模型实体类")]
    [DisplayName("操作流转记录数据模型实体类")]
    [SugarTable("WorkflowRecord", "操作流转记录表")]
    [Table("WorkflowRecord")]
    [SysTable]
    [SugarIndex("IX_{table}_Subject", nameof(SubjectType), OrderByType.Asc, nameof(SubjectId), OrderByType.Asc, nameof(CreateTime), OrderByType.Asc, false)]
    [Serializable]
    public class WorkflowRecord : IDataEntity, IBaseId, INotes, IProjectId, ICreateUserName, ICreateBy, ICreateTime
    {
        /// <summary>
        /// 流转记录 ID
        /// </summary>
        [Key]
        [Required]
        [Display(Name = "流转记录 ID")]
        [DisplayName("流转记录 ID")]
        [SugarColumn(ColumnDescription = "流转记录 ID", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        [Display(Name = "订单状态；3:拒绝；10：已撤销）")]
        [DisplayName("订单状态；3:拒绝；10：已撤销）")]
        [SugarColumn(ColumnDescription = "订单状态（0：待审核；1：审核中；2：已下单（通过）；3:拒绝；10：已撤销）", DefaultValue = "0")]
        public virtual int Status { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        [Display(Name = "订单状态")]
        [DisplayName("订单状态")]
        [SugarColumn(ColumnDescription = "订单状态英文名称", DefaultValue = "", Length = 64, IsOnlyIgnoreUpdate = true)]
        [MaxLength(64)]
        public virtual string StatusName { get; set; }

        /// <summary>
        /// 订单状态描述
        /// </summary>
        [Display(Name = "订单状态描述")]
        [DisplayName("订单状态描述")]
        [SugarColumn(ColumnDescription = "订单状态中文名称", DefaultValue = "", Length = 256, IsOnlyIgnoreUpdate = true)]
        [MaxLength(256)]
        public virtual string StatusDescription { get; set; }

        /// <summary>
        /// 订单状态语言键名
        /// </summary>
        [Display(Name = "订单状态语言键名")]
        [DisplayName("订单状态语言键名")]
        [SugarColumn(ColumnDescription = "订单状态语言键名", DefaultValue = "", Length = 128, IsOnlyIgnoreUpdate = true)]
        [MaxLength(128)]
        public virtual string StatusLanguage { get; set; }

        /// <summary>
        /// 流程结果
        /// </summary>
        [Display(Name = "流程结果")]
        [DisplayName("流程结果")]
        [SugarColumn(ColumnDescription = "流程结果", Length = 1024)]
        [MaxLength(1024)]
        public virtual string Result { get; set; }

        /// <summary>
        /// 意见/备注
        /// </summary>
        [Display(Name = "意见/备注")]
        [DisplayName("意见/备注")]
        [SugarColumn(ColumnDescription = "意见/备注", DefaultValue = "0", Length = 1024)]
        [MaxLength(1024)]
        public virtual string Notes { get; set; }

        /// <summary>
        /// 项目 ID
        /// </summary>
        [Display(Name = "项目 ID")]
        [DisplayName("项目 ID")]
        [SugarColumn(ColumnDescription = "项目 ID", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 流转对象类型
        /// </summary>
        [Display(Name = "流转对象类型")]
        [DisplayName("流转对象类型")]
        [SugarColumn(ColumnDescription = "流转对象类型", DefaultValue = "0")]
        public virtual SubjectType SubjectType { get; set; }

        /// <summary>
        /// 流转对象 ID
        /// </summary>
        [Display(Name = "流转对象 ID")]
        [DisplayName("流转对象 ID")]
        [SugarColumn(ColumnDescription = "流转对象 ID", DefaultValue = "0")]
        public virtual long SubjectId { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [Display(Name = "创建人")]
        [DisplayName("创建人")]
        [SugarColumn(ColumnDescription = "创建人", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
        public virtual long CreateBy { get; set; }

        /// <summary>
        /// 创建人姓名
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
        public virtual DateTime CreateTime { get; set; } = DateTime.Now;
    }
}
