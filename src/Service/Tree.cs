/*
 * Combines two four-parameter boolean expression trees into one OR-ed lambda by rebinding their
 * parameters. It also turns a flat list of nodes into nested Children lists grouped by ParentId,
 * starting from a given root id.
 */
using System.Linq.Expressions;

namespace RenneVik.Warehouse.Service;

internal static class ParameterReplacerHelper
{
    /// <summary>
    /// A lambda may only reference its own parameters, so the left body is rewritten onto the
    /// right's parameter objects before both are joined. OrElse short-circuits, so the right
    /// predicate is evaluated only when the left one is false.
    /// </summary>
    internal static Expression<Func<T1, T2, T3, T4, bool>> OrCombine<T1, T2, T3, T4>(
    Expression<Func<T1, T2, T3, T4, bool>> left,
    Expression<Func<T1, T2, T3, T4, bool>> right)
    {
        var replacer = new ParameterReplacer();
        var body1 = replacer.Replace(left.Body, left.Parameters, right.Parameters);
        // Mapping the right parameters to themselves returns the right body with the same
        // parameters.
        var body2 = replacer.Replace(right.Body, right.Parameters, right.Parameters);
        return Expression.Lambda<Func<T1, T2, T3, T4, bool>>(Expression.OrElse(body1, body2), right.Parameters);
    }
}

public class ParameterReplacer : ExpressionVisitor
{
    /// <summary>
    /// Old-to-new parameter map, rebuilt by each Replace call; Replace must run before any visit,
    /// because VisitParameter reads it.
    /// </summary>
    private Dictionary<ParameterExpression, ParameterExpression> _map;

    public Expression Replace(Expression expr, IReadOnlyList<ParameterExpression> oldParams, IReadOnlyList<ParameterExpression> newParams)
    {
        // Zip pairs parameters by position, so the first old parameter maps to the first new one;
        // any surplus in the longer list is ignored.
        _map = oldParams.Zip(newParams, (old, @new) => new { old, @new })
                        .ToDictionary(p => p.old, p => p.@new);
        return Visit(expr);
    }

    /// <summary>
    /// Parameters not found in the map are left as they are.
    /// </summary>
    protected override Expression VisitParameter(ParameterExpression node)
    {
        if (_map.TryGetValue(node, out var replacement))
        {
            return replacement;
        }
        return base.VisitParameter(node);
    }
}
/// <summary>
/// GetTree groups nodes by ParentId and attaches children from rootId downward; a node whose
/// ancestors never reach rootId is left out. For example, nodes 1(parent 0), 2(parent 1) and
/// 3(parent 9) with rootId 0 give [1] with child 2, and node 3 is dropped.
/// </summary>
internal static class TreeHelper
{
    /// <summary>
    /// 构建树结构，忽略回溯找根的过程
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="request"></param>
    /// <param name="rootId"></param>
    /// <returns></returns>
    internal static IEnumerable<T> GetTree<T>(this IEnumerable<T> request, long rootId = 0) where T : BaseTreeVoResponse<T>
    {
        // 创建一个顶层容器来包含所有顶级节点
        var topLevelContainer = new List<T>();

        // 用查找表来快速获取每个父节点的子节点集合
        var lookups = request.ToLookup(g => g.ParentId);

        // 递归函数：将指定父ID的所有子节点填充到提供的容器中
        BuildTreeRecursive(lookups, topLevelContainer, rootId);

        // 返回顶级节点列表
        return topLevelContainer;
    }

    /// <summary>
    /// 递归构建树结构
    /// </summary>
    /// <typeparam name="T"></typeparam> 
    /// <param name="lookup"></param>
    /// <param name="container"></param>
    /// <param name="parentId"></param>
    private static void BuildTreeRecursive<T>(ILookup<long, T> lookup, List<T> container, long parentId = 0) where T : BaseTreeVoResponse<T>
    {
        // A lookup returns an empty sequence for a key it lacks, so nodes with no children end the
        // recursion.
        var children = lookup[parentId];   // 获取当前父节点下的所有子节点    
        foreach (var item in children)
        {
            // A list is allocated only for a node that has children and no list yet. Leaf nodes
            // keep Children null, and an existing list is appended to rather than replaced.
            if (lookup[item.Id].Any() && item.Children == null)
            {
                item.Children = new List<T>();
            }
            // 将当前子节点添加到对应的容器中
            container.Add(item);

            // 递归地为当前子节点构建其后代节点
            BuildTreeRecursive(lookup, item.Children, item.Id);
        }
    }
}
