/*
 * Maps one goods-acceptance entry to the checkin_record table, combining SqlSugar column mappings
 * with data-annotation metadata. A row ties a project, a material and an optional
 * purchase-deepening record and supplier to delivery details (plate, waybill, sea batch, purchase
 * code), the purchased, delivered and passed quantities, inspection flags, photo lists and the
 * operator. InSource and CheckinResult are typed as the GoodsSource and CheckInResult enums and
 * saved in integer columns whose default is 0. The class holds data only; the relation between
 * RealPurchaseNum, DeliveryNum and PassNum is left to the code that fills it.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SqlSugar;
using RenneVik.Attributes;
using RenneVik.Enums;

namespace RenneVik.Warehouse.DataEntity;

/// <summary>
/// Id has no IsIdentity, so the caller must supply a unique key before insert. PurchaseDeepenId and
/// ProviderId are nullable, so a row can exist with no purchase-deepening record or supplier. Each
/// photo field is one comma-joined string limited to 2000 characters, commas included. LocationDesc
/// is sized 2048 only in the SqlSugar mapping and has no MaxLength, so annotation checks do not
/// catch overlong text. Creator columns are IsOnlyIgnoreUpdate and stay unchanged on update. The
/// last five properties have only SqlSugar mappings, and their counts are integers while the
/// quantities above keep two decimals.
/// </summary>
[Serializable]
[SugarTable("checkin_record", "验收记录表")]
[Table("checkin_record")]
[SysTableAttribute]
[Description("验收记录数据模型实体类")]
[DisplayName("验收记录数据模型实体类")]
public class CheckinRecord : IDataEntity, ICreateUserName, ICreateUserId, ICreateTime, IProjectId
{
    /// <summary>
    /// id
    /// </summary>
    [Key]
    [Required]
    [Display(Name = "id")]
    [DisplayName("id")]
    [SugarColumn(ColumnName = "id", ColumnDescription = "id",IsPrimaryKey = true)]
    public virtual long Id { get; set; }
    
    /// <summary>
    /// 采购深化记录id
    /// </summary>
    [Display(Name = "采购深化记录id")]
    [DisplayName("采购深化记录id")]
    [SugarColumn(ColumnName = "purchase_deepen_id", ColumnDescription = "采购深化记录id", DefaultValue = "0")]
    public virtual long? PurchaseDeepenId { get; set; }
    
    /// <summary>
    /// 项目id
    /// </summary>
    [Display(Name = "项目id")]
    [DisplayName("项目id")]
    [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
    public virtual long ProjectId { get; set; }
    
    /// <summary>
    /// 货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采
    /// </summary>
    [Display(Name = "货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采")]
    [DisplayName("货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采")]
    [SugarColumn(ColumnName = "in_source", ColumnDescription = "货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采",
        DefaultValue = "0")]
    public virtual GoodsSource InSource { get; set; }
    
    /// <summary>
    /// 采购批次
    /// </summary>
    [Display(Name = "采购批次")]
    [DisplayName("采购批次")]
    [SugarColumn(ColumnName = "purchase_batch_no", ColumnDescription = "采购批次", Length = 200)]
    [MaxLength(200)]
    public virtual string PurchaseBatchNo { get; set; }
    
    /// <summary>
    /// 材料id
    /// </summary>
    [Display(Name = "材料id")]
    [DisplayName("材料id")]
    [SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id", DefaultValue = "0")]
    public virtual long MaterialNameListId { get; set; }
    
    /// <summary>
    /// 供应商id
    /// </summary>
    [Display(Name = "供应商id")]
    [DisplayName("供应商id")]
    [SugarColumn(ColumnName = "provider_id", ColumnDescription = "供应商id", DefaultValue = "0")]
    public virtual long? ProviderId { get; set; }
    
    /// <summary>
    /// 车牌号
    /// </summary>
    [Display(Name = "车牌号")]
    [DisplayName("车牌号")]
    [SugarColumn(ColumnName = "plate_no", ColumnDescription = "车牌号", Length = 200)]
    [MaxLength(200)]
    public virtual string PlateNo { get; set; }
    
    /// <summary>
    /// 路单号
    /// </summary>
    [Display(Name = "路单号")]
    [DisplayName("路单号")]
    [SugarColumn(ColumnName = "no", ColumnDescription = "路单号", Length = 200)]
    [MaxLength(200)]
    public virtual string No { get; set; }
    
    /// <summary>
    /// 海运批号
    /// </summary>
    [Display(Name = "海运批号")]
    [DisplayName("海运批号")]
    [SugarColumn(ColumnName = "sea_transportation_batch_no", ColumnDescription = "海运批号", Length = 200)]
    [MaxLength(200)]
    public virtual string SeaTransportationBatchNo { get; set; }
    
    /// <summary>
    /// 采购编码号
    /// </summary>
    [Display(Name = "采购编码号")]
    [DisplayName("采购编码号")]
    [SugarColumn(ColumnName = "purchase_code", ColumnDescription = "采购编码号", Length = 200)]
    [MaxLength(200)]
    public virtual string PurchaseCode { get; set; }
    
    /// <summary>
    /// 采购数量
    /// </summary>
    [Display(Name = "采购数量")]
    [DisplayName("采购数量")]
    [SugarColumn(ColumnName = "real_purchase_num", ColumnDescription = "采购数量",DefaultValue = "0.00",DecimalDigits = 2)]
    public virtual decimal RealPurchaseNum { get; set; }
    
    /// <summary>
    /// 配送数量
    /// </summary>
    [Display(Name = "配送数量")]
    [DisplayName("配送数量")]
    [SugarColumn(ColumnName = "delivery_num", ColumnDescription = "配送数量",DefaultValue = "0.00",DecimalDigits = 2)]
    public virtual decimal DeliveryNum { get; set; }
    
    /// <summary>
    /// 合格数量
    /// </summary>
    [Display(Name = "合格数量")]
    [DisplayName("合格数量")]
    [SugarColumn(ColumnName = "pass_num", ColumnDescription = "合格数量",DefaultValue = "0.00",DecimalDigits = 2)]
    public virtual decimal PassNum { get; set; }
    
    /// <summary>
    /// 是否可以退货，1是，0否
    /// </summary>
    [Display(Name = "是否可以退货，1是，0否")]
    [DisplayName("是否可以退货，1是，0否")]
    [SugarColumn(ColumnName = "can_refund", ColumnDescription = "是否可以退货，1是，0否", DefaultValue = "0")]
    public virtual int CanRefund { get; set; }
    
    /// <summary>
    /// 是否可以补货，1是，0否
    /// </summary>
    [Display(Name = "是否可以补货，1是，0否")]
    [DisplayName("是否可以补货，1是，0否")]
    [SugarColumn(ColumnName = "can_replenish", ColumnDescription = "是否可以补货，1是，0否", DefaultValue = "0")]
    public virtual int CanReplenish { get; set; }
    
    /// <summary>
    /// 规格匹配，1是，0否
    /// </summary>
    [Display(Name = "规格匹配，1是，0否")]
    [DisplayName("规格匹配，1是，0否")]
    [SugarColumn(ColumnName = "size_match", ColumnDescription = "规格匹配，1是，0否", DefaultValue = "0")]
    public virtual int? SizeMatch { get; set; }
    
    /// <summary>
    /// 外观完好，1是，0否
    /// </summary>
    [Display(Name = "外观完好，1是，0否")]
    [DisplayName("外观完好，1是，0否")]
    [SugarColumn(ColumnName = "appearance_good", ColumnDescription = "外观完好，1是，0否", DefaultValue = "0")]
    public virtual int? AppearanceGood { get; set; }
    
    /// <summary>
    /// 外观规格描述
    /// </summary>
    [Display(Name = "外观规格描述")]
    [DisplayName("外观规格描述")]
    [SugarColumn(ColumnName = "appearance_desc", ColumnDescription = "外观规格描述",Length = 65535)]
    [MaxLength(65535)]
    public virtual string AppearanceDesc { get; set; }
    
    /// <summary>
    /// 物料照片,多个之间用逗号分割
    /// </summary>
    [Display(Name = "物料照片,多个之间用逗号分割")]
    [DisplayName("物料照片,多个之间用逗号分割")]
    [SugarColumn(ColumnName = "material_photo_url", ColumnDescription = "物料照片,多个之间用逗号分割", Length = 2000)]
    [MaxLength(2000)]
    public virtual string MaterialPhotoUrl { get; set; }
    
    /// <summary>
    /// 路单照片,多个之间用逗号分割
    /// </summary>
    [Display(Name = "路单照片,多个之间用逗号分割")]
    [DisplayName("路单照片,多个之间用逗号分割")]
    [SugarColumn(ColumnName = "no_photo_url", ColumnDescription = "路单照片,多个之间用逗号分割", Length = 2000)]
    [MaxLength(2000)]
    public virtual string NoPhotoUrl { get; set; }

    /// <summary>
    /// 验收凭证,多个之间用逗号分割
    /// </summary>
    [Display(Name = "验收凭证,多个之间用逗号分割")]
    [DisplayName("验收凭证,多个之间用逗号分割")]
    [SugarColumn(ColumnName = "checkin_photo_url", ColumnDescription = "验收凭证,多个之间用逗号分割", Length = 2000)]
    [MaxLength(2000)]
    public virtual string CheckinPhotoUrl { get; set; }
    

    /// <summary>
    /// 其它附件,多个之间用逗号分割
    /// </summary>
    [Display(Name = "其它附件,多个之间用逗号分割")]
    [DisplayName("其它附件,多个之间用逗号分割")]
    [SugarColumn(ColumnName = "other_photo_url", ColumnDescription = "其它附件,多个之间用逗号分割", Length = 2000)]
    [MaxLength(2000)]
    public virtual string OtherPhotoUrl { get; set; }
    
    /// <summary>
    /// 验收结果：1部分验收，2全部验收
    /// </summary>
    [Display(Name = "验收结果：1部分验收，2全部验收")]
    [DisplayName("验收结果：1部分验收，2全部验收")]
    [SugarColumn(ColumnName = "checkin_result", ColumnDescription = "验收结果：1部分验收，2全部验收",DefaultValue = "0")]
    public virtual CheckInResult CheckinResult { get; set; }
    
    /// <summary>
    /// 是否二次验收：0否，1是
    /// </summary>
    [Display(Name = "是否二次验收：0否，1是")]
    [DisplayName("是否二次验收：0否，1是")]
    [SugarColumn(ColumnName = "is_second_checkin", ColumnDescription = "是否二次验收：0否，1是",DefaultValue = "0")]
    public virtual int IsSecondCheckin { get; set; }
    
    /// <summary>
    /// 存放地/仓库号 入库数量
    /// </summary>
    [Display(Name = "存放地/仓库号 入库数量")]
    [DisplayName("存放地/仓库号 入库数量")]
    [SugarColumn(ColumnName = "location_desc", ColumnDescription = "存放地/仓库号 入库数量",Length = 2048)]
    public virtual string LocationDesc { get; set; }

    /// <summary>
    /// 采购单价
    /// </summary>
    [Display(Name = "采购单价")]
    [DisplayName("采购单价")]
    [SugarColumn(ColumnName = "single_price", ColumnDescription = "采购单价", DefaultValue = "0", DecimalDigits = 2)]
    public virtual decimal? SinglePrice { get; set; }
    
    /// <summary>
    /// 操作人账号
    /// </summary>
    [Display(Name = "操作人账号")]
    [DisplayName("操作人账号")]
    [SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号",Length = 80,IsOnlyIgnoreUpdate = true)]
    [MaxLength(80)]
    public virtual string CreateUserId { get; set; }
    
    /// <summary>
    /// 操作人姓名
    /// </summary>
    [Display(Name = "操作人姓名")]
    [DisplayName("操作人姓名")]
    [SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名",Length = 200,IsOnlyIgnoreUpdate = true)]
    [MaxLength(200)]
    public virtual string CreateUserName { get; set; }
    
    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    [DisplayName("创建时间")]
    [SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间",IsOnlyIgnoreUpdate = true)]
    public virtual DateTime CreateTime { get; set; } = DateTime.Now;

    /// <summary>
    /// 客户id
    /// </summary>
    [SugarColumn(ColumnName = "main_customer_id", ColumnDescription = "客户id", DefaultValue = "0")]
    public virtual long MainCustomerId { get; set; }

    /// <summary>
    /// 产品id
    /// </summary>
    [SugarColumn(ColumnName = "product_id", ColumnDescription = "产品id", DefaultValue = "0")]
    public virtual long ProductId { get; set; }

    /// <summary>
    /// 合格数
    /// </summary>
    [SugarColumn(ColumnName = "qualified_count", ColumnDescription = "合格数", DefaultValue = "0")]
    public virtual int QualifiedCount { get; set; }

    /// <summary>
    /// 问题数
    /// </summary>
    [SugarColumn(ColumnName = "problem_count", ColumnDescription = "问题数", DefaultValue = "0")]
    public virtual int ProblemCount { get; set; }

    /// <summary>
    /// 不合格数
    /// </summary>
    [SugarColumn(ColumnName = "ng_count", ColumnDescription = "不合格数", DefaultValue = "0")]
    public virtual int NgCount { get; set; }
}
