/*
 * Root node of a query: an optional alias, a required source and projection, and an optional
 * filter, sort, paging and options. Properties are set only in the constructors, so rewriting
 * builds new queries, and ToTCQL renders the tree back to query text through a visitor.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class Query : Expression
    {
        /// <summary>
        /// Without a SkipAndTake argument, the paging part stays null.
        /// </summary>
        public Query(string alias, QuerySource source, Expression whereCondition, OrderBy orderBy, Select select, QueryOptions queryOptions)
        {
            if (source == null)
                throw new ArgumentException("source");

            if (select == null)
                throw new ArgumentException("select");

            Alias = alias;
            Source = source;
            WhereCondition = whereCondition;
            this.Select = select;
            this.OrderBy = orderBy;
            this.QueryOptions = queryOptions;

        }

        public Query(string alias, QuerySource source, Expression whereCondition, OrderBy orderBy, SkipAndTake skipAndTake, Select select, QueryOptions queryOptions)
        {
            if (source == null)
                throw new ArgumentException("source");

            if (select == null)
                throw new ArgumentException("select");

            Alias = alias;
            Source = source;
            WhereCondition = whereCondition;
            this.SkipAndTake = skipAndTake;
            this.Select = select;
            this.OrderBy = orderBy;
            this.QueryOptions = queryOptions;

        }

        public string Alias { get; private set; }

        public QuerySource Source { get; private set; }

        /// <summary>
        /// May be null; the constructors check only source and select.
        /// </summary>
        public Expression WhereCondition { get; private set; }

        public OrderBy OrderBy { get; private set; }

        public SkipAndTake SkipAndTake { get; private set; }

        public Select Select { get; private set; }

        public QueryOptions QueryOptions { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitQuery(this);
        }

        /// <summary>
        /// Runs a fresh SyntaxASTToTCQL visitor over this query and returns the text it collected
        /// in Result, so every call starts from a new visitor.
        /// </summary>
        public string ToTCQL()
        {
            SyntaxASTToTCQL visitor = new SyntaxASTToTCQL();
            visitor.VisitQuery(this);

            return visitor.Result;
        }
    }
}
