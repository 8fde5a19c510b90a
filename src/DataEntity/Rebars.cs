using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Furion.DatabaseAccessor;
using SqlSugar;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// 钢筋物资数据模型实体类
    /// </summary>
    [Description("钢筋物资数据模型实体类")]
    [DisplayName("钢筋物资数据模型实体类")]
    [SugarTable("Rebars", "钢筋物资表")]
    [Table("Rebars")]
    [SysTable]
    [Serializable]
    public class Rebars : IDataEntity, IBaseId, ICreateBy, ICreateTime, IModifyBy, IModifyTime, IProjectId, IOwnerId
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Key]
        [Required]
        [Display(Name = "主键")]
        [DisplayName("主键")]
        [SugarColumn(ColumnDescription = "主键", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 企业ID
        /// </summary>
        [Display(Name = "企业ID")]
        [DisplayName("企业ID")]
        [SugarColumn(ColumnDescription = "企业ID", DefaultValue = "0")]
        public virtual long OwnerId { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        [Display(Name = "项目ID")]
        [DisplayName("项目ID")]
        [SugarColumn(ColumnDescription = "项目ID", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        [Display(Name = "物料ID")]
        [DisplayName("物料ID")]
        [SugarColumn(ColumnName = "Material_id", ColumnDescription = "物料ID", DefaultValue = "0")]
        public virtual long MaterialId { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Display(Name = "规格")]
        [DisplayName("规格")]
        [SugarColumn(ColumnDescription = "规格", DefaultValue = "", Length = 64)]
        [MaxLength(64)]
        public virtual string Specifications { get; set; }

        /// <summary>
        /// 单根长度
        /// </summary>
        [Display(Name = "单根长度")]
        [DisplayName("单根长度")]
        [SugarColumn(ColumnDescription = "单根长度（单位/m）", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal SingleLength { get; set; }

        /// <summary>
        /// 每米重量
        /// </summary>
        [Display(Name = "每米重量")]
        [DisplayName("每米重量")]
        [SugarColumn(ColumnDescription = "每米重量（单位kg/m）", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal RiceWeight { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Display(Name = "是否启用")]
        [DisplayName("是否启用")]
        [SugarColumn(ColumnDescription = "是否启用", DefaultValue = "0")]
        public virtual bool IsEnable { get; set; }

        /// <summary>
        /// 是否使用
        /// </summary>
        [Display(Name = "是否使用")]
        [DisplayName("是否使用")]
        [SugarColumn(ColumnDescription = "是否使用", DefaultValue = "0")]
        public virtual bool IsUse { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [Display(Name = "创建人")]
        [DisplayName("创建人")]
        [SugarColumn(ColumnDescription = "创建人", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
        public virtual long CreateBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Display(Name = "创建时间")]
        [DisplayName("创建时间")]
        [SugarColumn(ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateTime { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [Display(Name = "修改人")]
        [DisplayName("修改人")]
        [SugarColumn(ColumnDescription = "修改人", DefaultValue = "0")]
        public virtual long ModifyBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [Display(Name = "修改时间")]
        [DisplayName("修改时间")]
        [SugarColumn(ColumnDescription = "修改时间", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime ModifyTime { get; set; }
    }
}
