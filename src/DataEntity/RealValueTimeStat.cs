using Furion.DatabaseAccessor;
using SqlSugar;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// 实时库存统计数据模型实体类
    /// </summary>
    [Description("实时库存统计数据模型实体类")]
    [DisplayName("实时库存统计数据模型实体类")]
    [SugarTable("RealValueTimeStat", "实时库存统计表")]
    [Table("RealValueTimeStat")]
    [SysTable]
    [SugarIndex("IX_{table}_UNIQUE", nameof(ProjectId), OrderByType.Asc, nameof(Month), OrderByType.Asc, nameof(MaterialNameListId), OrderByType.Asc, true)]
    [Serializable]
    public class RealValueTimeStat : IDataEntity, IBaseId, IProjectId
    {
        /// <summary>
        /// 自增id
        /// </summary>
        [Key]
        [Required]
        [Display(Name = "自增id")]
        [DisplayName("自增id")]
        [SugarColumn(ColumnDescription = "自增id", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        [Display(Name = "项目ID")]
        [DisplayName("项目ID")]
        [SugarColumn(ColumnDescription = "项目ID", DefaultValue = "0")]
        public virtual long ProjectId { set; get; }

        /// <summary>
        /// 材料id（为0则总数量)
        /// </summary>
        [Display(Name = "材料id（为0则总数量)")]
        [DisplayName("材料id（为0则总数量)")]
        [SugarColumn(ColumnDescription = "材料id（为0则总数量)", DefaultValue = "0")]
        public virtual long MaterialNameListId { get; set; }

        /// <summary>
        /// 总库存价值
        /// </summary>
        [Display(Name = "总库存价值")]
        [DisplayName("总库存价值")]
        [SugarColumn(ColumnDescription = "总库存价值", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalValue { get; set; }

        /// <summary>
        /// 现有库存价值
        /// </summary>
        [Display(Name = "现有库存价值")]
        [DisplayName("现有库存价值")]
        [SugarColumn(ColumnDescription = "现有库存价值", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal CurrentTotalValue { get; set; }

        /// <summary>
        /// 入库价值
        /// </summary>
        [Display(Name = "入库价值")]
        [DisplayName("入库价值")]
        [SugarColumn(ColumnDescription = "入库价值", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal InventoryValue { get; set; }

        /// <summary>
        /// 出库价值
        /// </summary>
        [Display(Name = "出库价值")]
        [DisplayName("出库价值")]
        [SugarColumn(ColumnDescription = "出库价值", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal OutboundValue { get; set; }

        /// <summary>
        /// 废旧价值
        /// </summary>
        [Display(Name = "废旧价值")]
        [DisplayName("废旧价值")]
        [SugarColumn(ColumnDescription = "废旧价值", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal ScrapValue { get; set; }

        /// <summary>
        /// 统计月份
        /// </summary>
        [Display(Name = "统计月份")]
        [DisplayName("统计月份")]
        [SugarColumn(ColumnDescription = "统计月份", DefaultValue = "1753-01-01")]
        public virtual DateTime Month { get; set; }
    }
}
