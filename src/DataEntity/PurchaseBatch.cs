using Furion.DatabaseAccessor;
using SqlSugar;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购深化合并为采购批次数据模型实体类
/// </summary>
[Description("采购深化合并为采购批次数据模型实体类")]
[DisplayName("采购深化合并为采购批次数据模型实体类")]
[SugarTable("purchase_batch", "采购深化合并为采购批次表")]
[Table("purchase_batch")]
[SysTable]
[Serializable]
public class PurchaseBatch : IDataEntity, IBaseId, ICreateUserName,
    ICreateUserId, ICreateTime, IProjectId
{
    #region 表字段
    /// <summary>
    ///id
    /// </summary>
    [Key]
    [Required]
    [DisplayName("id")]
    [Display(Name = "id")]
    [SqlSugar.SugarColumn(ColumnName = "id", ColumnDescription = "id",IsPrimaryKey = true )]
    public virtual long Id { get; set; }
    /// <summary>
    ///项目id
    /// </summary>
    [DisplayName("项目id")]
    [Display(Name = "项目id")]
    [SqlSugar.SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0" )]
    public virtual long ProjectId { get; set; }
    /// <summary>
    ///原始记录id（从哪条记录重新发起的）
    /// </summary>
    [DisplayName("原始记录id")]
    [Display(Name = "原始记录id")]
    [SqlSugar.SugarColumn(ColumnName = "from_id", ColumnDescription = "原始记录id（从哪条记录重新发起的）", DefaultValue = "0" )]
    public virtual long? FromId { get; set; }
    /// <summary>
    ///采购批次
    /// </summary>
    [DisplayName("采购批次")]
    [Display(Name = "采购批次")]
    [SqlSugar.SugarColumn(ColumnName = "batch_no", ColumnDescription = "采购批次", Length = 300 )]
    [MaxLength(300)]
    public virtual string BatchNo { get; set; }
    /// <summary>
    ///货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采
    /// </summary>
    [DisplayName("货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采")]
    [Display(Name = "货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采")]
    [SqlSugar.SugarColumn(ColumnName = "in_source", ColumnDescription = "货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采", DefaultValue = "4" )]
    public virtual Enums.GoodsSource InSource { get; set; }
    /// <summary>
    ///所属经理部
    /// </summary>
    [DisplayName("所属经理部")]
    [Display(Name = "所属经理部")]
    [SqlSugar.SugarColumn(ColumnName = "belong_department", ColumnDescription = "所属经理部", Length = 600 )]
    [MaxLength(600)]
    public virtual string BelongDepartment { get; set; }
    /// <summary>
    ///所属项目队
    /// </summary>
    [DisplayName("所属项目队")]
    [Display(Name = "所属项目队")]
    [SqlSugar.SugarColumn(ColumnName = "belong_team", ColumnDescription = "所属项目队", Length = 600 )]
    [MaxLength(600)]
    public virtual string BelongTeam { get; set; }
    /// <summary>
    ///中方联系人
    /// </summary>
    [DisplayName("中方联系人")]
    [Display(Name = "中方联系人")]
    [SqlSugar.SugarColumn(ColumnName = "china_person_name", ColumnDescription = "中方联系人", Length = 600 )]
    [MaxLength(600)]
    public virtual string ChinaPersonName { get; set; }
    /// <summary>
    ///所属项目
    /// </summary>
    [DisplayName("所属项目")]
    [Display(Name = "所属项目")]
    [SqlSugar.SugarColumn(ColumnName = "belong_project_name", ColumnDescription = "所属项目", Length = 600 )]
    [MaxLength(600)]
    public virtual string BelongProjectName { get; set; }
    /// <summary>
    ///施工点英文地址
    /// </summary>
    [DisplayName("施工点英文地址")]
    [Display(Name = "施工点英文地址")]
    [SqlSugar.SugarColumn(ColumnName = "english_addr", ColumnDescription = "施工点英文地址", Length = 600 )]
    [MaxLength(600)]
    public virtual string EnglishAddr { get; set; }
    /// <summary>
    ///中方联系人手机
    /// </summary>
    [DisplayName("中方联系人手机")]
    [Display(Name = "中方联系人手机")]
    [SqlSugar.SugarColumn(ColumnName = "china_person_mobile", ColumnDescription = "中方联系人手机", Length = 600 )]
    [MaxLength(600)]
    public virtual string ChinaPersonMobile { get; set; }
    /// <summary>
    ///当地库管姓名
    /// </summary>
    [DisplayName("当地库管姓名")]
    [Display(Name = "当地库管姓名")]
    [SqlSugar.SugarColumn(ColumnName = "local_warehouse_admin_name", ColumnDescription = "当地库管姓名", Length = 600 )]
    [MaxLength(600)]
    public virtual string LocalWarehouseAdminName { get; set; }
    /// <summary>
    ///表格编号
    /// </summary>
    [DisplayName("表格编号")]
    [Display(Name = "表格编号")]
    [SqlSugar.SugarColumn(ColumnName = "no", ColumnDescription = "表格编号", Length = 600 )]
    [MaxLength(600)]
    public virtual string No { get; set; }
    /// <summary>
    ///版本
    /// </summary>
    [DisplayName("版本")]
    [Display(Name = "版本")]
    [SqlSugar.SugarColumn(ColumnName = "version", ColumnDescription = "版本", Length = 600 )]
    [MaxLength(600)]
    public virtual string Version { get; set; }
    /// <summary>
    ///完工比例
    /// </summary>
    [DisplayName("完工比例")]
    [Display(Name = "完工比例")]
    [SqlSugar.SugarColumn(ColumnName = "finish_percent", ColumnDescription = "完工比例", Length = 600 )]
    [MaxLength(600)]
    public virtual string FinishPercent { get; set; }
    /// <summary>
    ///当地库管手机
    /// </summary>
    [DisplayName("当地库管手机")]
    [Display(Name = "当地库管手机")]
    [SqlSugar.SugarColumn(ColumnName = "local_warehouse_admin_mobile", ColumnDescription = "当地库管手机", Length = 600 )]
    [MaxLength(600)]
    public virtual string LocalWarehouseAdminMobile { get; set; }
    /// <summary>
    ///预估总价
    /// </summary>
    [DisplayName("预估总价")]
    [Display(Name = "预估总价")]
    [SqlSugar.SugarColumn(ColumnName = "estimated_total_price", ColumnDescription = "预估总价", DefaultValue = "0", DecimalDigits = 2 )]
    public virtual decimal? EstimatedTotalPrice { get; set; }
    /// <summary>
    ///物料种类数目
    /// </summary>
    [DisplayName("物料种类数目")]
    [Display(Name = "物料种类数目")]
    [SqlSugar.SugarColumn(ColumnName = "material_total_num", ColumnDescription = "物料种类数目", DefaultValue = "0" )]
    public virtual int MaterialTotalNum { get; set; }
    /// <summary>
    ///全部合格数
    /// </summary>
    [DisplayName("全部合格数")]
    [Display(Name = "全部合格数")]
    [SqlSugar.SugarColumn(ColumnName = "all_pass_num", ColumnDescription = "全部合格数", DefaultValue = "0.00", DecimalDigits = 2 )]
    public virtual decimal AllPassNum { get; set; }
    /// <summary>
    ///部分合格数
    /// </summary>
    [DisplayName("部分合格数")]
    [Display(Name = "部分合格数")]
    [SqlSugar.SugarColumn(ColumnName = "part_pass_num", ColumnDescription = "部分合格数", DefaultValue = "0.00", DecimalDigits = 2 )]
    public virtual decimal PartPassNum { get; set; }
    /// <summary>
    ///总数目
    /// </summary>
    [DisplayName("总数目")]
    [Display(Name = "总数目")]
    [SqlSugar.SugarColumn(ColumnName = "total_num", ColumnDescription = "总数目", DefaultValue = "0.00", DecimalDigits = 2 )]
    public virtual decimal TotalNum { get; set; }
    /// <summary>
    ///拒收数
    /// </summary>
    [DisplayName("拒收数")]
    [Display(Name = "拒收数")]
    [SqlSugar.SugarColumn(ColumnName = "rejected_num", ColumnDescription = "拒收数", DefaultValue = "0.00", DecimalDigits = 2 )]
    public virtual decimal? RejectedNum { get; set; }
    /// <summary>
    ///已验收数目总和
    /// </summary>
    [DisplayName("已验收数目总和")]
    [Display(Name = "已验收数目总和")]
    [SqlSugar.SugarColumn(ColumnName = "checkin_total_num", ColumnDescription = "已验收数目总和", DefaultValue = "0.00", DecimalDigits = 2 )]
    public virtual decimal CheckinTotalNum { get; set; }
    /// <summary>
    ///已验收数目总和
    /// </summary>
    [DisplayName("已验收数目总和")]
    [Display(Name = "已验收数目总和")]
    [SqlSugar.SugarColumn(ColumnName = "in_total_num", ColumnDescription = "已验收数目总和", DefaultValue = "0.00", DecimalDigits = 2 )]
    public virtual decimal InTotalNum { get; set; }
    /// <summary>
    ///退货数目
    /// </summary>
    [DisplayName("退货数目")]
    [Display(Name = "退货数目")]
    [SqlSugar.SugarColumn(ColumnName = "refund_num", ColumnDescription = "退货数目", DefaultValue = "0.00", DecimalDigits = 2 )]
    public virtual decimal RefundNum { get; set; }
    /// <summary>
    ///补货数目
    /// </summary>
    [DisplayName("补货数目")]
    [Display(Name = "补货数目")]
    [SqlSugar.SugarColumn(ColumnName = "replenish_num", ColumnDescription = "补货数目", DefaultValue = "0.00", DecimalDigits = 2 )]
    public virtual decimal ReplenishNum { get; set; }
    /// <summary>
    ///当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领
    /// </summary>
    [DisplayName("当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领")]
    [Display(Name = "当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领")]
    [SqlSugar.SugarColumn(ColumnName = "purchase_state", ColumnDescription = "当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领", DefaultValue = "0" )]
    public virtual Enums.PurchasePlanStatus PurchaseState { get; set; }
    /// <summary>
    ///审核天数
    /// </summary>
    [DisplayName("审核天数")]
    [Display(Name = "审核天数")]
    [SqlSugar.SugarColumn(ColumnName = "audit_days", ColumnDescription = "审核天数", DefaultValue = "0" )]
    public virtual int AuditDays { get; set; }
    /// <summary>
    ///第1个审核人id
    /// </summary>
    [DisplayName("第1个审核人id")]
    [Display(Name = "第1个审核人id")]
    [SqlSugar.SugarColumn(ColumnName = "audit1_user_id", ColumnDescription = "第1个审核人id", Length = 60 )]
    [MaxLength(60)]
    public virtual string Audit1UserId { get; set; }
    /// <summary>
    ///第1个审核人姓名
    /// </summary>
    [DisplayName("第1个审核人姓名")]
    [Display(Name = "第1个审核人姓名")]
    [SqlSugar.SugarColumn(ColumnName = "audit1_user_name", ColumnDescription = "第1个审核人姓名", Length = 60 )]
    [MaxLength(60)]
    public virtual string Audit1UserName { get; set; }
    /// <summary>
    ///第1个审核人结果:1通过;2拒绝
    /// </summary>
    [DisplayName("第1个审核人结果:1通过;2拒绝")]
    [Display(Name = "第1个审核人结果:1通过;2拒绝")]
    [SqlSugar.SugarColumn(ColumnName = "audit1_result", ColumnDescription = "第1个审核人结果:1通过;2拒绝", DefaultValue = "0" )]
    public virtual int? Audit1Result { get; set; }
    /// <summary>
    ///第1个审核人意见
    /// </summary>
    [DisplayName("第1个审核人意见")]
    [Display(Name = "第1个审核人意见")]
    [SqlSugar.SugarColumn(ColumnName = "audit1_remark", ColumnDescription = "第1个审核人意见", Length = 765 )]
    [MaxLength(765)]
    public virtual string Audit1Remark { get; set; }
    /// <summary>
    ///第1个审核人签名
    /// </summary>
    [DisplayName("第1个审核人签名")]
    [Display(Name = "第1个审核人签名")]
    [SqlSugar.SugarColumn(ColumnName = "audit1_sign", ColumnDescription = "第1个审核人签名", Length = 765 )]
    [MaxLength(765)]
    public virtual string Audit1Sign { get; set; }
    /// <summary>
    ///第2个审核人id
    /// </summary>
    [DisplayName("第2个审核人id")]
    [Display(Name = "第2个审核人id")]
    [SqlSugar.SugarColumn(ColumnName = "audit2_user_id", ColumnDescription = "第2个审核人id", Length = 60 )]
    [MaxLength(60)]
    public virtual string Audit2UserId { get; set; }
    /// <summary>
    ///第2个审核人姓名
    /// </summary>
    [DisplayName("第2个审核人姓名")]
    [Display(Name = "第2个审核人姓名")]
    [SqlSugar.SugarColumn(ColumnName = "audit2_user_name", ColumnDescription = "第2个审核人姓名", Length = 60 )]
    [MaxLength(60)]
    public virtual string Audit2UserName { get; set; }
    /// <summary>
    ///第2个审核人结果:1通过;2拒绝
    /// </summary>
    [DisplayName("第2个审核人结果:1通过;2拒绝")]
    [Display(Name = "第2个审核人结果:1通过;2拒绝")]
    [SqlSugar.SugarColumn(ColumnName = "audit2_result", ColumnDescription = "第2个审核人结果:1通过;2拒绝", DefaultValue = "0" )]
    public virtual int? Audit2Result { get; set; }
    /// <summary>
    ///第2个审核人意见
    /// </summary>
    [DisplayName("第2个审核人意见")]
    [Display(Name = "第2个审核人意见")]
    [SqlSugar.SugarColumn(ColumnName = "audit2_remark", ColumnDescription = "第2个审核人意见", Length = 765 )]
    [MaxLength(765)]
    public virtual string Audit2Remark { get; set; }
    /// <summary>
    ///第2个审核人签名
    /// </summary>
    [DisplayName("第2个审核人签名")]
    [Display(Name = "第2个审核人签名")]
    [SqlSugar.SugarColumn(ColumnName = "audit2_sign", ColumnDescription = "第2个审核人签名", Length = 765 )]
    [MaxLength(765)]
    public virtual string Audit2Sign { get; set; }
    /// <summary>
    ///第3个审核人id
    /// </summary>
    [DisplayName("第3个审核人id")]
    [Display(Name = "第3个审核人id")]
    [SqlSugar.SugarColumn(ColumnName = "audit3_user_id", ColumnDescription = "第3个审核人id", Length = 60 )]
    [MaxLength(60)]
    public virtual string Audit3UserId { get; set; }
    /// <summary>
    ///第3个审核人姓名
    /// </summary>
    [DisplayName("第3个审核人姓名")]
    [Display(Name = "第3个审核人姓名")]
    [SqlSugar.SugarColumn(ColumnName = "audit3_user_name", ColumnDescription = "第3个审核人姓名", Length = 60 )]
    [MaxLength(60)]
    public virtual string Audit3UserName { get; set; }
    /// <summary>
    ///第3个审核人结果:1通过;2拒绝
    /// </summary>
    [DisplayName("第3个审核人结果:1通过;2拒绝")]
    [Display(Name = "第3个审核人结果:1通过;2拒绝")]
    [SqlSugar.SugarColumn(ColumnName = "audit3_result", ColumnDescription = "第3个审核人结果:1通过;2拒绝", DefaultValue = "0" )]
    public virtual int? Audit3Result { get; set; }
    /// <summary>
    ///第3个审核人意见
    /// </summary>
    [DisplayName("第3个审核人意见")]
    [Display(Name = "第3个审核人意见")]
    [SqlSugar.SugarColumn(ColumnName = "audit3_remark", ColumnDescription = "第3个审核人意见", Length = 765 )]
    [MaxLength(765)]
    public virtual string Audit3Remark { get; set; }
    /// <summary>
    ///第3个审核人签名
    /// </summary>
    [DisplayName("第3个审核人签名")]
    [Display(Name = "第3个审核人签名")]
    [SqlSugar.SugarColumn(ColumnName = "audit3_sign", ColumnDescription = "第3个审核人签名", Length = 765 )]
    [MaxLength(765)]
    public virtual string Audit3Sign { get; set; }
    /// <summary>
    ///第4个审核人id
    /// </summary>
    [DisplayName("第4个审核人id")]
    [Display(Name = "第4个审核人id")]
    [SqlSugar.SugarColumn(ColumnName = "audit4_user_id", ColumnDescription = "第4个审核人id", Length = 60 )]
    [MaxLength(60)]
    public virtual string Audit4UserId { get; set; }
    /// <summary>
    ///第4个审核人姓名
    /// </summary>
    [DisplayName("第4个审核人姓名")]
    [Display(Name = "第4个审核人姓名")]
    [SqlSugar.SugarColumn(ColumnName = "audit4_user_name", ColumnDescription = "第4个审核人姓名", Length = 60 )]
    [MaxLength(60)]
    public virtual string Audit4UserName { get; set; }
    /// <summary>
    ///第4个审核人结果:1通过;2拒绝
    /// </summary>
    [DisplayName("第4个审核人结果:1通过;2拒绝")]
    [Display(Name = "第4个审核人结果:1通过;2拒绝")]
    [SqlSugar.SugarColumn(ColumnName = "audit4_result", ColumnDescription = "第4个审核人结果:1通过;2拒绝", DefaultValue = "0" )]
    public virtual int? Audit4Result { get; set; }
    /// <summary>
    ///第4个审核人意见
    /// </summary>
    [DisplayName("第4个审核人意见")]
    [Display(Name = "第4个审核人意见")]
    [SqlSugar.SugarColumn(ColumnName = "audit4_remark", ColumnDescription = "第4个审核人意见", Length = 765 )]
    [MaxLength(765)]
    public virtual string Audit4Remark { get; set; }
    /// <summary>
    ///第4个审核人签名
    /// </summary>
    [DisplayName("第4个审核人签名")]
    [Display(Name = "第4个审核人签名")]
    [SqlSugar.SugarColumn(ColumnName = "audit4_sign", ColumnDescription = "第4个审核人签名", Length = 765 )]
    [MaxLength(765)]
    public virtual string Audit4Sign { get; set; }
    /// <summary>
    ///下一个审核人序号：1~4
    /// </summary>
    [DisplayName("下一个审核人序号：1~4")]
    [Display(Name = "下一个审核人序号：1~4")]
    [SqlSugar.SugarColumn(ColumnName = "next_audit_sequence", ColumnDescription = "下一个审核人序号：1~4", DefaultValue = "0" )]
    public virtual int? NextAuditSequence { get; set; }
    /// <summary>
    ///操作人账号
    /// </summary>
    [DisplayName("操作人账号")]
    [Display(Name = "操作人账号")]
    [SqlSugar.SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号", DefaultValue = "" , Length = 60, IsOnlyIgnoreUpdate = true )]
    [MaxLength(60)]
    public virtual string CreateUserId { get; set; }
    /// <summary>
    ///操作人姓名
    /// </summary>
    [DisplayName("操作人姓名")]
    [Display(Name = "操作人姓名")]
    [SqlSugar.SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "" , Length = 60, IsOnlyIgnoreUpdate = true )]
    [MaxLength(60)]
    public virtual string CreateUserName { get; set; }
    /// <summary>
    ///排序值,值越小，排名越靠前，非系统验收为0，其他的都为1
    /// </summary>
    [DisplayName("排序值,值越小，排名越靠前，非系统验收为0，其他的都为1")]
    [Display(Name = "排序值,值越小，排名越靠前，非系统验收为0，其他的都为1")]
    [SqlSugar.SugarColumn(ColumnName = "sort_num", ColumnDescription = "排序值,值越小，排名越靠前，非系统验收为0，其他的都为1", DefaultValue = "1" )]
    public virtual long SortNum { get; set; }
    /// <summary>
    ///采购订单项集合
    /// </summary>
    [DisplayName("采购订单项集合")]
    [Display(Name = "采购订单项集合")]
    [SqlSugar.Navigate(NavigateType.OneToMany, nameof(PurchaseDeepen.PurchaseBatchId) )]
    public virtual List<PurchaseDeepen> Deepens { get; set; }
    /// <summary>
    ///采购订单处理日志集合
    /// </summary>
    [DisplayName("采购订单处理日志集合")]
    [Display(Name = "采购订单处理日志集合")]
    [SqlSugar.Navigate(NavigateType.OneToMany, nameof(PurchaseBatchProcess.PurchaseBatchId) )]
    public virtual List<PurchaseBatchProcess> Processes { get; set; }
    /// <summary>
    ///提交日期
    /// </summary>
    [DisplayName("提交日期")]
    [Display(Name = "提交日期")]
    [SqlSugar.SugarColumn(ColumnName = "submit_date", ColumnDescription = "提交日期")]
    public virtual DateTime? SubmitDate { get; set; } = DateTime.Now;
    /// <summary>
    ///验收状态：1待验收，2验收完成，3部分验收
    /// </summary>
    [DisplayName("验收状态：1待验收，2验收完成，3部分验收")]
    [Display(Name = "验收状态：1待验收，2验收完成，3部分验收")]
    [SqlSugar.SugarColumn(ColumnName = "checkin_state", ColumnDescription = "验收状态：1待验收，2验收完成，3部分验收", DefaultValue = "0" )]
    public virtual Enums.CheckInStatus CheckinState { get; set; } = Enums.CheckInStatus.ToBeAccepted;
    /// <summary>
    ///清点状态：1待清点，2清点完成，3部分清点
    /// </summary>
    [DisplayName("清点状态：1待清点，2清点完成，3部分清点")]
    [Display(Name = "清点状态：1待清点，2清点完成，3部分清点")]
    [SqlSugar.SugarColumn(ColumnName = "in_state", ColumnDescription = "清点状态：1待清点，2清点完成，3部分清点", DefaultValue = "1" )]
    public virtual Enums.InStatus InState { get; set; } = Enums.InStatus.ToBeVerified;
    /// <summary>
    ///列表显示状态：1待验收、2部分验收、3验收完成、4部分清点、5全部清点
    /// </summary>
    [DisplayName("列表显示状态：1待验收、2部分验收、3验收完成、4部分清点、5全部清点")]
    [Display(Name = "列表显示状态：1待验收、2部分验收、3验收完成、4部分清点、5全部清点")]
    [SqlSugar.SugarColumn(ColumnName = "show_state", ColumnDescription = "列表显示状态：1待验收、2部分验收、3验收完成、4部分清点、5全部清点", DefaultValue = "1" )]
    public virtual Enums.ShowStatus ShowState { get; set; } = Enums.ShowStatus.ToBeAccepted;
    /// <summary>
    ///深化时间
    /// </summary>
    [DisplayName("深化时间")]
    [Display(Name = "深化时间")]
    [SqlSugar.SugarColumn(ColumnName = "deepen_time", ColumnDescription = "深化时间", DefaultValue = "1753-01-01 00:00:00" )]
    public virtual DateTime DeepenTime { get; set; } = DateTime.Now;
    /// <summary>
    ///创建时间
    /// </summary>
    [DisplayName("创建时间")]
    [Display(Name = "创建时间")]
    [SqlSugar.SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true )]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;

    /// <summary>
    /// 采购类型
    /// </summary>
    [SugarColumn(ColumnName = "purchase_type", ColumnDescription = "采购类型")]
    public virtual PurchaseType PurchaseType { get; set; }

    /// <summary>
    /// 一审角色id
    /// </summary>
    [SugarColumn(ColumnName = "audit1_role_id", ColumnDescription = "一审角色id", DefaultValue = "0")]
    public virtual long Audit1RoleId { get; set; }

    /// <summary>
    /// 二审角色id
    /// </summary>
    [SugarColumn(ColumnName = "audit2_role_id", ColumnDescription = "二审角色id", DefaultValue = "0")]
    public virtual long Audit2RoleId { get; set; }

    /// <summary>
    /// 三审角色id
    /// </summary>
    [SugarColumn(ColumnName = "audit3_role_id", ColumnDescription = "三审角色id", DefaultValue = "0")]
    public virtual long Audit3RoleId { get; set; }

    /// <summary>
    /// 四审角色id
    /// </summary>
    [SugarColumn(ColumnName = "audit4_role_id", ColumnDescription = "四审角色id", DefaultValue = "0")]
    public virtual long Audit4RoleId { get; set; }

    /// <summary>
    /// 当前审核顺序
    /// </summary>
    [SugarColumn(ColumnName = "audit_sequence", ColumnDescription = "当前审核顺序", DefaultValue = "0")]
    public virtual int AuditSequence { get; set; }

    /// <summary>
    /// 下一审核人id
    /// </summary>
    [SugarColumn(ColumnName = "next_audit_user_id", ColumnDescription = "下一审核人id", Length = 600)]
    public virtual string NextAuditUserId { get; set; }

    /// <summary>
    /// 下一审核人
    /// </summary>
    [SugarColumn(ColumnName = "next_audit_user_name", ColumnDescription = "下一审核人", Length = 600)]
    public virtual string NextAuditUserName { get; set; }

    /// <summary>
    /// 审核人员（按状态）
    /// </summary>
    [SugarColumn(ColumnName = "ext_data", ColumnDescription = "审核人员（按状态）")]
    public virtual Dictionary<long, string> ExtData { get; set; }

    /// <summary>
    /// 提交日志
    /// </summary>
    [SugarColumn(ColumnName = "log", ColumnDescription = "提交日志", Length = 600)]
    public virtual string Log { get; set; }

    /// <summary>
    /// 是否已提交
    /// </summary>
    [SugarColumn(ColumnName = "is_committed", ColumnDescription = "是否已提交", DefaultValue = "false")]
    public virtual bool IsCommitted { get; set; }

    /// <summary>
    /// 计划提交时间
    /// </summary>
    [SugarColumn(ColumnName = "plan_submit_time", ColumnDescription = "计划提交时间", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime? PlanSubmitTime { get; set; }

    /// <summary>
    /// 数据来源
    /// </summary>
    [SugarColumn(ColumnName = "data_source", ColumnDescription = "数据来源", Length = 600)]
    public virtual string DataSource { get; set; }

    /// <summary>
    /// 月份（yyyyMM）
    /// </summary>
    [SugarColumn(ColumnName = "month", ColumnDescription = "月份（yyyyMM）", DefaultValue = "0")]
    public virtual int? Month { get; set; }

    /// <summary>
    /// 批次状态
    /// </summary>
    [SugarColumn(ColumnName = "status", ColumnDescription = "批次状态", DefaultValue = "0")]
    public virtual PurchaseBatchStatus Status { get; set; }

    /// <summary>
    /// 材料id
    /// </summary>
    [SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id", DefaultValue = "0")]
    public virtual long MaterialNameListId { get; set; }

    /// <summary>
    /// 海运批号
    /// </summary>
    [SugarColumn(ColumnName = "sea_transportation_batch_no", ColumnDescription = "海运批号", Length = 600)]
    public virtual string SeaTransportationBatchNo { get; set; }

    /// <summary>
    /// 发货日期
    /// </summary>
    [SugarColumn(ColumnName = "shipment_date", ColumnDescription = "发货日期", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime? ShipmentDate { get; set; }

    /// <summary>
    /// 目的库位id
    /// </summary>
    [SugarColumn(ColumnName = "destination_id", ColumnDescription = "目的库位id", DefaultValue = "0")]
    public virtual long? DestinationId { get; set; }

    /// <summary>
    /// 单价
    /// </summary>
    [SugarColumn(ColumnName = "single_price", ColumnDescription = "单价", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal? SinglePrice { get; set; }

    /// <summary>
    /// 供应商id
    /// </summary>
    [SugarColumn(ColumnName = "provider_id", ColumnDescription = "供应商id", DefaultValue = "0")]
    public virtual long? ProviderId { get; set; }

    /// <summary>
    /// 合格数量
    /// </summary>
    [SugarColumn(ColumnName = "qualified_num", ColumnDescription = "合格数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal QualifiedNum { get; set; }

    /// <summary>
    /// 单据号种子
    /// </summary>
    [SugarColumn(ColumnName = "bill_no_seed", ColumnDescription = "单据号种子", Length = 600)]
    public virtual string BillNoSeed { get; set; }

    /// <summary>
    /// 采购订单号
    /// </summary>
    [SugarColumn(ColumnName = "purchase_order_no", ColumnDescription = "采购订单号", Length = 600)]
    public virtual string PurchaseOrderNo { get; set; }

    /// <summary>
    /// 附件
    /// </summary>
    [SugarColumn(ColumnName = "attachments", ColumnDescription = "附件", Length = 600)]
    public virtual string Attachments { get; set; }

    /// <summary>
    /// 计划类型
    /// </summary>
    [SugarColumn(ColumnName = "plan_type", ColumnDescription = "计划类型", DefaultValue = "0")]
    public virtual int? PlanType { get; set; }

    /// <summary>
    /// 采购编码号
    /// </summary>
    [SugarColumn(ColumnName = "purchase_code", ColumnDescription = "采购编码号", Length = 600)]
    public virtual string PurchaseCode { get; set; }

    /// <summary>
    /// 物资状态
    /// </summary>
    [SugarColumn(ColumnName = "material_state", ColumnDescription = "物资状态", DefaultValue = "0")]
    public virtual int? MaterialState { get; set; }
    #endregion
}
