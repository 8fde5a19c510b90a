using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using Furion.DatabaseAccessor;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// 供应商数据模型实体类
    /// </summary>
    [Serializable]
    [SqlSugar.SugarTable("provider", "供应商表")]
    [System.ComponentModel.DataAnnotations.Schema.Table("provider")]
    [RenneVik.Attributes.SysTableAttribute]
    [Description("供应商数据模型实体类")]
    [DisplayName("供应商数据模型实体类")]
    public partial class Provider : IDataEntity, RenneVik.IBaseId, RenneVik.IEntity, IEntity<MasterDbContextLocator>, IPrivateEntity,RenneVik.IName,RenneVik.ICreateUserName,RenneVik.ICreateUserId,RenneVik.ICreateTime,RenneVik.IDelete,RenneVik.IProjectId
    {
		#region Properties 

		/// <summary>
        /// 类型：long
        /// id
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "id",ColumnDescription = "id" ,IsPrimaryKey = true)]
        [Key]
        [Required]
        [Display(Name = "id")]
        [DisplayName("id")]
        public virtual long Id { get; set; }

        /// <summary>
        /// 类型：string
        /// 名称
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "name",ColumnDescription = "名称" ,DefaultValue = "" ,Length = 300)]
        [Display(Name = "名称")]
        [DisplayName("名称")]
        [MaxLength(300)]
        public virtual string Name { get; set; }

        /// <summary>
        /// 类型：string
        /// 联系人
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "contract_person_name",ColumnDescription = "联系人" ,Length = 300)]
        [Display(Name = "联系人")]
        [DisplayName("联系人")]
        [MaxLength(300)]
        public virtual string ContractPersonName { get; set; }

        /// <summary>
        /// 类型：string
        /// 电话
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "phone",ColumnDescription = "电话" ,Length = 300)]
        [Display(Name = "电话")]
        [DisplayName("电话")]
        [MaxLength(300)]
        public virtual string Phone { get; set; }

        /// <summary>
        /// 类型：string
        /// 公司法人
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "legal_person_name",ColumnDescription = "公司法人" ,Length = 300)]
        [Display(Name = "公司法人")]
        [DisplayName("公司法人")]
        [MaxLength(300)]
        public virtual string LegalPersonName { get; set; }

        /// <summary>
        /// 类型：string
        /// 公司地址
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "address",ColumnDescription = "公司地址" ,Length = 300)]
        [Display(Name = "公司地址")]
        [DisplayName("公司地址")]
        [MaxLength(300)]
        public virtual string Address { get; set; }

        /// <summary>
        /// 类型：string
        /// 经营范围
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "scope",ColumnDescription = "经营范围" ,Length = 300)]
        [Display(Name = "经营范围")]
        [DisplayName("经营范围")]
        [MaxLength(300)]
        public virtual string Scope { get; set; }

        /// <summary>
        /// 类型：string
        /// BANK
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "bank",ColumnDescription = "BANK" ,Length = 300)]
        [Display(Name = "BANK")]
        [DisplayName("BANK")]
        [MaxLength(300)]
        public virtual string Bank { get; set; }

        /// <summary>
        /// 类型：string
        /// ACCOUNT NUMBER
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "account_number",ColumnDescription = "ACCOUNT NUMBER" ,Length = 300)]
        [Display(Name = "ACCOUNT NUMBER")]
        [DisplayName("ACCOUNT NUMBER")]
        [MaxLength(300)]
        public virtual string AccountNumber { get; set; }

        /// <summary>
        /// 类型：string
        /// 税号
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "tax_no",ColumnDescription = "税号" ,Length = 300)]
        [Display(Name = "税号")]
        [DisplayName("税号")]
        [MaxLength(300)]
        public virtual string TaxNo { get; set; }

        /// <summary>
        /// 类型：int
        /// 状态：0禁用；1启用
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "state",ColumnDescription = "状态：0禁用；1启用" ,DefaultValue = "1")]
        [Display(Name = "状态：0禁用；1启用")]
        [DisplayName("状态：0禁用；1启用")]
        public virtual int State { get; set; }

        /// <summary>
        /// 类型：string
        /// 备注
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "remark",ColumnDescription = "备注" ,Length = 300)]
        [Display(Name = "备注")]
        [DisplayName("备注")]
        [MaxLength(300)]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 类型：long
        /// 项目id
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "project_id",ColumnDescription = "项目id" ,DefaultValue = "0")]
        [Display(Name = "项目id")]
        [DisplayName("项目id")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 类型：int
        /// 是否删除，0否，1是
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "is_delete",ColumnDescription = "是否删除，0否，1是" ,DefaultValue = "0")]
        [Display(Name = "是否删除，0否，1是")]
        [DisplayName("是否删除，0否，1是")]
        public virtual int IsDelete { get; set; }

        /// <summary>
        /// 类型：string
        /// 操作人账号
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "create_user_id",ColumnDescription = "操作人账号" ,DefaultValue = "" ,Length = 60 , IsOnlyIgnoreUpdate = true)]
        [Display(Name = "操作人账号")]
        [DisplayName("操作人账号")]
        [MaxLength(60)]
        public virtual string CreateUserId { get; set; }

        /// <summary>
        /// 类型：string
        /// 操作人姓名
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "create_user_name",ColumnDescription = "操作人姓名" ,DefaultValue = "" ,Length = 150 , IsOnlyIgnoreUpdate = true)]
        [Display(Name = "操作人姓名")]
        [DisplayName("操作人姓名")]
        [MaxLength(150)]
        public virtual string CreateUserName { get; set; }

        /// <summary>
        /// 类型：DateTime
        /// 创建时间
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "create_time",ColumnDescription = "创建时间" ,DefaultValue = "1753-01-01 00:00:00" , IsOnlyIgnoreUpdate = true)]
        [Display(Name = "创建时间")]
        [DisplayName("创建时间")]
        public virtual DateTime CreateTime { get; set; } = DateTime.Now;
		#endregion
	}
}
