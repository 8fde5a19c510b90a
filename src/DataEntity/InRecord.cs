/*
 * Maps one stock-in line of the warehouse to the SqlSugar table in_record, with a matching Table
 * attribute and DataAnnotations metadata for other mappers and validators. Each row ties a
 * material, a project and an in-order together by plain long ids. Two Navigate properties let
 * SqlSugar load the MaterialNameList and InOrder rows those ids point to. Quantities, prices and
 * amounts are decimals declared with two decimal places in the column schema. The Create* columns
 * carry IsOnlyIgnoreUpdate, so SqlSugar writes them on insert and leaves them out of update
 * statements, while the Modify* columns are written on every update.
 */
using System;
using Furion.DatabaseAccessor;
using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// Id is the primary key but is not marked as an identity column, so the database does not
    /// generate it and the caller supplies it; its display name calls it the stock-in code. InDate,
    /// CreateTime and ModifyTime start as DateTime.Now when the object is built, so a new record
    /// carries the local construction time unless the caller overwrites it. The 1753-01-01
    /// DefaultValue applies only when the database fills the column. Material and Order are
    /// navigation members, not columns, and stay null unless loaded through SqlSugar's Includes or
    /// assigned. String columns from ApplyName onward have a SqlSugar Length but no MaxLength, so
    /// DataAnnotations validation does not bound them.
    /// </summary>
    [Serializable]
    [SugarTable("in_record", "入库记录表")]
    [Table("in_record")]
    [SysTable]
    [Description("入库记录数据模型实体类")]
    [DisplayName("入库记录数据模型实体类")]
    public class InRecord : RenneVik.IDataEntity, RenneVik.ICreateTime, RenneVik.ICreateUserId, RenneVik.ICreateUserName, RenneVik.IProjectId
    {
        /// <summary>
        /// 主键
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key, Required, Display(Name = "id，也即入库编码"), DisplayName("id，也即入库编码")]
        [SugarColumn(ColumnName = "id", ColumnDescription = "id，也即入库编码", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 申领记录id
        /// </summary>
        [Display(Name = "申领记录id"), DisplayName("申领记录id")]
        [SugarColumn(ColumnName = "apply_list_id", ColumnDescription = "申领记录id", DefaultValue = "0")]
        public virtual long? ApplyListId { get; set; }

        /// <summary>
        /// 采购深化批次id
        /// </summary>
        [Display(Name = "采购深化批次id"), DisplayName("采购深化批次id")]
        [SugarColumn(ColumnName = "purchase_batch_id", ColumnDescription = "采购深化批次id", DefaultValue = "0")]
        public virtual long? PurchaseBatchId { get; set; }

        /// <summary>
        /// 采购深化记录id
        /// </summary>
        [Display(Name = "采购深化记录id"), DisplayName("采购深化记录id")]
        [SugarColumn(ColumnName = "purchase_deepen_id", ColumnDescription = "采购深化记录id", DefaultValue = "0")]
        public virtual long? PurchaseDeepenId { get; set; }

        /// <summary>
        /// 项目id
        /// </summary>
        [Display(Name = "项目id"), DisplayName("项目id")]
        [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        [Display(Name = "批次号"), DisplayName("批次号")]
        [SugarColumn(ColumnName = "batch_no", ColumnDescription = "批次号", Length = 150)]
        [MaxLength(150)]
        public virtual string BatchNo { get; set; }

        /// <summary>
        /// 材料id
        /// </summary>
        [Display(Name = "材料id"), DisplayName("材料id")]
        [SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id", DefaultValue = "0")]
        public virtual long MaterialNameListId { get; set; }

        /// <summary>
        /// 入库数量
        /// </summary>
        [Display(Name = "入库数量"), DisplayName("入库数量")]
        [SugarColumn(ColumnName = "num", ColumnDescription = "入库数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal Num { get; set; }

        /// <summary>
        /// 结余
        /// </summary>
        [Display(Name = "结余"), DisplayName("结余")]
        [SugarColumn(ColumnName = "after_num", ColumnDescription = "结余", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal AfterNum { get; set; }

        /// <summary>
        /// 可退货数量
        /// </summary>
        [Display(Name = "可退货数量"), DisplayName("可退货数量")]
        [SugarColumn(ColumnName = "can_refund_num", ColumnDescription = "可退货数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal CanRefundNum { get; set; }

        /// <summary>
        /// 状态：1暂存状态，2挂单清点，3已成功入库
        /// </summary>
        [Display(Name = "状态：1暂存状态，2挂单清点，3已成功入库"), DisplayName("状态：1暂存状态，2挂单清点，3已成功入库")]
        [SugarColumn(ColumnName = "type", ColumnDescription = "状态：1暂存状态，2挂单清点，3已成功入库", DefaultValue = "1")]
        public virtual InRecordType Type { get; set; }

        /// <summary>
        /// 存放地/仓库号 入库数量
        /// </summary>
        [Display(Name = "存放地/仓库号 入库数量"), DisplayName("存放地/仓库号 入库数量")]
        [SugarColumn(ColumnName = "location_desc", ColumnDescription = "存放地/仓库号 入库数量", DefaultValue = "", Length = 65535)]
        [MaxLength(65535)]
        public virtual string LocationDesc { get; set; }

        /// <summary>
        /// 供应商id
        /// </summary>
        [Display(Name = "供应商id"), DisplayName("供应商id")]
        [SugarColumn(ColumnName = "provider_id", ColumnDescription = "供应商id", DefaultValue = "0")]
        public virtual long? ProviderId { get; set; }

        /// <summary>
        /// 路单号
        /// </summary>
        [Display(Name = "路单号"), DisplayName("路单号")]
        [SugarColumn(ColumnName = "no", ColumnDescription = "路单号", Length = 150)]
        [MaxLength(150)]
        public virtual string No { get; set; }

        /// <summary>
        /// 海运批号
        /// </summary>
        [Display(Name = "海运批号"), DisplayName("海运批号")]
        [SugarColumn(ColumnName = "sea_transportation_batch_no", ColumnDescription = "海运批号", Length = 150)]
        [MaxLength(150)]
        public virtual string SeaTransportationBatchNo { get; set; }

        /// <summary>
        /// 国内采购编码号
        /// </summary>
        [Display(Name = "国内采购编码号"), DisplayName("国内采购编码号")]
        [SugarColumn(ColumnName = "purchase_code", ColumnDescription = "国内采购编码号", Length = 150)]
        [MaxLength(150)]
        public virtual string PurchaseCode { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        [Display(Name = "车牌号"), DisplayName("车牌号")]
        [SugarColumn(ColumnName = "plate_no", ColumnDescription = "车牌号", Length = 150)]
        [MaxLength(150)]
        public virtual string PlateNo { get; set; }

        /// <summary>
        /// 采购单价
        /// </summary>
        [Display(Name = "采购单价"), DisplayName("采购单价")]
        [SugarColumn(ColumnName = "single_price", ColumnDescription = "采购单价", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal? SinglePrice { get; set; }

        /// <summary>
        /// 货物来源：1采购入库，2调拨入库
        /// </summary>
        [Display(Name = "货物来源：1采购入库，2调拨入库"), DisplayName("货物来源：1采购入库，2调拨入库")]
        [SugarColumn(ColumnName = "in_source", ColumnDescription = "货物来源：1采购入库，2调拨入库", DefaultValue = "0")]
        public virtual GoodsSource? InSource { get; set; }

        /// <summary>
        /// 打印次数，默认0
        /// </summary>
        [Display(Name = "打印次数，默认0"), DisplayName("打印次数，默认0")]
        [SugarColumn(ColumnName = "print_times", ColumnDescription = "打印次数，默认0", DefaultValue = "0")]
        public virtual int PrintTimes { get; set; }

        /// <summary>
        /// 类型:1正常出入库，2直入直出
        /// </summary>
        [Display(Name = "类型:1正常出入库，2直入直出"), DisplayName("类型:1正常出入库，2直入直出")]
        [SugarColumn(ColumnName = "op_type", ColumnDescription = "类型:1正常出入库，2直入直出", DefaultValue = "1")]
        public virtual OpType OpType { get; set; }

        /// <summary>
        /// 是否删除，0否，1是
        /// </summary>
        [Display(Name = "是否删除，0否，1是"), DisplayName("是否删除，0否，1是")]
        [SugarColumn(ColumnName = "is_delete", ColumnDescription = "是否删除，0否，1是", DefaultValue = "0")]
        public virtual int IsDelete { get; set; }

        /// <summary>
        /// 入库单 ID
        /// </summary>
        [Display(Name = "入库单 ID"), DisplayName("入库单 ID")]
        [SugarColumn(ColumnName = "order_id", ColumnDescription = "入库单 ID", DefaultValue = "0")]
        public virtual long OrderId { get; set; }

        /// <summary>
        /// 操作人账号
        /// </summary>
        [Display(Name = "操作人账号"), DisplayName("操作人账号")]
        [SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号", DefaultValue = "", Length = 60, IsOnlyIgnoreUpdate = true)]
        [MaxLength(60)]
        public virtual string CreateUserId { get; set; }

        /// <summary>
        /// 操作人姓名
        /// </summary>
        [Display(Name = "操作人姓名"), DisplayName("操作人姓名")]
        [SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "", Length = 150, IsOnlyIgnoreUpdate = true)]
        [MaxLength(150)]
        public virtual string CreateUserName { get; set; }

        /// <summary>
        /// 修改人账号
        /// </summary>
        [Display(Name = "修改人账号"), DisplayName("修改人账号")]
        [SugarColumn(ColumnName = "modify_user_id", ColumnDescription = "修改人账号", DefaultValue = "", Length = 60)]
        [MaxLength(60)]
        public virtual string ModifyUserId { get; set; }

        /// <summary>
        /// 修改人姓名
        /// </summary>
        [Display(Name = "修改人姓名"), DisplayName("修改人姓名")]
        [SugarColumn(ColumnName = "modify_user_name", ColumnDescription = "修改人姓名", DefaultValue = "", Length = 150)]
        [MaxLength(150)]
        public virtual string ModifyUserName { get; set; }

        /// <summary>
        /// 物料信息
        /// </summary>
        [Display(Name = "物料信息"), DisplayName("物料信息")]
        [Navigate(NavigateType.OneToOne, nameof(MaterialNameListId))]
        public virtual MaterialNameList Material { get; set; }

        /// <summary>
        /// 所属入库单对象实例
        /// </summary>
        [Display(Name = "所属入库单对象实例"), DisplayName("所属入库单对象实例")]
        [Navigate(NavigateType.OneToOne, nameof(OrderId))]
        public virtual InOrder Order { get; set; }

        /// <summary>
        /// 入库时间
        /// </summary>
        [Display(Name = "入库时间"), DisplayName("入库时间")]
        [SugarColumn(ColumnName = "in_date", ColumnDescription = "入库时间", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime InDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建时间
        /// </summary>
        [Display(Name = "创建时间"), DisplayName("创建时间")]
        [SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 修改时间
        /// </summary>
        [Display(Name = "修改时间"), DisplayName("修改时间")]
        [SugarColumn(ColumnName = "modify_time", ColumnDescription = "修改时间", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime ModifyTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 是否维修：0否，1是
        /// </summary>
        [SugarColumn(ColumnName = "is_repair", ColumnDescription = "是否维修：0否，1是", DefaultValue = "0")]
        public virtual int IsRepair { get; set; }

        /// <summary>
        /// 物料类型id
        /// </summary>
        [SugarColumn(ColumnName = "material_type_id", ColumnDescription = "物料类型id", DefaultValue = "0")]
        public virtual long MaterialTypeId { get; set; }

        /// <summary>
        /// 申请人姓名
        /// </summary>
        [SugarColumn(ColumnName = "apply_name", ColumnDescription = "申请人姓名", Length = 600)]
        public virtual string ApplyName { get; set; }

        /// <summary>
        /// 暂存标记：1暂存（待入库），0已入库
        /// </summary>
        [SugarColumn(ColumnName = "is_hold", ColumnDescription = "暂存标记：1暂存（待入库），0已入库", DefaultValue = "0")]
        public virtual int IsHold { get; set; }

        /// <summary>
        /// 供应商id（入库价值报表）
        /// </summary>
        [SugarColumn(ColumnName = "supplier_id", ColumnDescription = "供应商id（入库价值报表）", DefaultValue = "0")]
        public virtual long SupplierId { get; set; }

        /// <summary>
        /// 结算价
        /// </summary>
        [SugarColumn(ColumnName = "settlement_price", ColumnDescription = "结算价", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal SettlementPrice { get; set; }

        /// <summary>
        /// 不含税单价
        /// </summary>
        [SugarColumn(ColumnName = "price_no_tax", ColumnDescription = "不含税单价", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal PriceNoTax { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [SugarColumn(ColumnName = "total_money", ColumnDescription = "金额", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal TotalMoney { get; set; }

        /// <summary>
        /// 采购税率
        /// </summary>
        [SugarColumn(ColumnName = "in_tax_rate", ColumnDescription = "采购税率", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal InTaxRate { get; set; }

        /// <summary>
        /// 创建人id（数值）
        /// </summary>
        [SugarColumn(ColumnName = "created_user_id", ColumnDescription = "创建人id（数值）", DefaultValue = "0")]
        public virtual long CreatedUserId { get; set; }

        /// <summary>
        /// 创建部门id
        /// </summary>
        [SugarColumn(ColumnName = "created_dept_id", ColumnDescription = "创建部门id", DefaultValue = "0")]
        public virtual long CreatedDeptId { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        [SugarColumn(ColumnName = "order_no", ColumnDescription = "订单号", Length = 600)]
        public virtual string OrderNo { get; set; }

        /// <summary>
        /// 验收单号
        /// </summary>
        [SugarColumn(ColumnName = "check_no", ColumnDescription = "验收单号", Length = 600)]
        public virtual string CheckNo { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        [SugarColumn(ColumnName = "model", ColumnDescription = "规格型号", Length = 600)]
        public virtual string Model { get; set; }

        /// <summary>
        /// 规格型号id
        /// </summary>
        [SugarColumn(ColumnName = "model_id", ColumnDescription = "规格型号id", DefaultValue = "0")]
        public virtual long? ModelId { get; set; }

        /// <summary>
        /// 是否过期
        /// </summary>
        [SugarColumn(ColumnName = "is_expire", ColumnDescription = "是否过期", DefaultValue = "false")]
        public virtual bool? IsExpire { get; set; }

        /// <summary>
        /// 出库时间
        /// </summary>
        [SugarColumn(ColumnName = "out_date", ColumnDescription = "出库时间", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime? OutDate { get; set; }

        /// <summary>
        /// 含税成本单价
        /// </summary>
        [SugarColumn(ColumnName = "cost_tax_unit_price", ColumnDescription = "含税成本单价", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal? CostTaxUnitPrice { get; set; }

        /// <summary>
        /// 含税总金额
        /// </summary>
        [SugarColumn(ColumnName = "in_tax_total_money", ColumnDescription = "含税总金额", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal? InTaxTotalMoney { get; set; }
    }
}
