/*
 * Models storage locations as a tree in the SqlSugar table location: each row names a place within
 * a project and points to its parent through ParentId. Two navigation members read that same
 * column in opposite directions. Parent resolves this row's ParentId to another row's Id, while
 * Children gathers the rows whose ParentId equals this row's Id. HasChildren and FullName are held
 * only in memory and are not stored.
 */
using System;
using System.Collections.Generic;
using Furion.DatabaseAccessor;
using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVik.Attributes;
namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>
    /// Id is the primary key without an identity flag, so the database does not generate it. State
    /// is an int flag, 0 for disabled and 1 for enabled per its description, defaulting to 1 in the
    /// column. HasChildren reads only Children: if the query did not include Children, the list is
    /// null and HasChildren is false even when child rows exist, so load Children before relying on
    /// it. An empty loaded list also yields false.
    /// </summary>
    [Serializable]
    [SugarTable("location", "库位表")]
    [Table("location")]
    [SysTable]
    [Description("库位数据模型实体类")]
    [DisplayName("库位数据模型实体类")]
    public class Location : RenneVik.IDataEntity, RenneVik.IHierarchy<Location>
    {
        /// <summary>
        /// 主键
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key, Required, Display(Name = "自增id"), DisplayName("自增id")]
        [SugarColumn(ColumnName = "id", ColumnDescription = "自增id", IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 项目id
        /// </summary>
        [Display(Name = "项目id"), DisplayName("项目id")]
        [SugarColumn(ColumnName = "project_id", ColumnDescription = "项目id", DefaultValue = "0")]
        public virtual long ProjectId { get; set; }

        /// <summary>
        /// 位置名称
        /// </summary>
        [Display(Name = "位置名称"), DisplayName("位置名称")]
        [SugarColumn(ColumnName = "name", ColumnDescription = "位置名称", DefaultValue = "", Length = 150)]
        [MaxLength(150)]
        public virtual string Name { get; set; }

        /// <summary>
        /// 父级别id
        /// </summary>
        [Display(Name = "父级别id"), DisplayName("父级别id")]
        [SugarColumn(ColumnName = "parent_id", ColumnDescription = "父级别id", DefaultValue = "0")]
        public virtual long ParentId { get; set; }

        /// <summary>
        /// 状态：0禁用；1启用
        /// </summary>
        [Display(Name = "状态：0禁用；1启用"), DisplayName("状态：0禁用；1启用")]
        [SugarColumn(ColumnName = "state", ColumnDescription = "状态：0禁用；1启用", DefaultValue = "1")]
        public virtual int State { get; set; }

        /// <summary>
        /// 上级库位
        /// </summary>
        [Display(Name = "上级库位"), DisplayName("上级库位")]
        [Navigate(NavigateType.OneToOne, nameof(ParentId))]
        public Location Parent { get; set; }

        /// <summary>
        /// Marked IsIgnore, so SqlSugar neither reads nor writes it; nothing in this class assigns
        /// it, so it stays null until outside code sets it.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string FullName { get; set; }

        /// <summary>
        /// 子库位集合
        /// </summary>
        [Display(Name = "子库位集合"), DisplayName("子库位集合")]
        [Navigate(NavigateType.OneToMany, nameof(ParentId))]
        public virtual List<Location> Children { get; set; }

        /// <summary>
        /// 是否有子项
        /// </summary>
        [Display(Name = "是否有子项"), DisplayName("是否有子项")]
        [SugarColumn(IsIgnore = true)]
        public virtual bool HasChildren => Children != null && Children.Count > 0;
    }
}
