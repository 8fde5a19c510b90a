using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using Furion.DatabaseAccessor;
using RenneVik.Enums;
namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// 出库记录数据模型实体类
    /// </summary>
    [Serializable]
    [SqlSugar.SugarTable("out_record", "出库记录表")]
    [System.ComponentModel.DataAnnotations.Schema.Table("out_record")]
    [RenneVik.Attributes.SysTableAttribute]
    [Description("出库记录数据模型实体类")]
    [DisplayName("出库记录数据模型实体类")]
    public partial class OutRecord : IDataEntity, RenneVik.IBaseId, RenneVik.IEntity, IEntity<MasterDbContextLocator>, IPrivateEntity,RenneVik.ICreateUserName,RenneVik.ICreateUserId,RenneVik.ICreateTime,RenneVik.IDelete,RenneVik.IProjectId
    {
		#region Properties 

		/// <summary>
        /// 类型：long
        /// id，也即出库编码
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "id",ColumnDescription = "id，也即出库编码" ,IsPrimaryKey = true)]
        [Key]
        [Required]
        [Display(Name = "id，也即出库编码")]
        [DisplayName("id，也即出库编码")]
        public virtual long Id { get; set; }

        /// <summary>
        /// 类型：long
        /// 申领记录id
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "apply_list_id",ColumnDescription = "申领记录id" ,DefaultValue = "0")]
        [Display(Name = "申领记录id")]
        [DisplayName("申领记录id")]
        public virtual long? ApplyListId { get; set; }

        /// <summary>
        /// 类型：string
        /// 批次号
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "batch_no",ColumnDescription = "批次号" ,Length = 150)]
        [Display(Name = "批次号")]
        [DisplayName("批次号")]
        [MaxLength(150)]
        public virtual string BatchNo { get; set; }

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
        /// 材料id
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "material_name_list_id",ColumnDescription = "材料id" ,DefaultValue = "0")]
        [Display(Name = "材料id")]
        [DisplayName("材料id")]
        public virtual long MaterialNameListId { get; set; }

        /// <summary>
        /// 类型：decimal
        /// 出库数量
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "num",ColumnDescription = "出库数量" ,DefaultValue = "0", DecimalDigits=2)]
        [Display(Name = "出库数量")]
        [DisplayName("出库数量")]
        public virtual decimal Num { get; set; }

        /// <summary>
        /// 类型：decimal
        /// 已退库数量总和
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "total_back_num",ColumnDescription = "已退库数量总和" ,DefaultValue = "0")]
        [Display(Name = "已退库数量总和")]
        [DisplayName("已退库数量总和")]
        public virtual decimal TotalBackNum { get; set; }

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
        /// 类型：decimal?
        /// 单价
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "single_price",ColumnDescription = "单价" ,DefaultValue = "0", DecimalDigits=2)]
        [Display(Name = "单价")]
        [DisplayName("单价")]
        public virtual decimal? SinglePrice { get; set; }

        /// <summary>
        /// 类型：decimal
        /// 出库数量总价
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "total_price",ColumnDescription = "出库数量总价" ,DefaultValue = "0.00", DecimalDigits=2)]
        [Display(Name = "出库数量总价")]
        [DisplayName("出库数量总价")]
        public virtual decimal TotalPrice { get; set; }

        /// <summary>
        /// 类型：string
        /// 出库总价计算方式备注
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "total_price_calc_remark",ColumnDescription = "出库总价计算方式备注" ,Length = 3072)]
        [Display(Name = "出库总价计算方式备注")]
        [DisplayName("出库总价计算方式备注")]
        [MaxLength(3072)]
        public virtual string TotalPriceCalcRemark { get; set; }

        /// <summary>
        /// 类型：OutRecordType
        /// 状态：1暂存状态，2已成功出库
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "type",ColumnDescription = "状态：1暂存状态，2已成功出库" ,DefaultValue = "1")]
        [Display(Name = "状态：1暂存状态，2已成功出库")]
        [DisplayName("状态：1暂存状态，2已成功出库")]
        public virtual OutRecordType Type { get; set; }

        /// <summary>
        /// 类型：string
        /// 存放地/仓库号 出库数量
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "location_desc",ColumnDescription = "存放地/仓库号 出库数量" ,DefaultValue = "" ,Length = 65535)]
        [Display(Name = "存放地/仓库号 出库数量")]
        [DisplayName("存放地/仓库号 出库数量")]
        [MaxLength(65535)]
        public virtual string LocationDesc { get; set; }

        /// <summary>
        /// 类型：(OutTo)
        /// 货物去向：1本项目出库，2调拨出库
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "out_to",ColumnDescription = "货物去向：1本项目出库，2调拨出库" ,DefaultValue = "0")]
        [Display(Name = "货物去向：1本项目出库，2调拨出库")]
        [DisplayName("货物去向：1本项目出库，2调拨出库")]
        public virtual OutTo? OutTo { get; set; }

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
        /// 使用部位
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "use_by",ColumnDescription = "使用部位" ,Length = 600)]
        [Display(Name = "使用部位")]
        [DisplayName("使用部位")]
        [MaxLength(600)]
        public virtual string UseBy { get; set; }

        /// <summary>
        /// 类型：string
        /// 领用人id
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "take_user_id",ColumnDescription = "领用人id" ,DefaultValue = "" ,Length = 60)]
        [Display(Name = "领用人id")]
        [DisplayName("领用人id")]
        [MaxLength(60)]
        public virtual string TakeUserId { get; set; }

        /// <summary>
        /// 类型：string
        /// 领用人姓名
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "take_user_name",ColumnDescription = "领用人姓名" ,DefaultValue = "" ,Length = 150)]
        [Display(Name = "领用人姓名")]
        [DisplayName("领用人姓名")]
        [MaxLength(150)]
        public virtual string TakeUserName { get; set; }

        /// <summary>
        /// 类型：string
        /// 领用人所在班组id
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "take_user_team_id",ColumnDescription = "领用人所在班组id" ,Length = 60)]
        [Display(Name = "领用人所在班组id")]
        [DisplayName("领用人所在班组id")]
        [MaxLength(60)]
        public virtual string TakeUserTeamId { get; set; }

        /// <summary>
        /// 类型：string
        /// 领用人所在班组名称
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "take_user_team_name",ColumnDescription = "领用人所在班组名称" ,Length = 150)]
        [Display(Name = "领用人所在班组名称")]
        [DisplayName("领用人所在班组名称")]
        [MaxLength(150)]
        public virtual string TakeUserTeamName { get; set; }

        /// <summary>
        /// 类型：int
        /// 创建月份，格式yyyyMM
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "month",ColumnDescription = "创建月份，格式yyyyMM" ,DefaultValue = "0")]
        [Display(Name = "创建月份，格式yyyyMM")]
        [DisplayName("创建月份，格式yyyyMM")]
        public virtual int Month { get; set; }

        /// <summary>
        /// 类型：OpType
        /// 类型:1正常出入库，2直入直出
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "op_type",ColumnDescription = "类型:1正常出入库，2直入直出" ,DefaultValue = "1")]
        [Display(Name = "类型:1正常出入库，2直入直出")]
        [DisplayName("类型:1正常出入库，2直入直出")]
        public virtual OpType OpType { get; set; }

        /// <summary>
        /// 类型：decimal?
        /// 应退数量
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "should_back_num",ColumnDescription = "应退数量" ,DefaultValue = "0", DecimalDigits=2)]
        [Display(Name = "应退数量")]
        [DisplayName("应退数量")]
        public virtual decimal? ShouldBackNum { get; set; }

        /// <summary>
        /// 类型：decimal?
        /// 实退数量
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "actual_back_num",ColumnDescription = "实退数量" ,DefaultValue = "0", DecimalDigits=2)]
        [Display(Name = "实退数量")]
        [DisplayName("实退数量")]
        public virtual decimal? ActualBackNum { get; set; }

        /// <summary>
        /// 类型：decimal?
        /// 遗失数量
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "loss_num",ColumnDescription = "遗失数量" ,DefaultValue = "0", DecimalDigits=2)]
        [Display(Name = "遗失数量")]
        [DisplayName("遗失数量")]
        public virtual decimal? LossNum { get; set; }

        /// <summary>
        /// 类型：string
        /// 废旧物料存放地/仓库号
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "damage_location_desc",ColumnDescription = "废旧物料存放地/仓库号" ,Length = 65535)]
        [Display(Name = "废旧物料存放地/仓库号")]
        [DisplayName("废旧物料存放地/仓库号")]
        [MaxLength(65535)]
        public virtual string DamageLocationDesc { get; set; }

        /// <summary>
        /// 类型：string
        /// 废旧物料图片，多个之间用逗号隔开
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "damage_attachment",ColumnDescription = "废旧物料图片，多个之间用逗号隔开" ,Length = 600)]
        [Display(Name = "废旧物料图片，多个之间用逗号隔开")]
        [DisplayName("废旧物料图片，多个之间用逗号隔开")]
        [MaxLength(600)]
        public virtual string DamageAttachment { get; set; }

        /// <summary>
        /// 类型：decimal?
        /// 班组剩余总量
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "team_left_total_num",ColumnDescription = "班组剩余总量" ,DefaultValue = "0", DecimalDigits=2)]
        [Display(Name = "班组剩余总量")]
        [DisplayName("班组剩余总量")]
        public virtual decimal? TeamLeftTotalNum { get; set; }

        /// <summary>
        /// 类型：long
        /// 出库单 ID
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "order_id",ColumnDescription = "出库单 ID" ,DefaultValue = "0")]
        [Display(Name = "出库单 ID")]
        [DisplayName("出库单 ID")]
        public virtual long OrderId { get; set; }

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
        /// 物料信息
        /// </summary>
        [Navigate(NavigateType.OneToOne,nameof(MaterialNameListId))]
        [Display(Name = "物料信息")]
        [DisplayName("物料信息")]
        public virtual MaterialNameList Material { get; set; }

        /// <summary>
        /// 申领对象
        /// </summary>
        [Navigate(NavigateType.OneToOne,nameof(ApplyListId))]
        [Display(Name = "申领对象")]
        [DisplayName("申领对象")]
        public virtual ApplyList Apply { get; set; }

        /// <summary>
        /// 类型：DateTime?
        /// 出库时间
        /// 是否可空：√
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "out_time",ColumnDescription = "出库时间")]
        [Display(Name = "出库时间")]
        [DisplayName("出库时间")]
        public virtual DateTime? OutTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 类型：DateTime
        /// 创建时间
        /// 是否可空：
        /// </summary>
        [SqlSugar.SugarColumn(ColumnName = "create_time",ColumnDescription = "创建时间" ,DefaultValue = "1753-01-01 00:00:00" , IsOnlyIgnoreUpdate = true)]
        [Display(Name = "创建时间")]
        [DisplayName("创建时间")]
        public virtual DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 是否撤销
        /// </summary>
        [SugarColumn(ColumnName = "is_cancel", ColumnDescription = "是否撤销", DefaultValue = "false")]
        public virtual bool IsCancel { get; set; }

        /// <summary>
        /// 领用对象id
        /// </summary>
        [SugarColumn(ColumnName = "collect_id", ColumnDescription = "领用对象id", Length = 600)]
        public virtual string CollectId { get; set; }

        /// <summary>
        /// 领用对象名称
        /// </summary>
        [SugarColumn(ColumnName = "collect_name", ColumnDescription = "领用对象名称", Length = 600)]
        public virtual string CollectName { get; set; }

        /// <summary>
        /// 出库数量
        /// </summary>
        [SugarColumn(ColumnName = "out_num", ColumnDescription = "出库数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal OutNum { get; set; }

        /// <summary>
        /// 出库备注
        /// </summary>
        [SugarColumn(ColumnName = "out_remark", ColumnDescription = "出库备注", Length = 600)]
        public virtual string OutRemark { get; set; }

        /// <summary>
        /// 出库单号
        /// </summary>
        [SugarColumn(ColumnName = "order_no", ColumnDescription = "出库单号", Length = 600)]
        public virtual string OrderNo { get; set; }

        /// <summary>
        /// 物料类型id
        /// </summary>
        [SugarColumn(ColumnName = "material_type_id", ColumnDescription = "物料类型id", DefaultValue = "0")]
        public virtual long MaterialTypeId { get; set; }

        /// <summary>
        /// 物料类型名称
        /// </summary>
        [SugarColumn(ColumnName = "material_type_name", ColumnDescription = "物料类型名称", Length = 600)]
        public virtual string MaterialTypeName { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        [SugarColumn(ColumnName = "material_name", ColumnDescription = "物料名称", Length = 600)]
        public virtual string MaterialName { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        [SugarColumn(ColumnName = "material_name_list_code", ColumnDescription = "物料编码", Length = 600)]
        public virtual string MaterialNameListCode { get; set; }

        /// <summary>
        /// 物料规格
        /// </summary>
        [SugarColumn(ColumnName = "material_name_standard", ColumnDescription = "物料规格", Length = 600)]
        public virtual string MaterialNameStandard { get; set; }

        /// <summary>
        /// 物料型号
        /// </summary>
        [SugarColumn(ColumnName = "material_name_model", ColumnDescription = "物料型号", Length = 600)]
        public virtual string MaterialNameModel { get; set; }

        /// <summary>
        /// 申领类别id
        /// </summary>
        [SugarColumn(ColumnName = "apply_type_id", ColumnDescription = "申领类别id", DefaultValue = "0")]
        public virtual long ApplyTypeId { get; set; }

        /// <summary>
        /// 申领类别名称
        /// </summary>
        [SugarColumn(ColumnName = "apply_type_name", ColumnDescription = "申领类别名称", Length = 600)]
        public virtual string ApplyTypeName { get; set; }

        /// <summary>
        /// 接收人姓名
        /// </summary>
        [SugarColumn(ColumnName = "receive_user_name", ColumnDescription = "接收人姓名", Length = 600)]
        public virtual string ReceiveUserName { get; set; }

        /// <summary>
        /// 领用人工号
        /// </summary>
        [SugarColumn(ColumnName = "take_user_per_code", ColumnDescription = "领用人工号", Length = 600)]
        public virtual string TakeUserPerCode { get; set; }

        /// <summary>
        /// 存放位置显示文本
        /// </summary>
        [SugarColumn(ColumnName = "location_show_txt", ColumnDescription = "存放位置显示文本", Length = 600)]
        public virtual string LocationShowTxt { get; set; }

        /// <summary>
        /// 实验室id
        /// </summary>
        [SugarColumn(ColumnName = "laboratory_id", ColumnDescription = "实验室id", DefaultValue = "0")]
        public virtual long LaboratoryId { get; set; }

        /// <summary>
        /// 实验室申领对象id
        /// </summary>
        [SugarColumn(ColumnName = "laboratory_applied_objects_id", ColumnDescription = "实验室申领对象id", DefaultValue = "0")]
        public virtual long LaboratoryAppliedObjectsId { get; set; }

        /// <summary>
        /// 是否工具：0否，1是
        /// </summary>
        [SugarColumn(ColumnName = "is_tool", ColumnDescription = "是否工具：0否，1是", DefaultValue = "0")]
        public virtual int IsTool { get; set; }

        /// <summary>
        /// 是否已送还：0否，1是
        /// </summary>
        [SugarColumn(ColumnName = "is_send_in", ColumnDescription = "是否已送还：0否，1是", DefaultValue = "0")]
        public virtual int IsSendIn { get; set; }

        /// <summary>
        /// 首次出库时间
        /// </summary>
        [SugarColumn(ColumnName = "first_out_date", ColumnDescription = "首次出库时间", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime? FirstOutDate { get; set; }

        /// <summary>
        /// 是否样品箱：0否，1是
        /// </summary>
        [SugarColumn(ColumnName = "is_sample_box", ColumnDescription = "是否样品箱：0否，1是", DefaultValue = "0")]
        public virtual int IsSampleBox { get; set; }

        /// <summary>
        /// 出库操作人
        /// </summary>
        [SugarColumn(ColumnName = "out_operator", ColumnDescription = "出库操作人", Length = 600)]
        public virtual string OutOperator { get; set; }

        /// <summary>
        /// 使用次数
        /// </summary>
        [SugarColumn(ColumnName = "use_count", ColumnDescription = "使用次数", DefaultValue = "0")]
        public virtual int? UseCount { get; set; }

        /// <summary>
        /// 是否以旧换新：0否，1是
        /// </summary>
        [SugarColumn(ColumnName = "is_trade_in", ColumnDescription = "是否以旧换新：0否，1是", DefaultValue = "0")]
        public virtual int IsTradeIn { get; set; }

        /// <summary>
        /// 以旧换新的旧物是否已处理：0否，1是
        /// </summary>
        [SugarColumn(ColumnName = "is_trade_out", ColumnDescription = "以旧换新的旧物是否已处理：0否，1是", DefaultValue = "0")]
        public virtual int IsTradeOut { get; set; }

        /// <summary>
        /// 以旧换新的旧物入库记录id
        /// </summary>
        [SugarColumn(ColumnName = "change_old_instock_id", ColumnDescription = "以旧换新的旧物入库记录id", DefaultValue = "0")]
        public virtual long ChangeOldInstockId { get; set; }

        /// <summary>
        /// 以旧换新的旧物数量
        /// </summary>
        [SugarColumn(ColumnName = "change_old_num", ColumnDescription = "以旧换新的旧物数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal ChangeOldNum { get; set; }
		#endregion
	}
}
