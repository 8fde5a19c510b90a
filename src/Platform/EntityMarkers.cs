/*
 * Defines marker interfaces that entities implement so shared platform code can handle them alike.
 * The SqlSugar insert hook fills ICreateTime, ICreateUserName, ICreateUserId, ICreateBy and
 * IProjectId when they are left unset. The other interfaces carry no behaviour here. The attribute
 * classes only tag entity types, and the small internal classes give their namespaces a member.
 */
namespace RenneVik
{
    /// <summary>实体：主键为 long Id</summary>
    public interface IDataEntity
    {
        long Id { get; set; }
    }

    public interface IEntity { }

    public interface IBaseId
    {
        long Id { get; set; }
    }

    public interface IName
    {
        string Name { get; set; }
    }

    public interface INotes
    {
        string Notes { get; set; }
    }

    /// <summary>插入时由平台填写创建时间</summary>
    public interface ICreateTime
    {
        /// <summary>
        /// The insert hook overwrites a default value or one not later than its cutoff, so set a
        /// real time to keep your own.
        /// </summary>
        DateTime CreateTime { get; set; }
    }

    /// <summary>插入时由平台填写创建人姓名</summary>
    public interface ICreateUserName
    {
        /// <summary>
        /// A null or empty value is filled from the current user's name on insert.
        /// </summary>
        string CreateUserName { get; set; }
    }

    /// <summary>插入时由平台填写创建人账号（字符串）</summary>
    public interface ICreateUserId
    {
        /// <summary>
        /// A null or empty value is filled on insert with the current user's numeric id written as
        /// text.
        /// </summary>
        string CreateUserId { get; set; }
    }

    /// <summary>插入时由平台填写创建人（数字 id）</summary>
    public interface ICreateBy
    {
        /// <summary>
        /// A value of 0 is filled with the current user's id on insert.
        /// </summary>
        long CreateBy { get; set; }
    }

    public interface IModifyBy
    {
        long ModifyBy { get; set; }
    }

    public interface IModifyTime
    {
        DateTime ModifyTime { get; set; }
    }

    public interface IModifyUserName
    {
        string ModifyUserName { get; set; }
    }

    public interface IProjectId
    {
        /// <summary>
        /// A value of 0 is replaced on insert with the current user's project.
        /// </summary>
        long ProjectId { get; set; }
    }

    public interface IProjectName
    {
        string ProjectName { get; set; }
    }

    public interface ITeamId
    {
        long TeamId { get; set; }
    }

    public interface ITeamName
    {
        string TeamName { get; set; }
    }

    public interface IOwnerId
    {
        long OwnerId { get; set; }
    }

    public interface IDelete
    {
        /// <summary>
        /// Uses an int flag, while IDeleted below uses a bool. The two are separate interfaces.
        /// </summary>
        int IsDelete { get; set; }
    }

    public interface IDeleted
    {
        bool IsDeleted { get; set; }
    }

    public interface IFakeDelete { }

    /// <summary>树形实体：ParentId 为 0 表示根</summary>
    public interface IHierarchy<T>
    {
        long Id { get; set; }
        long ParentId { get; set; }
        T Parent { get; set; }
        List<T> Children { get; set; }
    }
}

namespace RenneVik.Attributes
{
    /// <summary>平台管理的表：启动时创建缺失的表</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SysTableAttribute : Attribute { }

    /// <summary>
    /// 其他模块的表（仓库只读取）：表名不加仓库前缀；启动时仅在缺失时建一张空表，使单独的数据库上也能联表查询
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class OtherModuleTableAttribute : Attribute { }
}

// Namespaces the entity files import; no type of theirs is used.
namespace RenneVik.DbBases { internal static class NamespaceMarker { } }
namespace RenneVik.ProjectManagement.DataEntity { internal static class NamespaceMarker { } }
namespace RenneVik.Labor.DataEntity { internal static class NamespaceMarker { } }
