// A stand-in for the outside library LinqToTwitter (not served by any registry), holding only the
// members the project calls: the LINQ source behind TwitterContext.Search.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace LinqToTwitter
{
    /// <summary>
    /// The queryable TwitterContext.Search. Running a query reads Type and Query from its where
    /// clause, fetches the searches, and runs the whole query over them in memory.
    /// </summary>
    internal class SearchQuery : IQueryable<Search>, IQueryProvider
    {
        private readonly TwitterContext _context;

        public SearchQuery(TwitterContext context)
        {
            _context = context;
            Expression = Expression.Constant(this);
        }

        private SearchQuery(TwitterContext context, Expression expression)
        {
            _context = context;
            Expression = expression;
        }

        public Type ElementType
        {
            get { return typeof(Search); }
        }

        public Expression Expression { get; private set; }

        public IQueryProvider Provider
        {
            get { return this; }
        }

        public IEnumerator<Search> GetEnumerator()
        {
            return Execute<IEnumerable<Search>>(Expression).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            // A query whose element type is not Search, such as one ending in a Select projection,
            // throws here in this stub, unlike LinqToTwitter, whose provider builds a queryable
            // for any element type.
            if (typeof(TElement) != typeof(Search))
            {
                throw new NotSupportedException("Only queries that give Search are supported.");
            }
            return (IQueryable<TElement>)new SearchQuery(_context, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            return CreateQuery<Search>(expression);
        }

        public object Execute(Expression expression)
        {
            return Execute<object>(expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            var reader = new WhereReader();
            reader.Visit(expression);
            if (reader.Query == null)
            {
                throw new ArgumentException("A search needs a where clause that sets Query.");
            }

            var searches = _context.RunSearch(reader.Type, reader.Query).AsQueryable();
            var inMemory = new SourceReplacer(searches).Visit(expression);
            return searches.Provider.Execute<TResult>(inMemory);
        }

        /// <summary>
        /// Finds "s.Type == value" and "s.Query == value" in the where clauses.
        /// </summary>
        private class WhereReader : ExpressionVisitor
        {
            public SearchType Type { get; private set; }

            public string Query { get; private set; }

            protected override Expression VisitBinary(BinaryExpression node)
            {
                if (node.NodeType == ExpressionType.Equal)
                {
                    Read(Unwrap(node.Left), Unwrap(node.Right));
                    Read(Unwrap(node.Right), Unwrap(node.Left));
                }
                return base.VisitBinary(node);
            }

            private void Read(Expression member, Expression value)
            {
                var access = member as MemberExpression;
                if (access == null || !(access.Expression is ParameterExpression) || access.Member.DeclaringType != typeof(Search))
                {
                    return;
                }
                if (access.Member.Name == "Query")
                {
                    Query = (string)Evaluate(value);
                }
                else if (access.Member.Name == "Type")
                {
                    Type = (SearchType)Convert.ToInt32(Evaluate(value));
                }
            }

            private static Expression Unwrap(Expression expression)
            {
                while (expression.NodeType == ExpressionType.Convert)
                {
                    expression = ((UnaryExpression)expression).Operand;
                }
                return expression;
            }

            private static object Evaluate(Expression expression)
            {
                return Expression.Lambda(Expression.Convert(expression, typeof(object))).Compile().DynamicInvoke();
            }
        }

        /// <summary>
        /// Puts the fetched searches where the query names TwitterContext.Search.
        /// </summary>
        private class SourceReplacer : ExpressionVisitor
        {
            private readonly IQueryable<Search> _searches;

            public SourceReplacer(IQueryable<Search> searches)
            {
                _searches = searches;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                return node.Value is SearchQuery ? Expression.Constant(_searches, typeof(IQueryable<Search>)) : node;
            }
        }
    }
}
