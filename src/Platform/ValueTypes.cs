/*
 * Small data shapes shared by requests and services: value/text and key/value pairs, an id-name
 * pair, a tree node with its parent id and children, and a bare id holder. IService marks a class
 * as a dynamic API controller registered as transient.
 */
namespace RenneVik.Request
{
    /// <summary>值与文本</summary>
    public class ValueText<TValue, TText>
    {
        /// <summary>
        /// Lets serializers and object initializers create an instance before setting its
        /// properties.
        /// </summary>
        public ValueText() { }

        public ValueText(TValue value, TText text)
        {
            Value = value;
            Text = text;
        }

        public TValue Value { get; set; }
        public TText Text { get; set; }
    }

    /// <summary>值与文本（同类型）</summary>
    public class ValueText<T> : ValueText<T, T>
    {
    }

    /// <summary>键值对</summary>
    public class KeyValue<TKey, TValue>
    {
        public TKey Key { get; set; }
        public TValue Value { get; set; }
    }

    /// <summary>id 与名称</summary>
    public class IdName
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}

namespace RenneVik
{
    /// <summary>树节点</summary>
    public class Hierarchy
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long ParentId { get; set; }
        /// <summary>
        /// Children may be left null, so code walking these nodes must allow for a missing list.
        /// </summary>
        public List<Hierarchy> Children { get; set; }
    }
}

namespace RenneVik.Service
{
    /// <summary>平台服务标记：动态 API 控制器，按瞬时服务注册（如 IConcretesService、IPurchaseOrderAuditorService 的实现）</summary>
    public interface IService : Furion.DynamicApiController.IDynamicApiController, Furion.DependencyInjection.ITransient
    {
    }
}

namespace RenneVik
{
    /// <summary>数据绑定实体（排序字段名）</summary>
    public class DataBindEntity
    {
        public long Id { get; set; }
    }
}
