using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using SqlSugar;

using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// 采购订单数据模型实体类
/// </summary>
[Serializable]
[DisplayName("采购订单数据模型实体类")]
[Description("采购订单数据模型实体类")]
[SugarTable("PurchaseOrder", "采购订单表")]
[Table("PurchaseOrder")]
[SysTable]
public class PurchaseOrder : IDataEntity, ICreateUserName, ICreateBy, ICreateTime, IModifyBy, IModifyTime, IProjectName, IProjectId
{
    /// <summary>
    /// 采购订单 Id
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "采购订单 Id")]
    [DisplayName("采购订单 Id")]
    [SugarColumn(ColumnDescription = "采购订单 Id", IsPrimaryKey = true)]
    public virtual long Id { get; set; }

    /// <summary>
    /// 订单号
    /// </summary>
    [Display(Name = "订单号")]
    [DisplayName("订单号")]
    [SugarColumn(ColumnDescription = "订单号", DefaultValue = "", Length = 1020)]
    [MaxLength(1020)]
    public virtual string OrderNo { get; set; }
    /// <summary>
    /// 订单总价
    /// </summary>
    [Display(Name = "订单总价")]
    [DisplayName("订单总价")]
    [SugarColumn(ColumnDescription = "订单总价", DefaultValue = "0.0000", DecimalDigits = 4)]
    public virtual decimal TotalPrice { get; set; }

    /// <summary>
    /// 物料条目数
    /// </summary>
    [Display(Name = "物料条目数")]
    [DisplayName("物料条目数")]
    [SugarColumn(ColumnDescription = "物料条目数", DefaultValue = "0")]
    public virtual int MaterialItemNum { get; set; }
    /// <summary>
    /// 供应商 ID
    /// </summary>
    [Display(Name = "供应商 ID")]
    [DisplayName("供应商 ID")]
    [SugarColumn(ColumnDescription = "供应商 ID", DefaultValue = "0")]
    public virtual long ProviderId { get; set; }

    /// <summary>
    /// 供应商联系人
    /// </summary>
    [Display(Name = "供应商联系人")]
    [DisplayName("供应商联系人")]
    [SugarColumn(ColumnDescription = "供应商联系人", DefaultValue = "", Length = 256)]
    [MaxLength(256)]
    public virtual string Contact { get; set; }

    /// <summary>
    /// 供应商联系电话
    /// </summary>
    [Display(Name = "供应商联系电话")]
    [DisplayName("供应商联系电话")]
    [SugarColumn(ColumnDescription = "供应商联系电话", DefaultValue = "", Length = 256)]
    [MaxLength(256)]
    public virtual string Phone { get; set; }

    /// <summary>
    /// 供应商地址
    /// </summary>
    [Display(Name = "供应商地址")]
    [DisplayName("供应商地址")]
    [SugarColumn(ColumnDescription = "供应商地址", DefaultValue = "", Length = 2048)]
    [MaxLength(2048)]
    public virtual string ProviderAddress { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    [Display(Name = "客户名称")]
    [DisplayName("客户名称")]
    [SugarColumn(ColumnDescription = "客户名称", DefaultValue = "", Length = 512)]
    [MaxLength(512)]
    public virtual string ClientName { get; set; }

    /// <summary>
    /// 客户地址
    /// </summary>
    [Display(Name = "客户地址")]
    [DisplayName("客户地址")]
    [SugarColumn(ColumnDescription = "客户地址", DefaultValue = "", Length = 2048)]
    [MaxLength(2048)]
    public virtual string ClientAddress { get; set; }

    /// <summary>
    /// 所属单位
    /// </summary>
    [Display(Name = "所属单位")]
    [DisplayName("所属单位")]
    [SugarColumn(ColumnDescription = "所属单位", DefaultValue = "", Length = 512)]
    [MaxLength(512)]
    public virtual string Department { get; set; }

    /// <summary>
    /// 收货地址
    /// </summary>
    [Display(Name = "收货地址")]
    [DisplayName("收货地址")]
    [SugarColumn(ColumnDescription = "收货地址", DefaultValue = "", Length = 2048)]
    [MaxLength(2048)]
    public virtual string Address { get; set; }

    /// <summary>
    /// 现场联系人
    /// </summary>
    [Display(Name = "现场联系人")]
    [DisplayName("现场联系人")]
    [SugarColumn(ColumnDescription = "现场联系人", DefaultValue = "", Length = 256)]
    [MaxLength(256)]
    public virtual string SiteContact { get; set; }

    /// <summary>
    /// 下单日期
    /// </summary>
    [Display(Name = "下单日期")]
    [DisplayName("下单日期")]
    [SugarColumn(ColumnDescription = "下单日期", DefaultValue = "1753-01-01")]
    public virtual DateTime OrderDate { get; set; }

    /// <summary>
    /// 期望日期
    /// </summary>
    [Display(Name = "期望日期")]
    [DisplayName("期望日期")]
    [SugarColumn(ColumnDescription = "期望日期", DefaultValue = "1753-01-01")]
    public virtual DateTime ExpectedDate { get; set; }

    /// <summary>
    /// 过期日期
    /// </summary>
    [Display(Name = "过期日期")]
    [DisplayName("过期日期")]
    [SugarColumn(ColumnDescription = "过期日期", DefaultValue = "1753-01-01")]
    public virtual DateTime ExpiryDate { get; set; }


    /// <summary>
    /// 全部合格数
    /// </summary>
    [Display(Name = "全部合格数")]
    [DisplayName("全部合格数")]
    [SugarColumn(ColumnDescription = "全部合格数", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal AllPassNum { get; set; }

    /// <summary>
    /// 部分合格数
    /// </summary>
    [Display(Name = "部分合格数")]
    [DisplayName("部分合格数")]
    [SugarColumn(ColumnDescription = "部分合格数", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal PartPassNum { get; set; }

    /// <summary>
    /// 采购总数目
    /// </summary>
    [Display(Name = "采购总数目")]
    [DisplayName("采购总数目")]
    [SugarColumn(ColumnDescription = "采购总数目", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal TotalNum { get; set; }

    /// <summary>
    /// 拒收数
    /// </summary>
    [Display(Name = "拒收数")]
    [DisplayName("拒收数")]
    [SugarColumn(ColumnDescription = "拒收数", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal RejectedNum { get; set; }

    /// <summary>
    /// 已验收材料种类数目总和
    /// </summary>
    [Display(Name = "已验收材料种类数目总和")]
    [DisplayName("已验收材料种类数目总和")]
    [SugarColumn(ColumnDescription = "已验收材料种类数目总和", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal CheckInTotalNum { get; set; }

    /// <summary>
    /// 已清点材料种类数目总和
    /// </summary>
    [Display(Name = "已清点材料种类数目总和")]
    [DisplayName("已清点材料种类数目总和")]
    [SugarColumn(ColumnDescription = "已清点材料种类数目总和", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal InTotalNum { get; set; }

    /// <summary>
    /// 退货数目
    /// </summary>
    [Display(Name = "退货数目")]
    [DisplayName("退货数目")]
    [SugarColumn(ColumnDescription = "退货数目", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal RefundNum { get; set; }

    /// <summary>
    /// 补货数目
    /// </summary>
    [Display(Name = "补货数目")]
    [DisplayName("补货数目")]
    [SugarColumn(ColumnDescription = "补货数目", DefaultValue = "0.00", DecimalDigits = 2)]
    public virtual decimal ReplenishNum { get; set; }

    /// <summary>
    /// 列表显示状态
    /// </summary>
    /// <remarks>
    /// 1待验收、2部分验收、3验收完成、4部分清点、5全部清点
    /// </remarks>
    [Display(Name = "列表显示状态")]
    [DisplayName("列表显示状态")]
    [SugarColumn(ColumnDescription = "列表显示状态：1待验收、2部分验收、3验收完成、4部分清点、5全部清点", DefaultValue = "1")]
    public virtual ShowStatus ShowStatus { get; set; }

    /// <summary>
    /// 验收状态：1待验收，2验收完成，3部分验收
    /// </summary>
    [Display(Name = "验收状态：1待验收，2验收完成，3部分验收")]
    [DisplayName("验收状态：1待验收，2验收完成，3部分验收")]
    [SugarColumn(ColumnDescription = "验收状态：1待验收，2验收完成，3部分验收", DefaultValue = "1")]
    public virtual CheckInStatus CheckInStatus { get; set; }

    /// <summary>
    /// 清点状态
    /// </summary>
    /// <remarks>
    /// 1待清点，2清点完成，3部分清点
    /// </remarks>
    [Display(Name = "清点状态")]
    [DisplayName("清点状态")]
    [SugarColumn(ColumnDescription = "清点状态：1待清点，2清点完成，3部分清点", DefaultValue = "1")]
    public virtual InStatus InStatus { get; set; }

    /// <summary>
    /// 订单状态；3:拒绝；10：已撤销）
    /// </summary>
    [Display(Name = "订单状态；3:拒绝；10：已撤销）")]
    [DisplayName("订单状态；3:拒绝；10：已撤销）")]
    [SugarColumn(ColumnDescription = "订单状态（0：待审核；1：审核中；2：已下单（通过）；3:拒绝；10：已撤销）", DefaultValue = "0")]
    public virtual PurchaseOrderStatus Status { get; set; }

    /// <summary>
    /// 审核天数
    /// </summary>
    [Display(Name = "审核天数")]
    [DisplayName("审核天数")]
    [SugarColumn(ColumnDescription = "审核天数", DefaultValue = "0")]
    public virtual int AuditDays { get; set; }

    /// <summary>
    /// 下一个审核人序号：1~2
    /// </summary>
    [Display(Name = "下一个审核人序号：1~2")]
    [DisplayName("下一个审核人序号：1~2")]
    [SugarColumn(ColumnDescription = "下一个审核人序号：1~2", DefaultValue = "1")]
    public virtual int NextAuditSequence { get; set; }
    /// <summary>
    /// 第1个审核人id
    /// </summary>
    [Display(Name = "第1个审核人id")]
    [DisplayName("第1个审核人id")]
    [SugarColumn(ColumnDescription = "第1个审核人id", DefaultValue = "0")]
    public virtual long Audit1By { get; set; }

    /// <summary>
    /// 第1个审核人姓名
    /// </summary>
    [Display(Name = "第1个审核人姓名")]
    [DisplayName("第1个审核人姓名")]
    [SugarColumn(ColumnDescription = "第1个审核人姓名", DefaultValue = "", Length = 192)]
    [MaxLength(192)]
    public virtual string Audit1Name { get; set; }

    /// <summary>
    /// 第1个审核人结果:1通过;2拒绝
    /// </summary>
    [Display(Name = "第1个审核人结果:1通过;2拒绝")]
    [DisplayName("第1个审核人结果:1通过;2拒绝")]
    [SugarColumn(ColumnDescription = "第1个审核人结果:1通过;2拒绝", DefaultValue = "0")]
    public virtual int Audit1Result { get; set; }
    /// <summary>
    /// 第1个审核人意见
    /// </summary>
    [Display(Name = "第1个审核人意见")]
    [DisplayName("第1个审核人意见")]
    [SugarColumn(ColumnDescription = "第1个审核人意见", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Audit1Remark { get; set; }
    /// <summary>
    /// 第1个审核人签名
    /// </summary>
    [Display(Name = "第1个审核人签名")]
    [DisplayName("第1个审核人签名")]
    [SugarColumn(ColumnDescription = "第1个审核人签名", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Audit1Sign { get; set; }
    /// <summary>
    /// 第2个审核人id
    /// </summary>
    [Display(Name = "第2个审核人id")]
    [DisplayName("第2个审核人id")]
    [SugarColumn(ColumnDescription = "第2个审核人id", DefaultValue = "0")]
    public virtual long Audit2By { get; set; }

    /// <summary>
    /// 第2个审核人姓名
    /// </summary>
    [Display(Name = "第2个审核人姓名")]
    [DisplayName("第2个审核人姓名")]
    [SugarColumn(ColumnDescription = "第2个审核人姓名", DefaultValue = "", Length = 192)]
    [MaxLength(192)]
    public virtual string Audit2Name { get; set; }

    /// <summary>
    /// 第2个审核人结果:1通过;2拒绝
    /// </summary>
    [Display(Name = "第2个审核人结果:1通过;2拒绝")]
    [DisplayName("第2个审核人结果:1通过;2拒绝")]
    [SugarColumn(ColumnDescription = "第2个审核人结果:1通过;2拒绝", DefaultValue = "0")]
    public virtual int Audit2Result { get; set; }
    /// <summary>
    /// 第2个审核人意见
    /// </summary>
    [Display(Name = "第2个审核人意见")]
    [DisplayName("第2个审核人意见")]
    [SugarColumn(ColumnDescription = "第2个审核人意见", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Audit2Remark { get; set; }
    /// <summary>
    /// 第2个审核人签名
    /// </summary>
    [Display(Name = "第2个审核人签名")]
    [DisplayName("第2个审核人签名")]
    [SugarColumn(ColumnDescription = "第2个审核人签名", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Audit2Sign { get; set; }
    /// <summary>
    /// 第3个审核人id
    /// </summary>
    [Display(Name = "第3个审核人id")]
    [DisplayName("第3个审核人id")]
    [SugarColumn(ColumnDescription = "第3个审核人id", DefaultValue = "0")]
    public virtual long Audit3By { get; set; }

    /// <summary>
    /// 第3个审核人姓名
    /// </summary>
    [Display(Name = "第3个审核人姓名")]
    [DisplayName("第3个审核人姓名")]
    [SugarColumn(ColumnDescription = "第3个审核人姓名", DefaultValue = "", Length = 192)]
    [MaxLength(192)]
    public virtual string Audit3Name { get; set; }

    /// <summary>
    /// 第3个审核人结果:1通过;2拒绝
    /// </summary>
    [Display(Name = "第3个审核人结果:1通过;2拒绝")]
    [DisplayName("第3个审核人结果:1通过;2拒绝")]
    [SugarColumn(ColumnDescription = "第3个审核人结果:1通过;2拒绝", DefaultValue = "0")]
    public virtual int Audit3Result { get; set; }
    /// <summary>
    /// 第3个审核人意见
    /// </summary>
    [Display(Name = "第3个审核人意见")]
    [DisplayName("第3个审核人意见")]
    [SugarColumn(ColumnDescription = "第3个审核人意见", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Audit3Remark { get; set; }
    /// <summary>
    /// 第3个审核人签名
    /// </summary>
    [Display(Name = "第3个审核人签名")]
    [DisplayName("第3个审核人签名")]
    [SugarColumn(ColumnDescription = "第3个审核人签名", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Audit3Sign { get; set; }
    /// <summary>
    /// 第4个审核人id
    /// </summary>
    [Display(Name = "第4个审核人id")]
    [DisplayName("第4个审核人id")]
    [SugarColumn(ColumnDescription = "第4个审核人id", DefaultValue = "0")]
    public virtual long Audit4By { get; set; }

    /// <summary>
    /// 第4个审核人姓名
    /// </summary>
    [Display(Name = "第4个审核人姓名")]
    [DisplayName("第4个审核人姓名")]
    [SugarColumn(ColumnDescription = "第4个审核人姓名", DefaultValue = "", Length = 192)]
    [MaxLength(192)]
    public virtual string Audit4Name { get; set; }

    /// <summary>
    /// 第4个审核人结果:1通过;2拒绝
    /// </summary>
    [Display(Name = "第4个审核人结果:1通过;2拒绝")]
    [DisplayName("第4个审核人结果:1通过;2拒绝")]
    [SugarColumn(ColumnDescription = "第4个审核人结果:1通过;2拒绝", DefaultValue = "0")]
    public virtual int Audit4Result { get; set; }
    /// <summary>
    /// 第4个审核人意见
    /// </summary>
    [Display(Name = "第4个审核人意见")]
    [DisplayName("第4个审核人意见")]
    [SugarColumn(ColumnDescription = "第4个审核人意见", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Audit4Remark { get; set; }
    /// <summary>
    /// 第4个审核人签名
    /// </summary>
    [Display(Name = "第4个审核人签名")]
    [DisplayName("第4个审核人签名")]
    [SugarColumn(ColumnDescription = "第4个审核人签名", DefaultValue = "", Length = 768)]
    [MaxLength(768)]
    public virtual string Audit4Sign { get; set; }

    /// <summary>
    /// 所属项目 ID
    /// </summary>
    [Display(Name = "所属项目 ID")]
    [DisplayName("所属项目 ID")]
    [SugarColumn(ColumnDescription = "所属项目 ID", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }

    /// <summary>
    /// 项目名称
    /// </summary>
    [Display(Name = "项目名称")]
    [DisplayName("项目名称")]
    [SugarColumn(ColumnDescription = "项目名称", DefaultValue = "", Length = 1024)]
    [MaxLength(1024)]
    public virtual string ProjectName { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    [Display(Name = "创建人")]
    [DisplayName("创建人")]
    [SugarColumn(ColumnDescription = "创建人", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
    public virtual long CreateBy { get; set; }

    /// <summary>
    /// 创建人姓名
    /// </summary>
    [Display(Name = "创建人姓名")]
    [DisplayName("创建人姓名")]
    [SugarColumn(ColumnDescription = "创建人姓名", DefaultValue = "", Length = 256, IsOnlyIgnoreUpdate = true)]
    [MaxLength(256)]
    public virtual string CreateUserName { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SugarColumn(ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>
    [Display(Name = "修改人")]
    [DisplayName("修改人")]
    [SugarColumn(ColumnDescription = "修改人", DefaultValue = "0")]
    public virtual long ModifyBy { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    [Display(Name = "修改时间")]
    [DisplayName("修改时间")]
    [SugarColumn(ColumnDescription = "修改时间", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime ModifyTime { get; set; }

    /// <summary>
    /// 采购订单项集合
    /// </summary>
    [Display(Name = "采购订单项集合")]
    [DisplayName("采购订单项集合")]
    [Navigate(NavigateType.OneToMany, nameof(PurchaseOrderDetail.OrderId))]
    public virtual List<PurchaseOrderDetail> Details { get; set; }

    /// <summary>
    /// 供应商信息
    /// </summary>
    [Display(Name = "供应商信息")]
    [DisplayName("供应商信息")]
    [Navigate(NavigateType.OneToOne, nameof(ProviderId))]
    public virtual Provider Provider { get; set; }

    /// <summary>
    /// 采购订单处理日志集合
    /// </summary>
    [Display(Name = "采购订单处理日志集合")]
    [DisplayName("采购订单处理日志集合")]
    [Navigate(NavigateType.OneToMany, nameof(PurchaseOrderProcess.OrderId))]
    public virtual List<PurchaseOrderProcess> Processes { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [SugarColumn(ColumnDescription = "备注", Length = 600)]
    public virtual string Remark { get; set; }

    /// <summary>
    /// 材料id（平台订单）
    /// </summary>
    [SugarColumn(ColumnDescription = "材料id（平台订单）", DefaultValue = "0")]
    public virtual long MaterialNameListId { get; set; }

    /// <summary>
    /// 订单编码（平台订单）
    /// </summary>
    [SugarColumn(ColumnDescription = "订单编码（平台订单）", Length = 600)]
    public virtual string Code { get; set; }

    /// <summary>
    /// 订购数量（平台订单）
    /// </summary>
    [SugarColumn(ColumnDescription = "订购数量（平台订单）", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal Num { get; set; }

    /// <summary>
    /// 暂存入库数量（平台订单）
    /// </summary>
    [SugarColumn(ColumnDescription = "暂存入库数量（平台订单）", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal InHoldNum { get; set; }

    /// <summary>
    /// 已入库数量（平台订单）
    /// </summary>
    [SugarColumn(ColumnDescription = "已入库数量（平台订单）", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal InNum { get; set; }

    /// <summary>
    /// 挂单标记
    /// </summary>
    [SugarColumn(ColumnDescription = "挂单标记", DefaultValue = "0")]
    public virtual int IsHold { get; set; }

    /// <summary>
    /// 调拨数量
    /// </summary>
    [SugarColumn(ColumnDescription = "调拨数量", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal TransferNum { get; set; }

    /// <summary>
    /// 订单仓库状态
    /// </summary>
    [SugarColumn(ColumnDescription = "订单仓库状态", DefaultValue = "0")]
    public virtual PurchaseState State { get; set; }

    /// <summary>
    /// 创建人id（平台订单）
    /// </summary>
    [SugarColumn(ColumnDescription = "创建人id（平台订单）", Length = 600)]
    public virtual string CreateUserId { get; set; }

    /// <summary>
    /// 经办人id
    /// </summary>
    [SugarColumn(ColumnDescription = "经办人id", Length = 600)]
    public virtual string CreateUserIdAt { get; set; }

    /// <summary>
    /// 部门id
    /// </summary>
    [SugarColumn(ColumnDescription = "部门id", DefaultValue = "0")]
    public virtual long DeptId { get; set; }

    /// <summary>
    /// 可修改人id集合
    /// </summary>
    [SugarColumn(ColumnDescription = "可修改人id集合")]
    public virtual List<string> UpdaterList { get; set; }

    /// <summary>
    /// 更新时间
    /// </summary>
    [SugarColumn(ColumnDescription = "更新时间", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime? UpdateTime { get; set; }

    /// <summary>
    /// 计划到货时间
    /// </summary>
    [SugarColumn(ColumnDescription = "计划到货时间", DefaultValue = "1753-01-01 00:00:00")]
    public virtual DateTime? InTime { get; set; }
}
