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
    ///ApplyObject数据模型实体类
    ///</summary>
    [Serializable]
    [SqlSugar.SugarTable("ApplyObject", "ApplyObject表")]
    [System.ComponentModel.DataAnnotations.Schema.Table("ApplyObject")]
    [SysTable]
    [Description("ApplyObject数据模型实体类")]
    [System.ComponentModel.DisplayName("ApplyObject数据模型实体类")]
    public class ApplyObject : IDataEntity, ITeamName, ITeamId
    {
        /// <summary>
        /// Id
        ///</summary> 
        [Key, Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "id")]
        [System.ComponentModel.DisplayName("id")]
        [SqlSugar.SugarColumn(ColumnDescription = "id", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 申领记录id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申领记录id")]
        [System.ComponentModel.DisplayName("申领记录id")]
        [SqlSugar.SugarColumn(ColumnDescription = "申领记录id", DefaultValue = "0")]
        public virtual long ApplyListId { get; set; }

        /// <summary>
        /// 出库记录ID
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "领用记录ID")]
        [System.ComponentModel.DisplayName("领用记录ID")]
        [SqlSugar.SugarColumn(ColumnDescription = "领用记录ID", DefaultValue = "0")]
        public virtual long OutRecordId { get; set; }

        /// <summary>
        /// 状态：0 待领；1：已领用
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "状态：0 待领；1：已领用")]
        [System.ComponentModel.DisplayName("状态：0 待领；1：已领用")]
        [SqlSugar.SugarColumn(ColumnDescription = "状态：0 待领；1：已领用", DefaultValue = "0")]
        public virtual int State { get; set; }

        /// <summary>
        /// 申领数量
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "申领数量")]
        [System.ComponentModel.DisplayName("申领数量")]
        [SqlSugar.SugarColumn(ColumnDescription = "申领数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal ApplyNum { get; set; }

        /// <summary>
        /// 审批数量
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "审批数量")]
        [System.ComponentModel.DisplayName("审批数量")]
        [SqlSugar.SugarColumn(ColumnDescription = "审批数量", DefaultValue = "0.00", DecimalDigits = 2)]
        public virtual decimal AuditNum { get; set; }

        /// <summary>
        /// 对象ID
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "对象ID")]
        [System.ComponentModel.DisplayName("对象ID")]
        [SqlSugar.SugarColumn(ColumnDescription = "对象ID", DefaultValue = "0")]
        public virtual long UserId { get; set; }

        /// <summary>
        /// 对象名称
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "对象名称")]
        [System.ComponentModel.DisplayName("对象名称")]
        [SqlSugar.SugarColumn(ColumnDescription = "对象名称", DefaultValue = "", Length = 512)]
        [MaxLength(512)]
        public virtual string UserName { get; set; }

        /// <summary>
        /// 班组ID
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "班组ID")]
        [System.ComponentModel.DisplayName("班组ID")]
        [SqlSugar.SugarColumn(ColumnDescription = "班组ID", DefaultValue = "0")]
        public virtual long TeamId { get; set; }

        /// <summary>
        /// 班组名称
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "班组名称")]
        [System.ComponentModel.DisplayName("班组名称")]
        [SqlSugar.SugarColumn(ColumnDescription = "班组名称", DefaultValue = "", Length = 512)]
        [MaxLength(512)]
        public virtual string TeamName { get; set; }

        /// <summary>
        /// 领用时间
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "领用时间")]
        [System.ComponentModel.DisplayName("领用时间")]
        [SqlSugar.SugarColumn(ColumnDescription = "领用时间", DefaultValue = "1753-01-01 00:00:00")]
        public virtual DateTime DrawTime { get; set; }

        /// <summary>
        /// 类型：1班组；2个人（未设置时按 UserId、TeamId 取，下同）
        /// </summary>
        [SugarColumn(ColumnDescription = "类型：1班组；2个人", DefaultValue = "0")]
        public virtual int TypeId { get => _typeId > 0 ? _typeId : UserId > 0 ? 2 : TeamId > 0 ? 1 : 0; set => _typeId = value; }
        private int _typeId;

        /// <summary>
        /// 领用对象名称
        /// </summary>
        [SugarColumn(ColumnDescription = "领用对象名称", Length = 600)]
        public virtual string CollectName { get => _collectName ?? (UserId > 0 ? UserName : TeamId > 0 ? TeamName : null); set => _collectName = value; }
        private string _collectName;

        /// <summary>
        /// 领用对象id
        /// </summary>
        [SugarColumn(ColumnDescription = "领用对象id", Length = 600)]
        public virtual string CollectId { get => _collectId ?? (UserId > 0 ? UserId.ToString() : TeamId > 0 ? TeamId.ToString() : null); set => _collectId = value; }
        private string _collectId;

        /// <summary>
        /// 班次id
        /// </summary>
        [SugarColumn(ColumnDescription = "班次id", DefaultValue = "0")]
        public virtual long ShiftId { get; set; }
    }
}
