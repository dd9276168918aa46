/*
 * Exposes model entities as LINQ queryables. An EntityQuery<T> holds a provider and an expression
 * tree, and the root query's expression is a constant of the query itself. Each LINQ operator
 * applied to a query goes through CreateQuery, which wraps the extended expression in a new
 * EntityQuery sharing the same provider. Enumerating a query passes its expression to the
 * provider's Execute, which hands it to QueryTranslator.TranslateQuery together with the model and
 * entity name the provider was created with.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DaldaVia.Data.DataModel;
using EX = DaldaVia.Data.QueryLanguage.Syntax;

namespace DaldaVia.Data.QueryLanguage.Queryable
{
    public class EntityQuery<T> : IOrderedQueryable<T>
    {
        private EntityQueryProvider provider;
        private Expression expression;

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public EntityQuery(EntityQueryProvider provider)
        {
            this.provider = provider;
            // This constant becomes the source argument of the first operator call;
            // QueryTranslator pushes nothing for an IQueryable constant.
            this.expression = Expression.Constant((IQueryable<T>)this);
        }
        
        public EntityQuery(EntityQueryProvider provider, Expression expression)
        {
            this.provider = provider;
            this.expression = expression;
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return this.expression; }
        }

        public IQueryProvider Provider
        {
            get { return this.provider; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Both enumerators execute the whole expression on every call, so enumerating twice
            // runs Execute twice.
            return ((System.Collections.IEnumerable)this.provider.Execute(this.expression)).GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return ((IEnumerable<T>)this.provider.Execute(this.expression)).GetEnumerator();
        }
    }

    public class EntityQueryProvider : IQueryProvider
    {
        private Model model;
        private string entityName;

        public EntityQueryProvider(Model model, string entityName)
        {
            this.model = model;
            this.entityName = entityName;
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new EntityQuery<TElement>(this, expression);
        }

        /// <summary>
        /// The non-generic overload always creates an EntityQuery&lt;EntityObject&gt;, whatever
        /// element type the expression has.
        /// </summary>
        public IQueryable CreateQuery(Expression expression)
        {
            return CreateQuery<EntityObject>(expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            QueryTranslator.TranslateQuery(expression, model, entityName);
            throw new NotImplementedException();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public object Execute(Expression expression)
        {
            return this.Execute<EntityObject>(expression);
        }
    }
}
