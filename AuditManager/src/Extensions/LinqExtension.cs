/*
 * Applies sorting steps to an IQueryable using a property name supplied as a string at run time.
 * Each method finds the public property by name, builds the lambda p => p.Property as an
 * expression tree and has the source's query provider apply the matching Queryable method,
 * ascending or descending according to the flag. The ThenBy steps work only when the source
 * expression is already an ordering call, because Expression.Call looks up Queryable.ThenBy, whose
 * first parameter is IOrderedQueryable. The Ordered variants return IOrderedQueryable so calls can
 * be chained without casts.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace AuditManager.Extensions
{
    public static class LinqExtension
    {
        /// <summary>
        /// For example, "Ordine" with desc true on an
        /// IQueryable&lt;RisposteDettaglioAttributoFiltro&gt; builds
        /// Queryable.OrderByDescending&lt;RisposteDettaglioAttributoFiltro, int&gt;(source, p =&gt;
        /// p.Ordine).
        /// </summary>
        public static IQueryable<TEntity> OrderByQueryable<TEntity>(this IQueryable<TEntity> source, String orderByProperty, Boolean desc)
        {
            String command = desc ? "OrderByDescending" : "OrderBy";
            var type = typeof(TEntity);
            // Matched by name, since GetProperty is ambiguous for a property hidden with new.
            var property = type.GetProperties().First(p => p.Name == orderByProperty);
            // The property type becomes the second generic argument, so Expression.Call resolves,
            // for example, OrderBy<TEntity, int> for an int property. Without it, no generic
            // overload would match.
            Type propType = property.PropertyType;
            var parameter = Expression.Parameter(type, "p");
            var propertyAccess = Expression.MakeMemberAccess(parameter, property);
            var orderByExp = Expression.Lambda(propertyAccess, parameter);
            // Quote wraps the lambda because Queryable methods take Expression<Func<,>> arguments,
            // which keeps it as data for the provider instead of compiled code.
            MethodCallExpression resultExp = Expression.Call(typeof(Queryable), command, new Type[] { type, propType },
                                          source.Expression, Expression.Quote(orderByExp));
            // CreateQuery only builds the new query, and nothing is sorted until that query is
            // enumerated.
            return source.Provider.CreateQuery<TEntity>(resultExp);
        }

        /// <summary>
        /// Returns plain IQueryable, so each further secondary key has to go through this method
        /// again instead of Queryable.ThenBy.
        /// </summary>
        public static IQueryable<TEntity> ThenByQueryable<TEntity>(this IQueryable<TEntity> source, String orderByProperty, Boolean desc)
        {
            String command = desc ? "ThenByDescending" : "ThenBy";
            var type = typeof(TEntity);
            var property = type.GetProperties().First(p => p.Name == orderByProperty);
            Type propType = property.PropertyType;
            var parameter = Expression.Parameter(type, "p");
            var propertyAccess = Expression.MakeMemberAccess(parameter, property);
            var orderByExp = Expression.Lambda(propertyAccess, parameter);
            MethodCallExpression resultExp = Expression.Call(typeof(Queryable), command, new Type[] { type, propType },
                                          source.Expression, Expression.Quote(orderByExp));
            return source.Provider.CreateQuery<TEntity>(resultExp);
        }

        public static IOrderedQueryable<TEntity> OrderByOrderedQueryable<TEntity>(this IQueryable<TEntity> source, String orderByProperty, Boolean desc)
        {
            String command = desc ? "OrderByDescending" : "OrderBy";
            var type = typeof(TEntity);
            var property = type.GetProperties().First(p => p.Name == orderByProperty);
            Type propType = property.PropertyType;
            var parameter = Expression.Parameter(type, "p");
            var propertyAccess = Expression.MakeMemberAccess(parameter, property);
            var orderByExp = Expression.Lambda(propertyAccess, parameter);
            MethodCallExpression resultExp = Expression.Call(typeof(Queryable), command, new Type[] { type, propType },
                                          source.Expression, Expression.Quote(orderByExp));
            // The cast succeeds only if the provider's query object implements
            // IOrderedQueryable<TEntity>.
            return (IOrderedQueryable<TEntity>)source.Provider.CreateQuery<TEntity>(resultExp);
        }

        public static IOrderedQueryable<TEntity> ThenByOrderedQueryable<TEntity>(this IQueryable<TEntity> source, String orderByProperty, Boolean desc)
        {
            String command = desc ? "ThenByDescending" : "ThenBy";
            var type = typeof(TEntity);
            var property = type.GetProperties().First(p => p.Name == orderByProperty);
            Type propType = property.PropertyType;
            var parameter = Expression.Parameter(type, "p");
            var propertyAccess = Expression.MakeMemberAccess(parameter, property);
            var orderByExp = Expression.Lambda(propertyAccess, parameter);
            MethodCallExpression resultExp = Expression.Call(typeof(Queryable), command, new Type[] { type, propType },
                                          source.Expression, Expression.Quote(orderByExp));
            return (IOrderedQueryable<TEntity>)source.Provider.CreateQuery<TEntity>(resultExp);
        }
    }
}
