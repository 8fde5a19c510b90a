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
    /// 实时库存汇总数据模型实体类
    /// </summary>
    [Description("实时库存汇总数据模型实体类")]
    [DisplayName("实时库存汇总数据模型实体类")]
    [SugarTable("real_time_summary", "实时库存汇总表")]
    [Table("real_time_summary")]
    [SysTable]
    [SugarIndex("IX_{table}_UNIQUE", nameof(ProjectId), OrderByType.Asc, nameof(MaterialNameListId), OrderByType.Asc, true)]
    [Serializable]
    public class RealTimeSummary : IDataEntity, IBaseId, IProjectId
    {
        /// <summary>
        /// 自增id
        /// </summary>
        [Key]
        [Display(Name = "自增id")]
        [DisplayName("自增id")]
        [SugarColumn(ColumnName = "id", ColumnDescription = "自增id", DefaultValue = "0", IsPrimaryKey = true, IsIdentity = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 项目id
        /// </summary>
        [Display(Name = "项目id")]
        [DisplayName("项目id")]
        [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
        public virtual long ProjectId { set; get; }

        /// <summary>
        /// 材料id
        /// </summary>
        [Display(Name = "材料id")]
        [DisplayName("材料id")]
        [SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id", DefaultValue = "0")]
        public virtual long MaterialNameListId { get; set; }

        /// <summary>
        /// 现库存数量
        /// </summary>
        [Display(Name = "现库存数量")]
        [DisplayName("现库存数量")]
        [SugarColumn(ColumnName = "num", ColumnDescription = "现库存数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal Num { get; set; }

        /// <summary>
        /// 锁定数量
        /// </summary>
        [Display(Name = "锁定数量")]
        [DisplayName("锁定数量")]
        [SugarColumn(ColumnName = "lock_num", ColumnDescription = "锁定数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal LockNum { get; set; }

        /// <summary>
        /// 可用数量
        /// </summary>
        [Display(Name = "可用数量")]
        [DisplayName("可用数量")]
        [SugarColumn(ColumnName = "available_num", ColumnDescription = "可用数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal AvailableNum { get; set; }

        /// <summary>
        /// 库存单价
        /// </summary>
        [Display(Name = "库存单价")]
        [DisplayName("库存单价")]
        [SugarColumn(ColumnName = "per_price", ColumnDescription = "库存单价", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal? PerPrice { get; set; }

        /// <summary>
        /// 现库存成本
        /// </summary>
        [Display(Name = "现库存成本")]
        [DisplayName("现库存成本")]
        [SugarColumn(ColumnName = "cost", ColumnDescription = "现库存成本", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal Cost { get; set; }

        /// <summary>
        /// 总库存成本
        /// </summary>
        [Display(Name = "总库存成本")]
        [DisplayName("总库存成本")]
        [SugarColumn(ColumnName = "total_cost", ColumnDescription = "总库存成本（仅入库操作该值增加）", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalCost { get; set; }

        /// <summary>
        /// 入库数量
        /// </summary>
        [Display(Name = "入库数量")]
        [DisplayName("入库数量")]
        [SugarColumn(ColumnName = "total_in_num", ColumnDescription = "入库数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalInNum { get; set; }

        /// <summary>
        /// 出库数量
        /// </summary>
        [Display(Name = "出库数量")]
        [DisplayName("出库数量")]
        [SugarColumn(ColumnName = "total_out_num", ColumnDescription = "出库数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalOutNum { get; set; }

        /// <summary>
        /// 总出库成本
        /// </summary>
        [Display(Name = "总出库成本")]
        [DisplayName("总出库成本")]
        [SugarColumn(ColumnName = "total_out_cost", ColumnDescription = "总出库成本（仅出库操作该值增加）", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalOutCost { get; set; }

        /// <summary>
        /// 借出数量
        /// </summary>
        [Display(Name = "借出数量")]
        [DisplayName("借出数量")]
        [SugarColumn(ColumnName = "total_borrow_num", ColumnDescription = "借出数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalBorrowNum { get; set; }

        /// <summary>
        /// 归还数量
        /// </summary>
        [Display(Name = "归还数量")]
        [DisplayName("归还数量")]
        [SugarColumn(ColumnName = "total_borrow_back_num", ColumnDescription = "归还数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalBorrowBackNum { get; set; }

        /// <summary>
        /// 退货数量
        /// </summary>
        [Display(Name = "退货数量")]
        [DisplayName("退货数量")]
        [SugarColumn(ColumnName = "total_refund_num", ColumnDescription = "退货数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalRefundNum { get; set; }

        /// <summary>
        /// 退库数量
        /// </summary>
        [Display(Name = "退库数量")]
        [DisplayName("退库数量")]
        [SugarColumn(ColumnName = "total_back_num", ColumnDescription = "退库数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalBackNum { get; set; }

        /// <summary>
        /// 盘亏
        /// </summary>
        [Display(Name = "盘亏")]
        [DisplayName("盘亏")]
        [SugarColumn(ColumnName = "check_lost_num", ColumnDescription = "盘亏", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal CheckLostNum { get; set; }

        /// <summary>
        /// 总盘亏成本
        /// </summary>
        [Display(Name = "总盘亏成本")]
        [DisplayName("总盘亏成本")]
        [SugarColumn(ColumnName = "total_lost_cost", ColumnDescription = "总盘亏成本（仅盘亏操作该值增加）", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalLostCost { get; set; }

        /// <summary>
        /// 盘盈
        /// </summary>
        [Display(Name = "盘盈")]
        [DisplayName("盘盈")]
        [SugarColumn(ColumnName = "check_win_num", ColumnDescription = "盘盈", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal CheckWinNum { get; set; }

        /// <summary>
        /// 总盘盈成本
        /// </summary>
        [Display(Name = "总盘盈成本")]
        [DisplayName("总盘盈成本")]
        [SugarColumn(ColumnName = "total_win_cost", ColumnDescription = "总盘盈成本（仅盘盈操作该值增加）", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalWinCost { get; set; }

        /// <summary>
        /// 废旧数量
        /// </summary>
        [Display(Name = "废旧数量")]
        [DisplayName("废旧数量")]
        [SugarColumn(ColumnName = "damage_num", ColumnDescription = "废旧数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal DamageNum { get; set; }

        /// <summary>
        /// 总废旧成本
        /// </summary>
        [Display(Name = "总废旧成本")]
        [DisplayName("总废旧成本")]
        [SugarColumn(ColumnName = "total_damage_cost", ColumnDescription = "总废旧成本（仅废旧操作该值增加）", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal TotalDamageCost { get; set; }

        /// <summary>
        /// 位置描述信息
        /// </summary>
        [Display(Name = "位置描述信息")]
        [DisplayName("位置描述信息")]
        [SugarColumn(ColumnName = "location_desc", ColumnDescription = "位置描述信息", Length = 65535)]
        [MaxLength(65535)]
        public virtual string LocationDesc { get; set; }

        /// <summary>
        /// 物资类别
        /// </summary>
        [SugarColumn(ColumnName = "type", ColumnDescription = "物资类别", DefaultValue = "0")]
        public virtual int Type { get; set; }

        /// <summary>
        /// 领用对象类型
        /// </summary>
        [SugarColumn(ColumnName = "taker_type", ColumnDescription = "领用对象类型", DefaultValue = "0")]
        public virtual int TakerType { get; set; }

        /// <summary>
        /// 领用对象id
        /// </summary>
        [SugarColumn(ColumnName = "taker_id", ColumnDescription = "领用对象id", Length = 600)]
        public virtual string TakerId { get; set; }
    }
}
