/*
 * Builds boolean predicate expression trees that can be chained at runtime into a single lambda.
 * Compose maps the second lambda's parameters onto the first's through ParameterRebinder, merges
 * the two bodies and wraps the result in a new lambda over the first lambda's parameters. And and
 * Or fold any number of predicates through Compose, skipping null entries and seeding from the
 * first non-null one. True, False and Start supply starting predicates, with Start wrapping an
 * ordinary delegate so it can join such a chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Platform.Extensions
{
    public static class DynamicLinqFilter
    {
        /// <summary>
        /// Rewrites an expression tree, swapping each parameter found in the map for its mapped
        /// one. Two lambdas never share ParameterExpression objects, so without this a merged body
        /// would reference parameters the new lambda does not declare.
        /// </summary>
        private class ParameterRebinder : ExpressionVisitor
        {
            private readonly Dictionary<ParameterExpression, ParameterExpression> map;

            public ParameterRebinder(
                Dictionary<ParameterExpression, ParameterExpression> map)
            {
                // A null map becomes an empty one, so visiting then leaves every parameter as it
                // is.
                this.map = map ?? new Dictionary<ParameterExpression, ParameterExpression>();
            }

            public static Expression ReplaceParameters(
                Dictionary<ParameterExpression, ParameterExpression> map,
                Expression exp)
            {
                return new ParameterRebinder(map).Visit(exp);
            }


            protected override Expression VisitParameter(ParameterExpression p)
            {
                if (map.TryGetValue(p, out ParameterExpression replacement))
                {
                    p = replacement;
                }

                // The base visitor returns the node unchanged, so the result is the replacement,
                // or the original parameter when it has no mapping.
                return base.VisitParameter(p);
            }
        }


        /// <summary>
        /// Parameters are paired by position, which works because both lambdas share the delegate
        /// type T. For example, x =&gt; x.A &gt; 1 composed with y =&gt; y.B &lt; 5 using AndAlso
        /// gives x =&gt; x.A &gt; 1 &amp;&amp; x.B &lt; 5.
        /// </summary>
        public static Expression<T> Compose<T>(
            this Expression<T> first,
            Expression<T> second,
            Func<Expression, Expression, Expression> merge)
        {
            // zip parameters (map from parameters of second to parameters of first)
            var map = first.Parameters
                .Select((f, i) => new {f, s = second.Parameters[i]})
                .ToDictionary(p => p.s, p => p.f);

            // replace parameters in the second lambda expression with the parameters in the first
            var secondBody = ParameterRebinder.ReplaceParameters(map, second.Body);

            // create a merged lambda expression with parameters from the first expression
            return Expression.Lambda<T>(merge(first.Body, secondBody), first.Parameters);
        }


        /// <summary>
        /// A null first and null entries are tolerated: null.And(null, p, q) skips the null, takes
        /// p as the seed, then returns p &amp;&amp; q. If every input is null the result is null,
        /// and an empty list returns first unchanged.
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(
            this Expression<Func<T, bool>> first,
            params Expression<Func<T, bool>>[] seconds)
        {
            foreach (var second in seconds)
            {
                if (first == null)
                {
                    first = second;
                }
                else if (second != null)
                {
                    first = first.Compose(second, Expression.AndAlso);
                }
            }

            return first;
        }

        /// <summary>
        /// Same folding rules as And, but joins with OrElse, so later predicates are evaluated only
        /// when earlier ones are false.
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(
            this Expression<Func<T, bool>> first,
            params Expression<Func<T, bool>>[] seconds)
        {
            foreach (var second in seconds)
            {
                if (first == null)
                {
                    first = second;
                }
                else if (second != null)
                {
                    first = first.Compose(second, Expression.OrElse);
                }
            }

            return first;
        }

        /// <summary>
        /// A neutral seed for Or chains, since false || p behaves as p.
        /// </summary>
        public static Expression<Func<T, bool>> False<T>()
        {
            return e => false;
        }

        /// <summary>
        /// A neutral seed for And chains, since true &amp;&amp; p behaves as p.
        /// </summary>
        public static Expression<Func<T, bool>> True<T>()
        {
            return e => true;
        }

        /// <summary>
        /// The delegate is stored as a constant and called through an Invoke node, so the opaque
        /// function becomes a lambda body that Compose can merge. Its parameter is named e, as in
        /// True and False.
        /// </summary>
        public static Expression<Func<T, bool>> Start<T>(
            Func<T, bool> filter)
        {
            // create a dummy expression to allow dynamic join
            var param = Expression.Parameter(typeof(T), "e");
            // create a closure for the filter variable
            var expression = Expression.Constant(filter);
            // invoke the closure
            var key = Expression.Invoke(expression, param);
            // create a lambda expression referencing the invocation
            var lambda = Expression.Lambda<Func<T, bool>>(key, param);
            // done
            return lambda;
        }
    }
}
