/*
 * Maps one return of goods against a stock-in record to the SqlSugar table in_record_refund.
 * InRecordId holds the id of the InRecord row the return draws from, and PurchaseDeepenId and
 * MaterialNameListId repeat links that the stock-in row also carries. No navigation property is
 * declared, so reading the related rows takes a separate query or join. Num and AfterNum are
 * decimals with two declared decimal places. The Create* columns are insert-only through
 * IsOnlyIgnoreUpdate, and unlike InRecord there are no Modify* columns, so the entity records only
 * who created the row and when.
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
    /// Id is an identity column, so the database assigns it on insert and the property is 0 on a
    /// newly built object; this differs from InRecord, whose key comes from the caller. The class
    /// has a ProjectId column but does not implement IProjectId, so code that handles entities
    /// through that interface cannot reach this one. CreateTime is set to DateTime.Now at
    /// construction, and the 1753-01-01 DefaultValue applies only when the database fills the
    /// column. DeptId and CreatedDeptId are separate columns, each defaulting to 0.
    /// </summary>
    [Serializable]
    [SugarTable("in_record_refund", "退货记录表")]
    [Table("in_record_refund")]
    [SysTable]
    [Description("退货记录数据模型实体类")]
    [DisplayName("退货记录数据模型实体类")]
    public class InRecordRefund : RenneVik.IDataEntity, RenneVik.ICreateTime, RenneVik.ICreateUserId, RenneVik.ICreateUserName
    {
        /// <summary>
        /// 自增id
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key, Display(Name = "自增id"), DisplayName("自增id")]
        [SugarColumn(ColumnName = "id", ColumnDescription = "自增id", DefaultValue = "0", IsPrimaryKey = true, IsIdentity = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 项目id
        /// </summary>
        [Display(Name = "项目id"), DisplayName("项目id")]
        [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 入库记录id
        /// </summary>
        [Display(Name = "入库记录id"), DisplayName("入库记录id")]
        [SugarColumn(ColumnName = "in_record_id", ColumnDescription = "入库记录id", DefaultValue = "0")]
        public virtual long InRecordId { get; set; }

        /// <summary>
        /// 采购深化记录id
        /// </summary>
        [Display(Name = "采购深化记录id"), DisplayName("采购深化记录id")]
        [SugarColumn(ColumnName = "purchase_deepen_id", ColumnDescription = "采购深化记录id", DefaultValue = "0")]
        public virtual long? PurchaseDeepenId { get; set; }

        /// <summary>
        /// 退货数量
        /// </summary>
        [Display(Name = "退货数量"), DisplayName("退货数量")]
        [SugarColumn(ColumnName = "num", ColumnDescription = "退货数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal Num { get; set; }

        /// <summary>
        /// 退货结余
        /// </summary>
        [Display(Name = "退货结余"), DisplayName("退货结余")]
        [SugarColumn(ColumnName = "after_num", ColumnDescription = "退货结余", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal AfterNum { get; set; }

        /// <summary>
        /// 存放地/仓库号 退货数量
        /// </summary>
        [Display(Name = "存放地/仓库号 退货数量"), DisplayName("存放地/仓库号 退货数量")]
        [SugarColumn(ColumnName = "location_desc", ColumnDescription = "存放地/仓库号 退货数量", DefaultValue = "", Length = 65535)]
        [MaxLength(65535)]
        public virtual string LocationDesc { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Display(Name = "备注"), DisplayName("备注")]
        [SugarColumn(ColumnName = "remark", ColumnDescription = "备注", Length = 600)]
        [MaxLength(600)]
        public virtual string Remark { get; set; }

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
        /// 创建时间
        /// </summary>
        [Display(Name = "创建时间"), DisplayName("创建时间")]
        [SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 材料id
        /// </summary>
        [SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id", DefaultValue = "0")]
        public virtual long MaterialNameListId { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        [SugarColumn(ColumnName = "dept_id", ColumnDescription = "部门id", DefaultValue = "0")]
        public virtual long DeptId { get; set; }

        /// <summary>
        /// 创建部门id
        /// </summary>
        [SugarColumn(ColumnName = "created_dept_id", ColumnDescription = "创建部门id", DefaultValue = "0")]
        public virtual long CreatedDeptId { get; set; }

        /// <summary>
        /// 创建人id（数值）
        /// </summary>
        [SugarColumn(ColumnName = "created_user_id", ColumnDescription = "创建人id（数值）", DefaultValue = "0")]
        public virtual long CreatedUserId { get; set; }
    }
}
