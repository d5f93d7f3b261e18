/*
 * Joins two lambdas of one delegate type into one, combining e1's body with an invocation of e2 on
 * the same parameters.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace DependDB.Util.Expressions
{
    public static class ExpressionCombiner
    {
        public static Expression<T> AndAlso<T>(Expression<T> e1, Expression<T> e2, ReadOnlyCollection<ParameterExpression> parameters = null)
        {
            return Combine(e1, e2, Expression.AndAlso, parameters);
        }

        public static Expression<T> OrElse<T>(Expression<T> e1, Expression<T> e2, ReadOnlyCollection<ParameterExpression> parameters = null)
        {
            return Combine(e1, e2, Expression.OrElse, parameters);
        }

        public static Expression<T> Combine<T>(Expression<T> e1, Expression<T> e2, Func<Expression, Expression, Expression> combiner, ReadOnlyCollection<ParameterExpression> parameters = null)
        {
            // Parameters default to e1's, since e1.Body refers to them; for example, x => x > 1
            // and y => y < 5 give x => x > 1 && Invoke(y => y < 5, x).
            parameters = parameters ?? e1.Parameters;
            return Expression.Lambda<T>(combiner(e1.Body, Expression.Invoke(e2, parameters)), parameters);
        }
    }
}
