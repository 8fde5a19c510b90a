using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using Furion.DatabaseAccessor;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// 供应商物料数据模型实体类
    /// </summary>
    [Serializable]
    [SqlSugar.SugarTable("ProviderMaterial", "供应商物料表")]
    [System.ComponentModel.DataAnnotations.Schema.Table("ProviderMaterial")]
    [RenneVik.Attributes.SysTableAttribute]
    [SqlSugar.SugarIndex("IX_{table}_UNIQUE", nameof(ProviderId), OrderByType.Asc, nameof(MaterialId), OrderByType.Asc, true)]
    [Description("供应商物料数据模型实体类")]
    [DisplayName("供应商物料数据模型实体类")]
    public partial class ProviderMaterial : IDataEntity, RenneVik.IBaseId, RenneVik.IEntity, IEntity<MasterDbContextLocator>, IPrivateEntity,RenneVik.ICreateBy,RenneVik.ICreateTime,RenneVik.IModifyBy,RenneVik.IModifyTime
    {
		#region Properties 

		/// <summary>
        /// 类型：long
        /// 供应商物料 ID
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnDescription = "供应商物料 ID" ,IsPrimaryKey = true)]
        [Key]
        [Required]
        [Display(Name = "供应商物料 ID")]
        [DisplayName("供应商物料 ID")]
        public virtual long Id { get; set; }

        /// <summary>
        /// 类型：long
        /// 供应商 ID
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnDescription = "供应商 ID" ,DefaultValue = "0")]
        [Display(Name = "供应商 ID")]
        [DisplayName("供应商 ID")]
        public virtual long ProviderId { get; set; }

        /// <summary>
        /// 类型：long
        /// 物料 ID
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnDescription = "物料 ID" ,DefaultValue = "0")]
        [Display(Name = "物料 ID")]
        [DisplayName("物料 ID")]
        public virtual long MaterialId { get; set; }

        /// <summary>
        /// 类型：string
        /// 样品图
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnDescription = "样品图" ,DefaultValue = "" ,Length = 1024)]
        [Display(Name = "样品图")]
        [DisplayName("样品图")]
        [MaxLength(1024)]
        public virtual string SampleImage { get; set; }

        /// <summary>
        /// 类型：long
        /// 创建人
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnDescription = "创建人" ,DefaultValue = "0" , IsOnlyIgnoreUpdate = true)]
        [Display(Name = "创建人")]
        [DisplayName("创建人")]
        public virtual long CreateBy { get; set; }

        /// <summary>
        /// 类型：long
        /// 修改人
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnDescription = "修改人" ,DefaultValue = "0")]
        [Display(Name = "修改人")]
        [DisplayName("修改人")]
        public virtual long ModifyBy { get; set; }

        /// <summary>
        /// 类型：DateTime
        /// 创建时间
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnDescription = "创建时间" ,DefaultValue = "1753-01-01 00:00:00" , IsOnlyIgnoreUpdate = true)]
        [Display(Name = "创建时间")]
        [DisplayName("创建时间")]
        public virtual DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 类型：DateTime
        /// 修改时间
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnDescription = "修改时间" ,DefaultValue = "1753-01-01 00:00:00")]
        [Display(Name = "修改时间")]
        [DisplayName("修改时间")]
        public virtual DateTime ModifyTime { get; set; } = DateTime.Now;
		#endregion
	}
}
