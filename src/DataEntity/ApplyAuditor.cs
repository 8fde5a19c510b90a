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
    ///申领审核人员数据模型实体类
    ///</summary>
    [Serializable]
    [SqlSugar.SugarTable("apply_auditor", "申领审核人员表")]
    [System.ComponentModel.DataAnnotations.Schema.Table("apply_auditor")]
    [SysTable]
    [Description("申领审核人员数据模型实体类")]
    [System.ComponentModel.DisplayName("申领审核人员数据模型实体类")]
    public class ApplyAuditor : IDataEntity, IProjectId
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
        /// 审核顺序
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "审核顺序")]
        [System.ComponentModel.DisplayName("审核顺序")]
        [SqlSugar.SugarColumn(ColumnName = "sequence", ColumnDescription = "审核顺序", DefaultValue = "0")]
        public virtual long Sequence { get; set; }

        /// <summary>
        /// 审核人
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "审核人")]
        [System.ComponentModel.DisplayName("审核人")]
        [SqlSugar.SugarColumn(ColumnName = "person_name", ColumnDescription = "审核人", DefaultValue = "", Length = 300)]
        [MaxLength(300)]
        public virtual string PersonName { get; set; }

        /// <summary>
        /// 审核人id
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "审核人id")]
        [System.ComponentModel.DisplayName("审核人id")]
        [SqlSugar.SugarColumn(ColumnName = "person_id", ColumnDescription = "审核人id", DefaultValue = "", Length = 60)]
        [MaxLength(60)]
        public virtual string PersonId { get; set; }

        /// <summary>
        /// 备注
        ///</summary> 
        [System.ComponentModel.DataAnnotations.Display(Name = "备注")]
        [System.ComponentModel.DisplayName("备注")]
        [SqlSugar.SugarColumn(ColumnName = "remark", ColumnDescription = "备注", Length = 600)]
        [MaxLength(600)]
        public virtual string Remark { get; set; }
    }
}
