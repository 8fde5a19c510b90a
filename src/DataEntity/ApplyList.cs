using System;
using System.Collections.Generic;
using System.ComponentModel;
using RenneVik.Enums;
using RenneVik.Attributes;
using Furion.DatabaseAccessor;
using RenneVik.DbBases;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik;
using SqlSugar;

namespace RenneVik.Warehouse.DataEntity
{
    ///<summary>
    ///申领记录数据模型实体类
    ///</summary>
    [Serializable]
    [SqlSugar.SugarTable("apply_list", "申领记录表")]
    [System.ComponentModel.DataAnnotations.Schema.Table("apply_list")]
    [SysTable]
    [Description("申领记录数据模型实体类")]
    [System.ComponentModel.DisplayName("申领记录数据模型实体类")]
    public class ApplyList : IDataEntity, ICreateUserName, ICreateUserId, ICreateTime, IProjectId
    {
        /// <summary>
        /// Id
        ///</summary> 
        [Key, Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "id")]
        [System.ComponentModel.DisplayName("id")]
        [SqlSugar.SugarColumn(ColumnName = "id", ColumnDescription = "id", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 外部id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "外部id")]
        [System.ComponentModel.DisplayName("外部id")]
        [SqlSugar.SugarColumn(ColumnName = "outer_id", ColumnDescription = "外部id", Length = 150)]
        [MaxLength(150)]
        public virtual string OuterId { get; set; }

        /// <summary>
        /// 是否汇总：0 否；1 是；
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "是否汇总：0 否；1 是；")]
        [System.ComponentModel.DisplayName("是否汇总：0 否；1 是；")]
        [SqlSugar.SugarColumn(ColumnName = "is_collect", ColumnDescription = "是否汇总：0 否；1 是；", DefaultValue = "1")]
        public virtual bool IsCollect { get; set; }

        /// <summary>
        /// 是否自动审核通过：1是，0否
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "是否自动审核通过：1是，0否")]
        [System.ComponentModel.DisplayName("是否自动审核通过：1是，0否")]
        [SqlSugar.SugarColumn(ColumnName = "auto_pass", ColumnDescription = "是否自动审核通过：1是，0否", DefaultValue = "0")]
        public virtual int AutoPass { get; set; }

        /// <summary>
        /// 项目id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "项目id")]
        [System.ComponentModel.DisplayName("项目id")]
        [SqlSugar.SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 创建月份，格式yyyyMM
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "创建月份，格式yyyyMM")]
        [System.ComponentModel.DisplayName("创建月份，格式yyyyMM")]
        [SqlSugar.SugarColumn(ColumnName = "month", ColumnDescription = "创建月份，格式yyyyMM", DefaultValue = "0")]
        public virtual int Month { get; set; }

        /// <summary>
        /// 材料id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "材料id")]
        [System.ComponentModel.DisplayName("材料id")]
        [SqlSugar.SugarColumn(ColumnName = "material_name_list_id", ColumnDescription = "材料id", DefaultValue = "0")]
        public virtual long MaterialNameListId { get; set; }

        /// <summary>
        /// 申领数量
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申领数量")]
        [System.ComponentModel.DisplayName("申领数量")]
        [SqlSugar.SugarColumn(ColumnName = "apply_num", ColumnDescription = "申领数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal ApplyNum { get; set; }

        /// <summary>
        /// 审批数量
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "审批数量")]
        [System.ComponentModel.DisplayName("审批数量")]
        [SqlSugar.SugarColumn(ColumnName = "audit_num", ColumnDescription = "审批数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal? AuditNum { get; set; }

        /// <summary>
        /// 使用部位
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "使用部位")]
        [System.ComponentModel.DisplayName("使用部位")]
        [SqlSugar.SugarColumn(ColumnName = "use_by", ColumnDescription = "使用部位", Length = 600)]
        [MaxLength(600)]
        public virtual string UseBy { get; set; }

        /// <summary>
        /// 用途
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "用途")]
        [System.ComponentModel.DisplayName("用途")]
        [SqlSugar.SugarColumn(ColumnName = "usage", ColumnDescription = "用途", Length = 600)]
        [MaxLength(600)]
        public virtual string Usage { get; set; }

        /// <summary>
        /// 审核结果：1通过，2拒绝
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "审核结果：1通过，2拒绝")]
        [System.ComponentModel.DisplayName("审核结果：1通过，2拒绝")]
        [SqlSugar.SugarColumn(ColumnName = "audit_result", ColumnDescription = "审核结果：1通过，2拒绝", DefaultValue = "0")]
        public virtual int? AuditResult { get; set; }

        /// <summary>
        /// 审核理由
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "审核理由")]
        [System.ComponentModel.DisplayName("审核理由")]
        [SqlSugar.SugarColumn(ColumnName = "audit_reason", ColumnDescription = "审核理由", Length = 600)]
        [MaxLength(600)]
        public virtual string AuditReason { get; set; }

        /// <summary>
        /// 仓库审核签名 
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "仓库审核签名")]
        [System.ComponentModel.DisplayName("仓库审核签名")]
        [SqlSugar.SugarColumn(ColumnName = "audit_sign_url", ColumnDescription = "仓库审核签名url", Length = 200)]
        [MaxLength(200)]
        public virtual string AuditSignUrl { get; set; }

        /// <summary>
        /// 仓库审核人员id，只有是领取类型的才可能有值
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "仓库审核人员id，只有是领取类型的才可能有值")]
        [System.ComponentModel.DisplayName("仓库审核人员id，只有是领取类型的才可能有值")]
        [SqlSugar.SugarColumn(ColumnName = "warehouse_audit_user_id", ColumnDescription = "仓库审核人员id，只有是领取类型的才可能有值", Length = 60)]
        [MaxLength(60)]
        public virtual string WarehouseAuditUserId { get; set; }

        /// <summary>
        /// 类型:1领用；2:采购
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "类型:1领用；2:采购")]
        [System.ComponentModel.DisplayName("类型:1领用；2:采购")]
        [SqlSugar.SugarColumn(ColumnName = "apply_type", ColumnDescription = "类型:1领用；2:采购", DefaultValue = "0")]
        public virtual ApplyType ApplyType { get; set; }

        /// <summary>
        /// 申请状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申请状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领")]
        [System.ComponentModel.DisplayName("申请状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领")]
        [SqlSugar.SugarColumn(ColumnName = "apply_state", ColumnDescription = "申请状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领", DefaultValue = "0")]
        public virtual ApplyStatus ApplyState { get; set; }

        /// <summary>
        /// 操作人帐号
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "操作人账号")]
        [System.ComponentModel.DisplayName("操作人账号")]
        [SqlSugar.SugarColumn(ColumnName = "create_user_id", ColumnDescription = "操作人账号", DefaultValue = "", Length = 60, IsOnlyIgnoreUpdate = true)]
        [MaxLength(60)]
        public virtual string CreateUserId { get; set; }

        /// <summary>
        /// 操作人名称
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "操作人姓名")]
        [System.ComponentModel.DisplayName("操作人姓名")]
        [SqlSugar.SugarColumn(ColumnName = "create_user_name", ColumnDescription = "操作人姓名", DefaultValue = "", Length = 60, IsOnlyIgnoreUpdate = true)]
        [MaxLength(60)]
        public virtual string CreateUserName { get; set; }

        /// <summary>
        /// 申领人id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申领人id")]
        [System.ComponentModel.DisplayName("申领人id")]
        [SqlSugar.SugarColumn(ColumnName = "take_user_id", ColumnDescription = "申领人id", Length = 60)]
        [MaxLength(60)]
        public virtual string TakeUserId { get; set; }

        /// <summary>
        /// 申领人姓名
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申领人姓名")]
        [System.ComponentModel.DisplayName("申领人姓名")]
        [SqlSugar.SugarColumn(ColumnName = "take_user_name", ColumnDescription = "申领人姓名", Length = 300)]
        [MaxLength(300)]
        public virtual string TakeUserName { get; set; }

        /// <summary>
        /// 申领人所在班组id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申领人所在班组id")]
        [System.ComponentModel.DisplayName("申领人所在班组id")]
        [SqlSugar.SugarColumn(ColumnName = "take_user_team_id", ColumnDescription = "申领人所在班组id", Length = 300)]
        [MaxLength(300)]
        public virtual string TakeUserTeamId { get; set; }

        /// <summary>
        /// 申领人所在班组姓名
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申领人所在班组姓名")]
        [System.ComponentModel.DisplayName("申领人所在班组姓名")]
        [SqlSugar.SugarColumn(ColumnName = "take_user_team_name", ColumnDescription = "申领人所在班组姓名", Length = 300)]
        [MaxLength(300)]
        public virtual string TakeUserTeamName { get; set; }

        /// <summary>
        /// 使用部位Id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "使用部位Id")]
        [System.ComponentModel.DisplayName("使用部位Id")]
        [SqlSugar.SugarColumn(ColumnName = "use_by_id", ColumnDescription = "使用部位Id", Length = 600)]
        [MaxLength(600)]
        public virtual string UseById { get; set; }

        /// <summary>
        /// 是否已经点过申领，1是，0否
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "是否已经点过申领，1是，0否")]
        [System.ComponentModel.DisplayName("是否已经点过申领，1是，0否")]
        [SqlSugar.SugarColumn(ColumnName = "apply_clicked", ColumnDescription = "是否已经点过申领，1是，0否", DefaultValue = "0")]
        public virtual int ApplyClicked { get; set; }

        /// <summary>
        /// 是否已经出库清点：1是，0否
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "是否已经出库清点：1是，0否")]
        [System.ComponentModel.DisplayName("是否已经出库清点：1是，0否")]
        [SqlSugar.SugarColumn(ColumnName = "out_counted", ColumnDescription = "是否已经出库清点：1是，0否", DefaultValue = "0")]
        public virtual int OutCounted { get; set; }

        /// <summary>
        /// 审核流程集合辅助字段
        ///</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "审核流程集合")]
        [System.ComponentModel.DisplayName("审核流程集合")]
        [SqlSugar.Navigate(NavigateType.OneToMany, "SubjectId", nameof(Id), "SceneId=5")]
        public virtual List<AuditProcess> AuditProcesses { get; set; } = null;

        /// <summary>
        /// 创建时间
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "创建时间")]
        [System.ComponentModel.DisplayName("创建时间")]
        [SqlSugar.SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 希望到达时间
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "希望送达")]
        [System.ComponentModel.DisplayName("希望送达")]
        [SqlSugar.SugarColumn(ColumnName = "hope_arrive_time", ColumnDescription = "希望送达")]
        public virtual DateTime? HopeArriveTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 出库数量
        /// </summary>
        [SugarColumn(ColumnName = "out_num", ColumnDescription = "出库数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal? OutNum { get; set; }

        /// <summary>
        /// 采购数量
        /// </summary>
        [SugarColumn(ColumnName = "purchase_num", ColumnDescription = "采购数量", DefaultValue = "0", DecimalDigits = 2)]
        public virtual decimal? PurchaseNum { get; set; }

        /// <summary>
        /// 年份
        /// </summary>
        [SugarColumn(ColumnName = "year", ColumnDescription = "年份", DefaultValue = "0")]
        public virtual int Year { get; set; }

        /// <summary>
        /// 是否当月
        /// </summary>
        [SugarColumn(ColumnName = "is_curreny_month", ColumnDescription = "是否当月", DefaultValue = "false")]
        public virtual bool IsCurrenyMonth { get; set; }

        /// <summary>
        /// 存放位置（不是列）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public virtual List<LocationItem> LocationItems { get; set; }

        /// <summary>
        /// 带名称的存放位置
        /// </summary>
        [SugarColumn(ColumnName = "location_items_with_name", ColumnDescription = "带名称的存放位置", Length = 600)]
        public virtual string LocationItemsWithName { get; set; }

        /// <summary>
        /// 采购人
        /// </summary>
        [SugarColumn(ColumnName = "buy_by", ColumnDescription = "采购人", Length = 600)]
        public virtual string BuyBy { get; set; }

        /// <summary>
        /// 计划采购时间
        /// </summary>
        [SugarColumn(ColumnName = "plan_purchase_time", ColumnDescription = "计划采购时间")]
        public virtual DateTime? PlanPurchaseTime { get; set; }

        /// <summary>
        /// 实际采购时间
        /// </summary>
        [SugarColumn(ColumnName = "actual_purchase_time", ColumnDescription = "实际采购时间")]
        public virtual DateTime? ActualPurchaseTime { get; set; }

        /// <summary>
        /// 到货时间
        /// </summary>
        [SugarColumn(ColumnName = "arrival_time", ColumnDescription = "到货时间")]
        public virtual DateTime? ArrivalTime { get; set; }

        /// <summary>
        /// 入库时间
        /// </summary>
        [SugarColumn(ColumnName = "entry_time", ColumnDescription = "入库时间")]
        public virtual DateTime? EntryTime { get; set; }

        /// <summary>
        /// 出库时间
        /// </summary>
        [SugarColumn(ColumnName = "out_time", ColumnDescription = "出库时间")]
        public virtual DateTime? OutTime { get; set; }

        /// <summary>
        /// 申领时间
        /// </summary>
        [SugarColumn(ColumnName = "apply_time", ColumnDescription = "申领时间", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime ApplyTime { get; set; }

        /// <summary>
        /// 流程路径
        /// </summary>
        [SugarColumn(ColumnName = "path", ColumnDescription = "流程路径", Length = 600)]
        public virtual string Path { get; set; }

        /// <summary>
        /// 上一审核人id
        /// </summary>
        [SugarColumn(ColumnName = "previous_id_list", ColumnDescription = "上一审核人id", Length = 600)]
        public virtual string PreviousIdList { get; set; }

        /// <summary>
        /// 上一审核人
        /// </summary>
        [SugarColumn(ColumnName = "previous_name_list", ColumnDescription = "上一审核人", Length = 600)]
        public virtual string PreviousNameList { get; set; }

        /// <summary>
        /// 下一审核人id
        /// </summary>
        [SugarColumn(ColumnName = "next_id_list", ColumnDescription = "下一审核人id", Length = 600)]
        public virtual string NextIdList { get; set; }

        /// <summary>
        /// 下一审核人
        /// </summary>
        [SugarColumn(ColumnName = "next_name_list", ColumnDescription = "下一审核人", Length = 600)]
        public virtual string NextNameList { get; set; }

        /// <summary>
        /// 流程节点级别
        /// </summary>
        [SugarColumn(ColumnName = "nucleus_level", ColumnDescription = "流程节点级别", DefaultValue = "0")]
        public virtual int NucleusLevel { get; set; }

        /// <summary>
        /// 申领图片
        /// </summary>
        [SugarColumn(ColumnName = "apply_pics", ColumnDescription = "申领图片", Length = 600)]
        public virtual string ApplyPics { get; set; }

        /// <summary>
        /// 数据状态
        /// </summary>
        [SugarColumn(ColumnName = "data_state", ColumnDescription = "数据状态", DefaultValue = "0")]
        public virtual int DataState { get; set; }

        /// <summary>
        /// 仓库id
        /// </summary>
        [SugarColumn(ColumnName = "warehouse_id", ColumnDescription = "仓库id", DefaultValue = "0")]
        public virtual long WarehouseId { get; set; }

        /// <summary>
        /// 施工标段id
        /// </summary>
        [SugarColumn(ColumnName = "construction_section_id", ColumnDescription = "施工标段id", DefaultValue = "0")]
        public virtual long ConstructionSectionId { get; set; }

        /// <summary>
        /// 区域id
        /// </summary>
        [SugarColumn(ColumnName = "area_id", ColumnDescription = "区域id", DefaultValue = "0")]
        public virtual long AreaId { get; set; }

        /// <summary>
        /// 分部工程id
        /// </summary>
        [SugarColumn(ColumnName = "section_engineering_id", ColumnDescription = "分部工程id", DefaultValue = "0")]
        public virtual long SectionEngineeringId { get; set; }

        /// <summary>
        /// 仓库审核签名
        /// </summary>
        [SugarColumn(ColumnName = "warehouse_audit_sign_url", ColumnDescription = "仓库审核签名", Length = 600)]
        public virtual string WarehouseAuditSignUrl { get; set; }

        /// <summary>
        /// 审批人签名
        /// </summary>
        [SugarColumn(ColumnName = "approver_audit_sign_url", ColumnDescription = "审批人签名", Length = 600)]
        public virtual string ApproverAuditSignUrl { get; set; }

        /// <summary>
        /// 是否待申领生成
        /// </summary>
        [SugarColumn(ColumnName = "is_waiting_apply", ColumnDescription = "是否待申领生成", DefaultValue = "false")]
        public virtual bool IsWaitingApply { get; set; }

        /// <summary>
        /// 编码名称
        /// </summary>
        [SugarColumn(ColumnName = "code_name", ColumnDescription = "编码名称", Length = 600)]
        public virtual string CodeName { get; set; }

        /// <summary>
        /// 部位
        /// </summary>
        [SugarColumn(ColumnName = "position", ColumnDescription = "部位", Length = 600)]
        public virtual string Position { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        [SugarColumn(ColumnName = "material_code", ColumnDescription = "物料编码", Length = 600)]
        public virtual string MaterialCode { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        [SugarColumn(ColumnName = "material_name", ColumnDescription = "物料名称", Length = 600)]
        public virtual string MaterialName { get; set; }

        /// <summary>
        /// 物料规格
        /// </summary>
        [SugarColumn(ColumnName = "material_spec", ColumnDescription = "物料规格", Length = 600)]
        public virtual string MaterialSpec { get; set; }

        /// <summary>
        /// 物料固定编码
        /// </summary>
        [SugarColumn(ColumnName = "material_fixed_code", ColumnDescription = "物料固定编码", Length = 600)]
        public virtual string MaterialFixedCode { get; set; }

        /// <summary>
        /// 申购来源（采购计划id）
        /// </summary>
        [SugarColumn(ColumnName = "app_source", ColumnDescription = "申购来源（采购计划id）", DefaultValue = "0")]
        public virtual long AppSource { get; set; }

        /// <summary>
        /// 申购来源id
        /// </summary>
        [SugarColumn(ColumnName = "app_source_id", ColumnDescription = "申购来源id", DefaultValue = "0")]
        public virtual long AppSourceId { get; set; }

        /// <summary>
        /// 建议用量
        /// </summary>
        [SugarColumn(ColumnName = "recommended_usage", ColumnDescription = "建议用量", Length = 600)]
        public virtual string RecommendedUsage { get; set; }

        /// <summary>
        /// 物料类型id
        /// </summary>
        [SugarColumn(ColumnName = "material_type_id", ColumnDescription = "物料类型id", DefaultValue = "0")]
        public virtual long MaterialTypeId { get; set; }

        /// <summary>
        /// CBP 任务卡片id
        /// </summary>
        [SugarColumn(ColumnName = "card_id", ColumnDescription = "CBP 任务卡片id", DefaultValue = "0")]
        public virtual long CardId { get; set; }

        /// <summary>
        /// 申领标记
        /// </summary>
        [SugarColumn(ColumnName = "apply_flag", ColumnDescription = "申领标记", DefaultValue = "0")]
        public virtual ApplyFlag ApplyFlag { get; set; }

        /// <summary>
        /// 是否流程中
        /// </summary>
        [SugarColumn(ColumnName = "is_process", ColumnDescription = "是否流程中", DefaultValue = "false")]
        public virtual bool IsProcess { get; set; }
    }
}
