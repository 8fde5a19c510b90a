using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using Furion.DatabaseAccessor;

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// 退库记录数据模型实体类
    /// </summary>
    [Serializable]
    [SqlSugar.SugarTable("out_record_back", "退库记录表")]
    [System.ComponentModel.DataAnnotations.Schema.Table("out_record_back")]
    [RenneVik.Attributes.SysTableAttribute]
    [Description("退库记录数据模型实体类")]
    [DisplayName("退库记录数据模型实体类")]
    public partial class OutRecordBack : IDataEntity, RenneVik.IBaseId, RenneVik.IEntity, IEntity<MasterDbContextLocator>, IPrivateEntity,RenneVik.ICreateUserName,RenneVik.ICreateUserId,RenneVik.ICreateTime,RenneVik.IProjectId
    {
		#region Properties 

		/// <summary>
        /// 类型：long
        /// 自增id
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "id",ColumnDescription = "自增id" ,DefaultValue = "0" , IsPrimaryKey = true, IsIdentity=true)]
        [Key]
        [Display(Name = "自增id")]
        [DisplayName("自增id")]
        public virtual long Id { get; set; }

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
        /// 类型：long
        /// 出库记录id
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "out_record_id",ColumnDescription = "出库记录id" ,DefaultValue = "0")]
        [Display(Name = "出库记录id")]
        [DisplayName("出库记录id")]
        public virtual long OutRecordId { get; set; }

        /// <summary>
        /// 类型：decimal
        /// 退库数量
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "num",ColumnDescription = "退库数量" ,DefaultValue = "0", DecimalDigits=2)]
        [Display(Name = "退库数量")]
        [DisplayName("退库数量")]
        public virtual decimal Num { get; set; }

        /// <summary>
        /// 类型：decimal
        /// 结余
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "after_num",ColumnDescription = "结余" ,DefaultValue = "0", DecimalDigits=2)]
        [Display(Name = "结余")]
        [DisplayName("结余")]
        public virtual decimal AfterNum { get; set; }

        /// <summary>
        /// 类型：string
        /// 存放地/仓库号 退库数量
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "location_desc",ColumnDescription = "存放地/仓库号 退库数量" ,DefaultValue = "" ,Length = 65535)]
        [Display(Name = "存放地/仓库号 退库数量")]
        [DisplayName("存放地/仓库号 退库数量")]
        [MaxLength(65535)]
        public virtual string LocationDesc { get; set; }

        /// <summary>
        /// 类型：string
        /// 退库人Id
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "back_user_id",ColumnDescription = "退库人Id" ,DefaultValue = "" ,Length = 60)]
        [Display(Name = "退库人Id")]
        [DisplayName("退库人Id")]
        [MaxLength(60)]
        public virtual string BackUserId { get; set; }

        /// <summary>
        /// 类型：string
        /// 退库人姓名
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "back_user_name",ColumnDescription = "退库人姓名" ,DefaultValue = "" ,Length = 150)]
        [Display(Name = "退库人姓名")]
        [DisplayName("退库人姓名")]
        [MaxLength(150)]
        public virtual string BackUserName { get; set; }

        /// <summary>
        /// 类型：string
        /// 备注
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "remark",ColumnDescription = "备注" ,Length = 600)]
        [Display(Name = "备注")]
        [DisplayName("备注")]
        [MaxLength(600)]
        public virtual string Remark { get; set; }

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
