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

        /// <summary>
        /// 物料编码
        /// </summary>
        [SugarColumn(ColumnDescription = "物料编码", Length = 600)]
        public virtual string MaterialCode { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        [SugarColumn(ColumnDescription = "物料名称", Length = 600)]
        public virtual string MaterialName { get; set; }

        /// <summary>
        /// 字典id
        /// </summary>
        [SugarColumn(ColumnDescription = "字典id", DefaultValue = "0")]
        public virtual long DictDataId { get; set; }

        /// <summary>
        /// 字典
        /// </summary>
        [SugarColumn(ColumnDescription = "字典", Length = 600)]
        public virtual string DictData { get; set; }

        /// <summary>
        /// 入库金额
        /// </summary>
        [SugarColumn(ColumnDescription = "入库金额", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalAmountIn { get; set; }

        /// <summary>
        /// 入库价值
        /// </summary>
        [SugarColumn(ColumnDescription = "入库价值", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalValueIn { get; set; }

        /// <summary>
        /// 入库数量
        /// </summary>
        [SugarColumn(ColumnDescription = "入库数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalNumIn { get; set; }

        /// <summary>
        /// 入库重量
        /// </summary>
        [SugarColumn(ColumnDescription = "入库重量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalWeightIn { get; set; }

        /// <summary>
        /// 出库金额
        /// </summary>
        [SugarColumn(ColumnDescription = "出库金额", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalAmountOut { get; set; }

        /// <summary>
        /// 出库价值
        /// </summary>
        [SugarColumn(ColumnDescription = "出库价值", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalValueOut { get; set; }

        /// <summary>
        /// 出库数量
        /// </summary>
        [SugarColumn(ColumnDescription = "出库数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalNumOut { get; set; }

        /// <summary>
        /// 出库重量
        /// </summary>
        [SugarColumn(ColumnDescription = "出库重量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalWeightOut { get; set; }

        /// <summary>
        /// 报废金额
        /// </summary>
        [SugarColumn(ColumnDescription = "报废金额", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalAmountSalvage { get; set; }

        /// <summary>
        /// 报废价值
        /// </summary>
        [SugarColumn(ColumnDescription = "报废价值", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalValueSalvage { get; set; }

        /// <summary>
        /// 报废数量
        /// </summary>
        [SugarColumn(ColumnDescription = "报废数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalNumSalvage { get; set; }

        /// <summary>
        /// 报废重量
        /// </summary>
        [SugarColumn(ColumnDescription = "报废重量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalWeightSalvage { get; set; }

        /// <summary>
        /// 当前金额
        /// </summary>
        [SugarColumn(ColumnDescription = "当前金额", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal CurrentTotalAmount { get; set; }

        /// <summary>
        /// 当前数量
        /// </summary>
        [SugarColumn(ColumnDescription = "当前数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal CurrentTotalNum { get; set; }

        /// <summary>
        /// 黄色告警数量
        /// </summary>
        [SugarColumn(ColumnDescription = "黄色告警数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal? WarningNumYellow { get; set; }

        /// <summary>
        /// 红色告警数量
        /// </summary>
        [SugarColumn(ColumnDescription = "红色告警数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal? WarningNumRed { get; set; }
    }
}
