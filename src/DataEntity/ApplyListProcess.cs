using System;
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
    ///申领记录流程明细数据模型实体类
    ///</summary>
    [Serializable]
    [SqlSugar.SugarTable("apply_list_process", "申领记录流程明细表")]
    [System.ComponentModel.DataAnnotations.Schema.Table("apply_list_process")]
    [SysTable]
    [Description("申领记录流程明细数据模型实体类")]
    [System.ComponentModel.DisplayName("申领记录流程明细数据模型实体类")]
    public class ApplyListProcess : IDataEntity, ICreateUserName, ICreateUserId, ICreateTime, IProjectId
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
        /// 项目id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "项目id")]
        [System.ComponentModel.DisplayName("项目id")]
        [SqlSugar.SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 申领记录id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申领记录id")]
        [System.ComponentModel.DisplayName("申领记录id")]
        [SqlSugar.SugarColumn(ColumnName = "apply_list_id", ColumnDescription = "申领记录id", DefaultValue = "0")]
        public virtual long ApplyListId { get; set; }

        /// <summary>
        /// 结果
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "结果")]
        [System.ComponentModel.DisplayName("结果")]
        [SqlSugar.SugarColumn(ColumnName = "result", ColumnDescription = "结果", Length = 600)]
        [MaxLength(600)]
        public virtual string Result { get; set; }

        /// <summary>
        /// 意见
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "意见")]
        [System.ComponentModel.DisplayName("意见")]
        [SqlSugar.SugarColumn(ColumnName = "remark", ColumnDescription = "意见", Length = 600)]
        [MaxLength(600)]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领")]
        [System.ComponentModel.DisplayName("当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领")]
        [SqlSugar.SugarColumn(ColumnName = "apply_state", ColumnDescription = "当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库；10:已撤销申领", DefaultValue = "0")]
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
        /// 创建时间
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "创建时间")]
        [System.ComponentModel.DisplayName("创建时间")]
        [SqlSugar.SugarColumn(ColumnName = "create_time", ColumnDescription = "创建时间", DefaultValue = "1753-01-01 00:00:00", IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateTime { get; set; } = DateTime.Now;
    }
}
