using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 申领后生成的采购深化记录数据模型实体类
/// </summary>
[Serializable]
[SugarTable("purchase_deepen", "申领后生成的采购深化记录表")]
[Table("purchase_deepen")]
[SysTable]
[Description("申领后生成的采购深化记录数据模型实体类")]
[DisplayName("申领后生成的采购深化记录数据模型实体类")]
public class PurchaseDeepen : IDataEntity, ICreateUserName, ICreateUserId, ICreateTime, IProjectId
{

    /// <summary>
    /// id
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "id")]
    [DisplayName("id")]
    [SugarColumn(ColumnName = "id", ColumnDescription = "id", IsPrimaryKey = true)]
    public virtual long Id { get; set; } = default!;

    /// <summary>
    /// 项目id
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; } = default!;

    /// <summary>
    /// 采购批次id
    /// </summary>
    [Display(Name = "采购批次id")]
    [DisplayName("采购批次id")]
    [SugarColumn(ColumnName = "purchase_batch_id", ColumnDescription = "采购批次id", DefaultValue = "0")]
    public virtual long? PurchaseBatchId { get; set; } = default!;

    /// <summary>
    /// 采购批次
    /// </summary>
    [Display(Name = "采购计划")]
    [DisplayName("采购计划")]
    [Navigate(NavigateType.OneToOne, nameof(PurchaseBatchId))]
    public virtual PurchaseBatch Batch { get; set; } = default!;

    /// <summary>
    /// 申领记录id
    /// </summary>
    [Display(Name = "申领记录id")]
    [DisplayName("申领记录id")]
    [SugarColumn(ColumnName = "apply_list_id", ColumnDescription = "申领记录id", DefaultValue = "0")]
    public virtual long? ApplyListId { get; set; } = default!;

    /// <summary>
    /// 材料id
    /// </summary>
    [Display(Name = "材料id")]
    [DisplayName("材料id")]
    [SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id", DefaultValue = "0")]
    public virtual long MaterialNameListId { get; set; } = default!;
    /// <summary>
    /// 物料信息
    /// </summary>
    [Display(Name = "物料信息")]
    [DisplayName("物料信息")]
    [Navigate(NavigateType.OneToOne, nameof(PurchaseDeepen.MaterialNameListId))]
    public virtual MaterialNameList Material { get; set; } = default!;

    /// <summary>
    /// 采购数量
    /// </summary>
    [Display(Name = "采购数量")]
    [DisplayName("采购数量")]
    [SugarColumn(ColumnName = "purchase_num", ColumnDescription = "采购数量", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal PurchaseNum { get; set; } = default!;

    /// <summary>
    /// 真实采购数量
    /// </summary>
    [Display(Name = "真实采购数量")]
    [DisplayName("真实采购数量")]
    [SugarColumn(ColumnName = "real_purchase_num", ColumnDescription = "真实采购数量", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal? RealPurchaseNum { get; set; } = default!;

    /// <summary>
    /// 审核采购数量
    /// </summary>
    [Display(Name = "审核采购数量")]
    [DisplayName("审核采购数量")]
    [SugarColumn(ColumnName = "audit_purchase_num", ColumnDescription = "审核采购数量", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal? AuditPurchaseNum { get; set; } = default!;

    /// <summary>
    /// 配送数量
    /// </summary>
    [Display(Name = "配送数量")]
    [DisplayName("配送数量")]
    [SugarColumn(ColumnName = "delivery_num", ColumnDescription = "配送数量", DecimalDigits = 2, DefaultValue = "0.00")]
    public virtual decimal DeliveryNum { get; set; } = default!;


    /// <summary>
    /// 合格数量
    /// </summary>
    [Display(Name = "合格数量")]
    [DisplayName("合格数量")]
    [SugarColumn(ColumnName = "pass_num", ColumnDescription = "合格数量", DecimalDigits = 2, DefaultValue = "0.00")]
    public virtual decimal PassNum { get; set; } = default!;

    /// <summary>
    /// 已清点数目总和
    /// </summary>
    [Display(Name = "已清点数目总和")]
    [DisplayName("已清点数目总和")]
    [SugarColumn(ColumnName = "in_total_num", ColumnDescription = "已清点数目总和", DecimalDigits = 2, DefaultValue = "0.00")]
    public virtual decimal InTotalNum { get; set; } = default!;

    /// <summary>
    /// 验收状态：1待验收，2验收完毕，3部分验收
    /// </summary>
    [Display(Name = "验收状态：1待验收，2验收完毕，3部分验收")]
    [DisplayName("验收状态：1待验收，2验收完毕，3部分验收")]
    [SugarColumn(ColumnName = "checkin_state", ColumnDescription = "验收状态：1待验收，2验收完毕，3部分验收", DefaultValue = "1")]
    public virtual CheckInStatus CheckinState { get; set; } = CheckInStatus.待验收;

    /// <summary>
    /// 清点状态：1待清点，2清点完成，3部分清点
    /// </summary>
    [Display(Name = "清点状态：1待清点，2清点完成，3部分清点")]
    [DisplayName("清点状态：1待清点，2清点完成，3部分清点")]
    [SugarColumn(ColumnName = "in_state", ColumnDescription = "清点状态：1待清点，2清点完成，3部分清点", DefaultValue = "1")]
    public virtual InStatus InState { get; set; } = InStatus.待清点;

    /// <summary>
    /// 验收结果：1待验收，2部分合格，3全部合格
    /// </summary>
    [Display(Name = "验收结果：1待验收，2部分合格，3全部合格")]
    [DisplayName("验收结果：1待验收，2部分合格，3全部合格")]
    [SugarColumn(ColumnName = "checkin_result", ColumnDescription = "验收结果：1待验收，2部分合格，3全部合格", DefaultValue = "1")]
    public virtual CheckInResult CheckinResult { get; set; } = CheckInResult.待验收;

    /// <summary>
    /// 是否已经正式入库，1是，0否
    /// </summary>
    [Display(Name = "是否已经正式入库，1是，0否")]
    [DisplayName("是否已经正式入库，1是，0否")]
    [SugarColumn(ColumnName = "already_in", ColumnDescription = "是否已经正式入库，1是，0否", DefaultValue = "0")]
    public virtual int AlreadyIn { get; set; } = default!;

    /// <summary>
    /// 已入库数目总和
    /// </summary>
    [Display(Name = "已入库数目总和")]
    [DisplayName("已入库数目总和")]
    [SugarColumn(ColumnName = "already_in_total_num", ColumnDescription = "已入库数目总和", DecimalDigits = 2, DefaultValue = "0.00")]
    public virtual decimal AlreadyInTotalNum { get; set; } = default!;

    /// <summary>
    /// 是否可以退货，1是，0否
    /// </summary>
    [Display(Name = "是否可以退货，1是，0否")]
    [DisplayName("是否可以退货，1是，0否")]
    [SugarColumn(ColumnName = "can_refund", ColumnDescription = "是否可以退货，1是，0否", DefaultValue = "0")]
    public virtual int CanRefund { get; set; } = default!;

    /// <summary>
    /// 退货数目总和
    /// </summary>
    [Display(Name = "退货数目总和")]
    [DisplayName("退货数目总和")]
    [SugarColumn(ColumnName = "refund_total_num", ColumnDescription = "退货数目总和", DecimalDigits = 2, DefaultValue = "0.00")]
    public virtual decimal RefundTotalNum { get; set; } = default!;

    /// <summary>
    /// 是否可以补货，1是，0否
    /// </summary>
    [Display(Name = "是否可以补货，1是，0否")]
    [DisplayName("是否可以补货，1是，0否")]
    [SugarColumn(ColumnName = "can_replenish", ColumnDescription = "是否可以补货，1是，0否", DefaultValue = "0")]
    public virtual int CanReplenish { get; set; } = default!;

    /// <summary>
    /// 补货数目综总和
    /// </summary>
    [Display(Name = "补货数目综总和")]
    [DisplayName("补货数目综总和")]
    [SugarColumn(ColumnName = "replenish_total_num", ColumnDescription = "补货数目综总和", DecimalDigits = 2, DefaultValue = "0.00")]
    public virtual decimal ReplenishTotalNum { get; set; } = default!;

    /// <summary>
    /// 采购批次
    /// </summary>
    [Display(Name = "采购批次")]
    [DisplayName("采购批次")]
    [SugarColumn(ColumnName = "batch_no", ColumnDescription = "采购批次", Length = 300)]
    [MaxLength(300)]
    public virtual string BatchNo { get; set; } = default!;

    /// <summary>
    /// 预估单价
    /// </summary>
    [Display(Name = "预估单价")]
    [DisplayName("预估单价")]
    [SugarColumn(ColumnName = "estimated_single_price", ColumnDescription = "预估单价", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal? EstimatedSinglePrice { get; set; } = default!;

    /// <summary>
    /// 预估总价
    /// </summary>
    [Display(Name = "预估总价")]
    [DisplayName("预估总价")]
    [SugarColumn(ColumnName = "estimated_total_price", ColumnDescription = "预估总价", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal? EstimatedTotalPrice { get; set; } = default!;

    /// <summary>
    /// 用途/备注
    /// </summary>
    [Display(Name = "用途/备注")]
    [DisplayName("用途/备注")]
    [SugarColumn(ColumnName = "usage", ColumnDescription = "用途/备注", Length = 600)]
    [MaxLength(600)]
    public virtual string Usage { get; set; } = default!;

    /// <summary>
    /// 实际单价
    /// </summary>
    [Display(Name = "实际单价")]
    [DisplayName("实际单价")]
    [SugarColumn(ColumnName = "real_single_price", ColumnDescription = "实际单价", DecimalDigits = 2, DefaultValue = "0")]
    public virtual decimal? RealSinglePrice { get; set; } = default!;

    /// <summary>
    /// 供应商id
    /// </summary>
    [Display(Name = "供应商id")]
    [DisplayName("供应商id")]
    [SugarColumn(ColumnName = "provider_id", ColumnDescription = "供应商id", DefaultValue = "0")]
    public virtual long? ProviderId { get; set; } = default!;

    /// <summary>
    /// 订单号
    /// </summary>
    [Display(Name = "订单号")]
    [DisplayName("订单号")]
    [SugarColumn(ColumnName = "order_no", ColumnDescription = "订单号", Length = 60)]
    [MaxLength(60)]
    public virtual string OrderNo { get; set; } = default!;

    /// <summary>
    /// 供应商信息
    /// </summary>
    [Display(Name = "供应商信息")]
    [DisplayName("供应商信息")]
    [Navigate(NavigateType.OneToOne, nameof(PurchaseDeepen.ProviderId))]
    public virtual Provider Provider { get; set; } = default!;

    /// <summary>
    /// 当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库
    /// </summary>
    [Display(Name = "当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库")]
    [DisplayName("当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库")]
    [SugarColumn(ColumnName = "apply_state", ColumnDescription = "当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库", DefaultValue = "0")]
    public virtual ApplyStatus ApplyState { get; set; } = default!;

    /// <summary>
    /// 能否二次验收：0否，1是
    /// </summary>
    [Display(Name = "能否二次验收：0否，1是")]
    [DisplayName("能否二次验收：0否，1是")]
    [SugarColumn(ColumnName = "can_second_checkin", ColumnDescription = "能否二次验收：0否，1是", DefaultValue = "0")]
    public virtual int CanSecondCheckin { get; set; } = default!;

    /// <summary>
    /// 希望送达
    /// </summary>
    [Display(Name = "希望送达")]
    [DisplayName("希望送达")]
    [SugarColumn(ColumnName = "hope_arrive_time", ColumnDescription = "希望送达")]
    public virtual DateTime? HopeArriveTime { get; set; } = DateTime.Now;

    /// <summary>
    /// 下一个审核人员id
    /// </summary>
    [Display(Name = "下一个审核人员id")]
    [DisplayName("下一个审核人员id")]
    [SugarColumn(ColumnName = "next_audit_user_id", ColumnDescription = "下一个审核人员id", Length = 60)]
    [MaxLength(60)]
    public virtual string NextAuditUserId { get; set; } = default!;

    /// <summary>
    /// 到场计划
    /// </summary>
    [Display(Name = "到场计划")]
    [DisplayName("到场计划")]
    [SugarColumn(ColumnName = "plan_arrive", ColumnDescription = "到场计划")]
    public virtual DateTime? PlanArrive { get; set; } = DateTime.Now;

    /// <summary>
    /// 当前状态：1：计划中；2：审核中；3：深化中；4：下单中；5：已下单
    /// </summary>
    [Display(Name = "采购需求状态")]
    [DisplayName("采购需求状态")]
    [SugarColumn(ColumnName = "status", ColumnDescription = "采购需求状态：1：计划中；2：审核中；3：深化中；4：下单中；5：已下单", DefaultValue = "1")]
    public virtual PurchaseRequisitionStatus Status { get; set; } = PurchaseRequisitionStatus.计划中;

    /// <summary>
    /// 当前状态：0：待审核；1：审核中；2：通过；3：拒绝；10：已撤销
    /// </summary>
    [Display(Name = "采购计划状态")]
    [DisplayName("采购计划状态")]
    [SugarColumn(ColumnName = "plan_status", ColumnDescription = "采购计划状态：0：待审核；1：审核中；2：通过；3：拒绝；10：已撤销")]
    public virtual PurchasePlanStatus? PlanStatus { get; set; } = PurchasePlanStatus.待审核;

    /// <summary>
    /// 创建月份，格式yyyyMM
    /// </summary>
    [Display(Name = "创建月份，格式yyyyMM")]
    [DisplayName("创建月份，格式yyyyMM")]
    [SugarColumn(ColumnName = "month", ColumnDescription = "创建月份，格式yyyyMM", DefaultValue = "0")]
    public virtual int? Month { get; set; } = default!;


    /// <summary>
    /// 申请人id
    /// </summary>
    [Display(Name = "申请人id")]
    [DisplayName("申请人id")]
    [SugarColumn(ColumnName = "apply_user_id", ColumnDescription = "申请人id", Length = 60)]
    [MaxLength(60)]
    public virtual string ApplyUserId { get; set; } = default!;

    /// <summary>
    /// 申请人姓名
    /// </summary>
    [Display(Name = "申请人姓名")]
    [DisplayName("申请人姓名")]
    [SugarColumn(ColumnName = "apply_user_name", ColumnDescription = "申请人姓名", Length = 60)]
    [MaxLength(60)]
    public virtual string ApplyUserName { get; set; } = default!;

    /// <summary>
    /// 申请人时间
    /// </summary>
    [Display(Name = "申请人时间")]
    [DisplayName("申请人时间")]
    [SugarColumn(ColumnName = "apply_time", ColumnDescription = "申请人时间")]
    public virtual DateTime? ApplyTime { get; set; } = DateTime.Now;

    /// <summary>
    /// 深化人id
    /// </summary>
    [Display(Name = "深化人id")]
    [DisplayName("深化人id")]
    [SugarColumn(ColumnName = "deepen_user_id", ColumnDescription = "深化人id", DefaultValue = "0")]
    public virtual long? DeepenUserId { get; set; } = default!;

    /// <summary>
    /// 深化人姓名
    /// </summary>
    [Display(Name = "深化人姓名")]
    [DisplayName("深化人姓名")]
    [SugarColumn(ColumnName = "deepen_user_name", ColumnDescription = "深化人姓名", Length = 60)]
    [MaxLength(60)]
    public virtual string DeepenUserName { get; set; } = default!;

    /// <summary>
    /// 深化时间
    /// </summary>
    [Display(Name = "深化时间")]
    [DisplayName("深化时间")]
    [SugarColumn(ColumnName = "deepen_time", ColumnDescription = "深化时间")]
    public virtual DateTime? DeepenTime { get; set; } = default!;

    /// <summary>
    /// 操作人账号
    /// </summary>
    [Display(Name = "操作人账号")]
    [DisplayName("操作人账号")]
    [SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号", DefaultValue = "", IsOnlyIgnoreUpdate = true, Length = 60)]
    [MaxLength(60)]
    public virtual string CreateUserId { get; set; } = default!;

    /// <summary>
    /// 操作人姓名
    /// </summary>
    [Display(Name = "操作人姓名")]
    [DisplayName("操作人姓名")]
    [SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "", IsOnlyIgnoreUpdate = true, Length = 60)]
    [MaxLength(60)]
    public virtual string CreateUserName { get; set; } = default!;

    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;

    /// <summary>
    /// 审核顺序
    /// </summary>
    [SugarColumn(ColumnName = "sequence", ColumnDescription = "审核顺序", DefaultValue = "0")]
    public virtual int Sequence { get; set; }

    /// <summary>
    /// 一审人id
    /// </summary>
    [SugarColumn(ColumnName = "audit1_user_id", ColumnDescription = "一审人id", Length = 600)]
    public virtual string Audit1UserId { get; set; }

    /// <summary>
    /// 一审人
    /// </summary>
    [SugarColumn(ColumnName = "audit1_user_name", ColumnDescription = "一审人", Length = 600)]
    public virtual string Audit1UserName { get; set; }

    /// <summary>
    /// 二审人id
    /// </summary>
    [SugarColumn(ColumnName = "audit2_user_id", ColumnDescription = "二审人id", Length = 600)]
    public virtual string Audit2UserId { get; set; }

    /// <summary>
    /// 二审人
    /// </summary>
    [SugarColumn(ColumnName = "audit2_user_name", ColumnDescription = "二审人", Length = 600)]
    public virtual string Audit2UserName { get; set; }

    /// <summary>
    /// 三审人id
    /// </summary>
    [SugarColumn(ColumnName = "audit3_user_id", ColumnDescription = "三审人id", Length = 600)]
    public virtual string Audit3UserId { get; set; }

    /// <summary>
    /// 三审人
    /// </summary>
    [SugarColumn(ColumnName = "audit3_user_name", ColumnDescription = "三审人", Length = 600)]
    public virtual string Audit3UserName { get; set; }

    /// <summary>
    /// 四审人id
    /// </summary>
    [SugarColumn(ColumnName = "audit4_user_id", ColumnDescription = "四审人id", Length = 600)]
    public virtual string Audit4UserId { get; set; }

    /// <summary>
    /// 四审人
    /// </summary>
    [SugarColumn(ColumnName = "audit4_user_name", ColumnDescription = "四审人", Length = 600)]
    public virtual string Audit4UserName { get; set; }

    /// <summary>
    /// 深化id
    /// </summary>
    [SugarColumn(ColumnName = "deep_id", ColumnDescription = "深化id", DefaultValue = "0")]
    public virtual long DeepId { get; set; }

    /// <summary>
    /// 申领id
    /// </summary>
    [SugarColumn(ColumnName = "apply_id", ColumnDescription = "申领id", DefaultValue = "0")]
    public virtual long ApplyId { get; set; }

    /// <summary>
    /// 采购单号
    /// </summary>
    [SugarColumn(ColumnName = "purchase_no", ColumnDescription = "采购单号", Length = 600)]
    public virtual string PurchaseNo { get; set; }

    /// <summary>
    /// 公司id
    /// </summary>
    [SugarColumn(ColumnName = "company_id", ColumnDescription = "公司id", DefaultValue = "0")]
    public virtual long CompanyId { get; set; }

    /// <summary>
    /// 分类
    /// </summary>
    [SugarColumn(ColumnName = "classify", ColumnDescription = "分类", DefaultValue = "0")]
    public virtual int Classify { get; set; }

    /// <summary>
    /// 材料名称
    /// </summary>
    [SugarColumn(ColumnName = "material_name", ColumnDescription = "材料名称", Length = 600)]
    public virtual string MaterialName { get; set; }

    /// <summary>
    /// 型号
    /// </summary>
    [SugarColumn(ColumnName = "model", ColumnDescription = "型号", Length = 600)]
    public virtual string Model { get; set; }

    /// <summary>
    /// 单位
    /// </summary>
    [SugarColumn(ColumnName = "unit", ColumnDescription = "单位", Length = 600)]
    public virtual string Unit { get; set; }

    /// <summary>
    /// 规格
    /// </summary>
    [SugarColumn(ColumnName = "specification", ColumnDescription = "规格", Length = 600)]
    public virtual string Specification { get; set; }

    /// <summary>
    /// 规格（简）
    /// </summary>
    [SugarColumn(ColumnName = "spec", ColumnDescription = "规格（简）", Length = 600)]
    public virtual string Spec { get; set; }

    /// <summary>
    /// 保管类型
    /// </summary>
    [SugarColumn(ColumnName = "unkeep_type", ColumnDescription = "保管类型", Length = 600)]
    public virtual string UnkeepType { get; set; }

    /// <summary>
    /// 实际开始时间
    /// </summary>
    [SugarColumn(ColumnName = "real_begin_time", ColumnDescription = "实际开始时间", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime? RealBeginTime { get; set; }

    /// <summary>
    /// 实际结束时间
    /// </summary>
    [SugarColumn(ColumnName = "real_end_time", ColumnDescription = "实际结束时间", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime? RealEndTime { get; set; }

    /// <summary>
    /// 需求人id
    /// </summary>
    [SugarColumn(ColumnName = "demander_id", ColumnDescription = "需求人id", DefaultValue = "0")]
    public virtual long DemanderId { get; set; }

    /// <summary>
    /// 物资状态
    /// </summary>
    [SugarColumn(ColumnName = "material_state_type", ColumnDescription = "物资状态", DefaultValue = "0")]
    public virtual int? MaterialStateType { get; set; }

    /// <summary>
    /// 采购来源
    /// </summary>
    [SugarColumn(ColumnName = "source", ColumnDescription = "采购来源", DefaultValue = "0")]
    public virtual PurchaseSource Source { get; set; }

    /// <summary>
    /// 采购入库来源
    /// </summary>
    [SugarColumn(ColumnName = "purchase_in_source", ColumnDescription = "采购入库来源", DefaultValue = "0")]
    public virtual PurchaseInSource PurchaseInSource { get; set; }

    /// <summary>
    /// 作业id
    /// </summary>
    [SugarColumn(ColumnName = "job_id", ColumnDescription = "作业id", DefaultValue = "0")]
    public virtual long? JobId { get; set; }

    /// <summary>
    /// 供应商（文本）
    /// </summary>
    [SugarColumn(ColumnName = "providers", ColumnDescription = "供应商（文本）", Length = 600)]
    public virtual string Providers { get; set; }

    /// <summary>
    /// 出厂编号
    /// </summary>
    [SugarColumn(ColumnName = "manufacture_no", ColumnDescription = "出厂编号", Length = 600)]
    public virtual string ManufactureNo { get; set; }

    /// <summary>
    /// 数据类型
    /// </summary>
    [SugarColumn(ColumnName = "data_type", ColumnDescription = "数据类型", DefaultValue = "0")]
    public virtual int DataType { get; set; }

    /// <summary>
    /// 数据id
    /// </summary>
    [SugarColumn(ColumnName = "entity_id", ColumnDescription = "数据id", DefaultValue = "0")]
    public virtual long EntityId { get; set; }

    /// <summary>
    /// 关键id
    /// </summary>
    [SugarColumn(ColumnName = "key_id", ColumnDescription = "关键id", DefaultValue = "0")]
    public virtual long KeyId { get; set; }

    /// <summary>
    /// 关键类型
    /// </summary>
    [SugarColumn(ColumnName = "key_type", ColumnDescription = "关键类型", DefaultValue = "0")]
    public virtual int KeyType { get; set; }

    /// <summary>
    /// 操作
    /// </summary>
    [SugarColumn(ColumnName = "operate", ColumnDescription = "操作", DefaultValue = "0")]
    public virtual int Operate { get; set; }

    /// <summary>
    /// 数据内容（JSON）
    /// </summary>
    [SugarColumn(ColumnName = "payload", ColumnDescription = "数据内容（JSON）")]
    public virtual string Payload { get; set; }


}
