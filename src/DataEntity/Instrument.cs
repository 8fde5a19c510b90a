/*
 * Maps tool-and-instrument supply rows to the SqlSugar table Instrument, keyed by a
 * caller-supplied long Id and scoped by OwnerId and ProjectId. MaterialId links to a material row
 * by id, with no navigation member to load it. IsTakeBackOld marks a trade-in of the old item,
 * TakeCycle holds a period in months per its description, and IsEnable and IsUse are on/off flags.
 * Creator and modifier are stored as numeric ids in CreateBy and ModifyBy rather than as the
 * account and name strings InRecord uses.
 */
using System;
using Furion.DatabaseAccessor;
using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// Most SugarColumn attributes here give no ColumnName, so by SqlSugar's default the property
    /// name serves as the column name, for example OwnerId or TakeCycle; only MaterialId maps to
    /// the explicit column Material_id. CreateTime and ModifyTime have no initializer, so a new
    /// object holds DateTime.MinValue, 0001-01-01, until they are set; the 1753-01-01 default is
    /// used only when the database supplies the value. CreateBy and CreateTime are left out of
    /// updates by IsOnlyIgnoreUpdate. The bool flags declare "0", meaning false, as their database
    /// default.
    /// </summary>
    [Serializable]
    [SugarTable("Instrument", "工器具物资表")]
    [Table("Instrument")]
    [SysTable]
    [Description("工器具物资数据模型实体类")]
    [DisplayName("工器具物资数据模型实体类")]
    public class Instrument : RenneVik.IDataEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key, Required, Display(Name = "主键"), DisplayName("主键")]
        [SugarColumn(ColumnDescription = "主键", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 企业ID
        /// </summary>
        [Display(Name = "企业ID"), DisplayName("企业ID")]
        [SugarColumn(ColumnDescription = "企业ID", DefaultValue = "0")]
        public virtual long OwnerId { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        [Display(Name = "项目ID"), DisplayName("项目ID")]
        [SugarColumn(ColumnDescription = "项目ID", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        [Display(Name = "物料ID"), DisplayName("物料ID")]
        [SugarColumn(ColumnName = "Material_id", ColumnDescription = "物料ID", DefaultValue = "0")]
        public virtual long MaterialId { get; set; }

        /// <summary>
        /// 是否以旧换新
        /// </summary>
        [Display(Name = "是否以旧换新"), DisplayName("是否以旧换新")]
        [SugarColumn(ColumnDescription = "是否以旧换新", DefaultValue = "0")]
        public virtual bool IsTakeBackOld { get; set; }

        /// <summary>
        /// 领用周期，N个月
        /// </summary>
        [Display(Name = "领用周期，N个月"), DisplayName("领用周期，N个月")]
        [SugarColumn(ColumnDescription = "领用周期，N个月", DefaultValue = "0")]
        public virtual int TakeCycle { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Display(Name = "是否启用"), DisplayName("是否启用")]
        [SugarColumn(ColumnDescription = "是否启用", DefaultValue = "0")]
        public virtual bool IsEnable { get; set; }

        /// <summary>
        /// 是否使用
        /// </summary>
        [Display(Name = "是否使用"), DisplayName("是否使用")]
        [SugarColumn(ColumnDescription = "是否使用", DefaultValue = "0")]
        public virtual bool IsUse { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [Display(Name = "创建人"), DisplayName("创建人")]
        [SugarColumn(ColumnDescription = "创建人", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
        public virtual long CreateBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Display(Name = "创建时间"), DisplayName("创建时间")]
        [SugarColumn(ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateTime { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [Display(Name = "修改人"), DisplayName("修改人")]
        [SugarColumn(ColumnDescription = "修改人", DefaultValue = "0")]
        public virtual long ModifyBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [Display(Name = "修改时间"), DisplayName("修改时间")]
        [SugarColumn(ColumnDescription = "修改时间", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime ModifyTime { get; set; }
    }
}
