// Stand-in for SqlSugar (not served here): small support types the code uses with the ORM
// (RefAsync<T>, Expressionable, SugarJoinInfo, PredicateBuilder, the SqlSugar.Extensions namespace).
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>A boxed value passed to async methods that fill it in (the total of a page query).</summary>
    public class RefAsync<T>
    {
        public RefAsync() { }
        public RefAsync(T value) => Value = value;

        public T Value { get; set; }

        public static implicit operator RefAsync<T>(T value) => new(value);
        public static implicit operator T(RefAsync<T> value) => value == null ? default : value.Value;

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }

    /// <summary>Body of a two-table <c>Queryable&lt;T1,T2&gt;(…)</c> lambda that gives the join condition and kind.</summary>
    public class SugarJoinInfo
    {
        public SugarJoinInfo(bool joinExpression, JoinType joinType)
        {
            JoinExpression = joinExpression;
            JoinType = joinType;
        }

        public bool JoinExpression { get; }
        public JoinType JoinType { get; }
    }

    /// <summary>Entry point of <see cref="Expressionable{T}"/>.</summary>
    public static class Expressionable
    {
        public static Expressionable<T> Create<T>() where T : class, new() => new();
    }

    /// <summary>A mutable AND-accumulator of predicates: And/AndIF change this object.</summary>
    public class Expressionable<T> where T : class, new()
    {
        private Expression<Func<T, bool>> _expression;

        public Expressionable<T> And(Expression<Func<T, bool>> expression)
        {
            _expression = _expression == null ? expression : _expression.AndAlso(expression);
            return this;
        }

        public Expressionable<T> AndIF(bool isAnd, Expression<Func<T, bool>> expression) => isAnd ? And(expression) : this;

        public Expressionable<T> Or(Expression<Func<T, bool>> expression)
        {
            _expression = _expression == null ? expression : _expression.Or(expression);
            return this;
        }

        public Expressionable<T> OrIF(bool isOr, Expression<Func<T, bool>> expression) => isOr ? Or(expression) : this;

        public Expression<Func<T, bool>> ToExpression() => _expression ?? (it => true);
    }

    /// <summary>Starting points for predicates combined with <see cref="PredicateBuilderExtensions.Or{T}"/> / And.</summary>
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> True<T>() => it => true;
        public static Expression<Func<T, bool>> False<T>() => it => false;
    }

    public static class PredicateBuilderExtensions
    {
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right) =>
            Combine(left, right, Expression.OrElse);

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right) =>
            Combine(left, right, Expression.AndAlso);

        internal static Expression<Func<T, bool>> AndAlso<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right) =>
            Combine(left, right, Expression.AndAlso);

        private static Expression<Func<T, bool>> Combine<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right,
            Func<Expression, Expression, BinaryExpression> op)
        {
            var p = left.Parameters[0];
            var rightBody = ParameterRebinder.Replace(right.Body, right.Parameters[0], p);
            // "false OR x" / "true AND x" from PredicateBuilder seeds are folded away.
            if (left.Body is ConstantExpression { Value: bool b })
            {
                if (op == Expression.OrElse) return b ? left : Expression.Lambda<Func<T, bool>>(rightBody, p);
                if (op == Expression.AndAlso) return b ? Expression.Lambda<Func<T, bool>>(rightBody, p) : left;
            }
            return Expression.Lambda<Func<T, bool>>(op(left.Body, rightBody), p);
        }
    }

    /// <summary>Replaces parameters of an expression by other expressions.</summary>
    internal sealed class ParameterRebinder : ExpressionVisitor
    {
        private readonly Dictionary<ParameterExpression, Expression> _map;

        private ParameterRebinder(Dictionary<ParameterExpression, Expression> map) => _map = map;

        public static Expression Replace(Expression body, ParameterExpression from, Expression to) =>
            new ParameterRebinder(new() { [from] = to }).Visit(body);

        public static Expression Replace(Expression body, Dictionary<ParameterExpression, Expression> map) =>
            new ParameterRebinder(map).Visit(body);

        protected override Expression VisitParameter(ParameterExpression node) =>
            _map.TryGetValue(node, out var e) ? e : node;
    }
}

namespace SqlSugar.Extensions
{
    /// <summary>The namespace only has to exist (one file imports it without using its members).</summary>
    internal static class NamespaceMarker { }
}
